/// <summary>
/// Event codes the custom server sends.
/// </summary>
public enum EventCode : byte
{
	CUSTOM_DATA_RECEIVED = 1
}
