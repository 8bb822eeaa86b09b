/// <summary>
/// Game logic a room runs, sent as the room's "logicId" property.
/// </summary>
public enum LogicIDEnum
{
	nardi = 1
}
