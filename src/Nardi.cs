using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// The one long-nardi game every mode plays through. Player 0 (Human) is white with its head on
/// point 0, player 1 (Computer) is black with its head on point 12. Only [JsonProperty] members are
/// saved; RestoreFromJson reads them back from a JNardi.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Nardi : INardiGame
{
	static readonly Nardi instance = new Nardi();

	public static Nardi Instance { get { return instance; } }

	List<int> dices = new List<int>();

	Nardi()
	{
		MoveRules = new NardiMoveRules(this);
		Init();
	}

	[JsonProperty]
	public int Player { get; set; }

	public int Computer { get { return 1; } }

	public int Human { get { return 0; } }

	[JsonProperty]
	public int DoubleCntr { get; set; }

	/// <summary>
	/// Moves of this turn that Undo can take back.
	/// </summary>
	public int UndoCtr { get { return MovesStack.Count; } }

	[JsonProperty]
	public int TakenFromHead { get; set; }

	[JsonProperty]
	public int DoubleDice { get; set; }

	[JsonProperty]
	public bool FirstRoll { get; set; }

	[JsonProperty]
	public bool IsMyTurn { get; set; }

	[JsonProperty]
	public bool IsDouble { get; set; }

	[JsonProperty]
	public bool IsHotseat { get; set; }

	/// <summary>
	/// True while this side may offer a double; with DoubleMulti 1 the cube is in the middle.
	/// </summary>
	[JsonProperty]
	public bool IsDoubleCubeMine { get; set; }

	[JsonProperty]
	public int DoubleMulti { get; set; }

	[JsonProperty]
	public string RoomUUID { get; set; }

	public ChipModel MovingChip { get; set; }

	public IMoneyGame MoneyGame { get; set; }

	public INardiMoveRules MoveRules { get; set; }

	[JsonProperty]
	public Stack<Move> MovesStack { get; set; }

	public List<int> PlMoves { get; set; }

	public Board Board { get; private set; }

	[JsonProperty]
	public ChipModel[] Chips { get; private set; }

	/// <summary>
	/// Dice left this turn: both values (larger first), or for a double one value used DoubleCntr times.
	/// </summary>
	[JsonProperty]
	public List<int> Dices { get { return dices; } }

	public void Init()
	{
		Chips = new ChipModel[30];
		for (int i = 0; i < Chips.Length; i++)
			Chips[i] = new ChipModel();
		Board.chips.Clear();
		Board = new Board(Chips);
		MovesStack = new Stack<Move>();
		PlMoves = new List<int>();
		dices.Clear();
		Player = 0;
		DoubleCntr = 0;
		DoubleDice = 0;
		IsDouble = false;
		TakenFromHead = 0;
		FirstRoll = true;
		IsMyTurn = false;
		IsHotseat = false;
		DoubleMulti = 1;
		IsDoubleCubeMine = true;
		RoomUUID = string.Empty;
		MovingChip = null;
	}

	/// <summary>
	/// Starts a turn's dice: a double gives four moves of one value.
	/// </summary>
	public void SetDices(int d1, int d2)
	{
		// The dice shown are these too (an online turn's dice come from the server).
		Dice.D1 = d1;
		Dice.D2 = d2;
		dices.Clear();
		IsDouble = d1 == d2;
		DoubleDice = IsDouble ? d1 : 0;
		DoubleCntr = IsDouble ? 4 : 0;
		if (IsDouble)
			dices.Add(d1);
		else
			dices.AddRange(new int[] { System.Math.Max(d1, d2), System.Math.Min(d1, d2) });
		TakenFromHead = 0;
	}

	public void UnselectChip()
	{
		if (MovingChip != null)
			MovingChip.Select = false;
		MovingChip = null;
	}

	/// <summary>
	/// Puts back a saved game: the chips (matched by name) with their board stacks, the dice left,
	/// the turn, the cube and this turn's moves.
	/// </summary>
	public void RestoreFromJson(JNardi j)
	{
		foreach (var u in Board.units)
			u.Clear();
		foreach (var jc in j.Chips)
		{
			var c = Chips.First(ch => ch.Name == jc.Name);
			c.Pos = jc.Pos;
			c.CPos = jc.CPos;
			c.Player = jc.Player;
		}
		foreach (var c in Chips.OrderBy(ch => ch.CPos))
			Board.units[c.Pos].Push(c);
		dices.Clear();
		dices.AddRange(j.Dices);
		MovesStack = new Stack<Move>();
		for (int i = j.MovesStack.Count - 1; i >= 0; i--)
			MovesStack.Push(new Move(Chips.First(ch => ch.Name == j.MovesStack[i].Chip.Name), j.MovesStack[i].OldPos, j.MovesStack[i].NewPos));
		Player = j.Player;
		DoubleCntr = j.DoubleCntr;
		TakenFromHead = j.TakenFromHead;
		DoubleDice = j.DoubleDice;
		FirstRoll = j.FirstRoll;
		IsMyTurn = j.IsMyTurn;
		IsDouble = j.IsDouble;
		IsHotseat = j.IsHotseat;
		IsDoubleCubeMine = j.IsDoubleCubeMine;
		DoubleMulti = j.DoubleMulti;
		RoomUUID = j.RoomUUID ?? string.Empty;
		MovingChip = null;
	}
}
