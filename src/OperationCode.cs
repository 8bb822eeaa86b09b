/// <summary>
/// Operation codes of the custom server.
/// </summary>
public enum OperationCode : byte
{
	Authorization = 1,
	JoinRoom = 2,
	CreateRoom = 3,
	Custom = 4,
	DisconnectMessage = 5
}
