/// <summary>
/// Subcodes (first field of a command string) that Client handles itself; they match the
/// commands the states send: "1|..." game select, "2|room|id" create, "3" disconnect,
/// "222|room|id" join after a switch, "242|room|id" rejoin.
/// </summary>
public enum MolehillBGOperationCodes : short
{
	CreateRoom = 1,
	SwitchServerAndCreateRoom = 2,
	PrepareForSwitchingServer = 3,
	SwitchServerAndJoinRoom = 222,
	JoinRoom = 242
}
