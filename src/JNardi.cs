using System.Collections.Generic;

/// <summary>
/// A saved Nardi as read back from JSON. The save leaves out default values, so chips are read
/// into JChip, whose missing numbers mean 0 (a ChipModel would keep -1).
/// </summary>
public class JNardi
{
	public class JChip
	{
		public int Pos { get; set; }
		public int CPos { get; set; }
		public int Player { get; set; }
		public string Name { get; set; }
	}

	public int Player { get; set; }
	public int DoubleCntr { get; set; }
	public int TakenFromHead { get; set; }
	public int DoubleDice { get; set; }
	public bool FirstRoll { get; set; }
	public bool IsMyTurn { get; set; }
	public bool IsDouble { get; set; }
	public bool IsHotseat { get; set; }
	public bool IsDoubleCubeMine { get; set; }
	public int DoubleMulti { get; set; }
	public string RoomUUID { get; set; }
	public JChip[] Chips { get; set; }
	public List<int> Dices { get; set; } = new List<int>();
	/// <summary>
	/// Top of the saved stack first.
	/// </summary>
	public List<Move> MovesStack { get; set; } = new List<Move>();
}
