/// <summary>
/// Parameter keys of the custom server's operations and events.
/// </summary>
public enum ParameterCode : byte
{
	SubCode = 1,
	Data = 2,
	TransmissionData = 3,
	RoomId = 4,
	GameType = 5,
	Properties = 6,
	PlayerIndex = 7
}
