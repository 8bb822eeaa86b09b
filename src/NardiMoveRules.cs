using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Long-nardi rules on a game's board. Both players move the same way round: a player's own track
/// runs 0..23 from its head and OpponentLoop turns it into board points (black's track is shifted
/// by 12); 24 + player is the borne-off tray. Moves are for the chips of game.Player with the dice
/// left in game.Dices (a double is Dices[0] used DoubleCntr times).
/// </summary>
public class NardiMoveRules : INardiMoveRules
{
	INardiGame nardi;
	HashSet<int> maxMoveDisallowed = new HashSet<int>();
	/// <summary>
	/// Moves made by MoveChipCheck with the game state before each: chip, from, to, dice, counter, head.
	/// </summary>
	Stack<object[]> checks = new Stack<object[]>();

	public NardiMoveRules(INardiGame game)
	{
		nardi = game;
	}

	Unit[] Units { get { return nardi.Board.units; } }

	public HashSet<int> MaxMoveDisallowed { get { return maxMoveDisallowed; } }

	/// <summary>
	/// Pips the player still has to move: 24 less each chip's place on its own track.
	/// </summary>
	public int GetPlayerPipsCount(int player)
	{
		int pips = 0;
		for (int i = 0; i < 24; i++)
			if (Units[i].Player == player)
				pips += Units[i].Count * (24 - OpponentLoop(player, i));
		return pips;
	}

	public int[] GetPipsCount()
	{
		return new int[] { GetPlayerPipsCount(0), GetPlayerPipsCount(1) };
	}

	/// <summary>
	/// The chip's point, then the points (ascending, trays too) it may go to with the dice left,
	/// through one die or several; only the top chip of the player to move has any.
	/// </summary>
	public int[] GetPossibleMovesForChip(ChipModel chip)
	{
		var targets = new List<int> { chip.Pos };
		targets.AddRange(Paths(chip).Keys.OrderBy(p => p));
		return targets.ToArray();
	}

	/// <summary>
	/// The given points whose top chip has a move.
	/// </summary>
	public List<int> GenerateAllAvailableMoves(List<int> playersActiveChips)
	{
		return playersActiveChips.Where(p => Units[p].Count > 0 && Paths(Units[p].Peek()).Count > 0).ToList();
	}

	public int[] GetAvailableMoves(ChipModel chip, List<int> playersActiveChips)
	{
		if (!playersActiveChips.Contains(chip.Pos))
			return new int[] { chip.Pos };
		return GetPossibleMovesForChip(chip);
	}

	/// <summary>
	/// Whether the top chip of any of the given points has a move.
	/// </summary>
	public bool CheckPossibleMoves(int[] units)
	{
		return units.Any(p => Units[p].Count > 0 && Paths(Units[p].Peek()).Count > 0);
	}

	public List<int> GetPlayerChipsPositions(int pl)
	{
		var res = new List<int>();
		for (int i = 0; i < 24; i++)
			if (Units[i].Count > 0 && Units[i].Player == pl)
				res.Add(i);
		return res;
	}

	/// <summary>
	/// 2 (mars) when the loser has borne off nothing, else 1.
	/// </summary>
	public int GetScoreWin(int pl)
	{
		return GetScoreLose(OppositePlayer(pl));
	}

	public int GetScoreLose(int pl)
	{
		return Units[24 + pl].Count == 0 ? 2 : 1;
	}

	/// <summary>
	/// True when moving pl's chip from oldPos to a new point newPos would close six points in a row
	/// on the opponent's track with no opponent chip already past them.
	/// </summary>
	public bool IsItBlock(int oldPos, int newPos, int pl)
	{
		if (newPos > 23 || Units[newPos].Player == pl)
			return false;
		int opp = OppositePlayer(pl);
		int t = OpponentLoop(opp, newPos), first = t, last = t;
		while (first > 0 && Holds(OpponentLoop(opp, first - 1), oldPos, newPos, pl))
			first--;
		while (last < 23 && Holds(OpponentLoop(opp, last + 1), oldPos, newPos, pl))
			last++;
		if (last - first < 5)
			return false;
		for (int i = last + 1; i < 24; i++)
			if (Units[OpponentLoop(opp, i)].Player == opp)
				return false;
		return true;
	}

	bool Holds(int pos, int oldPos, int newPos, int pl)
	{
		if (pos == oldPos && Units[pos].Count == 1)
			return false;
		return pos == newPos || Units[pos].Player == pl;
	}

	/// <summary>
	/// Long nardi has no hitting.
	/// </summary>
	public bool IsHitting(ChipModel chip, int pos)
	{
		return false;
	}

	/// <summary>
	/// Whether the chip at pos bears off with a die of move: all fifteen home and an exact roll, or a
	/// higher one when no own chip stands further back in the home. throwMove is the tray or -1.
	/// </summary>
	public bool CanThrow(ChipModel chip, int pos, int pl, int move, out int throwMove)
	{
		throwMove = -1;
		int t = OpponentLoop(pl, pos);
		if (pos > 23 || t + move < 24 || CountInHomeFull(pl) != 15)
			return false;
		for (int i = 18; i < t && t + move > 24; i++)
			if (Units[OpponentLoop(pl, i)].Player == pl)
				return false;
		throwMove = 24 + pl;
		return true;
	}

	/// <summary>
	/// Look-ahead for the computer: makes a move GetPossibleMovesForChip allows on the board and
	/// spends its dice and head take like a player's move; UndoMoveCheck takes the latest back.
	/// isUndo moves the chip with no check and no record.
	/// </summary>
	public bool MoveChipCheck(ChipModel chip, int pos, bool isUndo = false)
	{
		if (isUndo)
		{
			Step(chip.Pos, pos);
			return true;
		}
		List<int> path;
		if (!Paths(chip).TryGetValue(pos, out path))
			return false;
		checks.Push(new object[] { chip, chip.Pos, pos, nardi.Dices.ToList(), nardi.DoubleCntr, nardi.TakenFromHead });
		var dice = Left();
		bool dbl = nardi.DoubleCntr > 0 && nardi.Dices.Count == 1;
		if (OpponentLoop(chip.Player, chip.Pos) == 0)
			nardi.TakenFromHead++;
		for (int i = 0; i < path.Count - 1; i++)
		{
			int d = Die(chip.Player, path[i], path[i + 1], dice);
			dice.Remove(d);
			if (dbl)
				nardi.DoubleCntr--;
			else
				nardi.Dices.Remove(d);
		}
		if (dbl && nardi.DoubleCntr == 0)
			nardi.Dices.Clear();
		Step(chip.Pos, pos);
		return true;
	}

	public void UndoMoveCheck()
	{
		if (checks.Count == 0)
			return;
		var c = checks.Pop();
		Step((int)c[2], (int)c[1]);
		nardi.Dices.Clear();
		nardi.Dices.AddRange((List<int>)c[3]);
		nardi.DoubleCntr = (int)c[4];
		nardi.TakenFromHead = (int)c[5];
	}

	/// <summary>
	/// A point that is empty or the chip's own, or the chip's own tray.
	/// </summary>
	public bool CanPlace(ChipModel chip, int pos)
	{
		if (pos > 23)
			return pos == 24 + chip.Player;
		return Units[pos].Player == -1 || Units[pos].Player == chip.Player;
	}

	/// <summary>
	/// Chips in the home quarter plus those borne off; 15 allows bearing off.
	/// </summary>
	public int CountInHomeFull(int pl)
	{
		return CountInHome(pl) + Units[24 + pl].Count;
	}

	public int CountInHome(int pl)
	{
		int n = 0;
		for (int i = 18; i < 24; i++)
			if (Units[OpponentLoop(pl, i)].Player == pl)
				n += Units[OpponentLoop(pl, i)].Count;
		return n;
	}

	/// <summary>
	/// The points a move to newPos passes through, from the chip's point to newPos; move is not
	/// needed, the path comes from the dice left.
	/// </summary>
	public List<int> SplitMove(ChipModel movChip, int newPos, int move)
	{
		List<int> path;
		if (Paths(movChip).TryGetValue(newPos, out path))
			return path;
		return new List<int> { movChip.Pos, newPos };
	}

	public int OppositePlayer(int p)
	{
		return 1 - p;
	}

	public List<int> SwapMoves(List<int> moves)
	{
		return Enumerable.Reverse(moves).ToList();
	}

	/// <summary>
	/// Turns a point of pl's own track into a board point and back (trays are left as they are).
	/// </summary>
	public int OpponentLoop(int pl, int i)
	{
		if (pl == 0 || i > 23)
			return i;
		return (i + 12) % 24;
	}

	/// <summary>
	/// Any number, negatives too, wrapped into 0..23.
	/// </summary>
	public int LoopBoard(int num)
	{
		return (num % 24 + 24) % 24;
	}

	public int Loop(int n)
	{
		return n % 24;
	}

	/// <summary>
	/// Dice left as single moves.
	/// </summary>
	List<int> Left()
	{
		if (nardi.DoubleCntr > 0 && nardi.Dices.Count == 1)
			return Enumerable.Repeat(nardi.Dices[0], nardi.DoubleCntr).ToList();
		return nardi.Dices.ToList();
	}

	int HeadLimit(int die)
	{
		return nardi.FirstRoll && nardi.DoubleCntr > 0 && (die == 3 || die == 4 || die == 6) ? 2 : 1;
	}

	/// <summary>
	/// Where the top chip of pos goes with die d, or -1: the head once a turn (twice for a first-roll
	/// 3-3, 4-4 or 6-6), no opponent point, no closed block, bearing off with the exact die or (the
	/// highest die left, as the game then spends it) from the back.
	/// </summary>
	int Target(int pos, int d, List<int> dice, int head)
	{
		int pl = Units[pos].Player;
		int t = OpponentLoop(pl, pos);
		if (t == 0 && head >= HeadLimit(d))
			return -1;
		if (t + d < 24)
		{
			int to = OpponentLoop(pl, t + d);
			return CanPlace(Units[pos].Peek(), to) && !IsItBlock(pos, to, pl) ? to : -1;
		}
		int off;
		if (t + d > 24 && d != dice.Max())
			return -1;
		return CanThrow(Units[pos].Peek(), pos, pl, d, out off) ? off : -1;
	}

	/// <summary>
	/// The die a step from pos to to used.
	/// </summary>
	int Die(int pl, int pos, int to, List<int> dice)
	{
		int d = (to > 23 ? 24 : OpponentLoop(pl, to)) - OpponentLoop(pl, pos);
		return dice.Contains(d) ? d : dice.Max();
	}

	void Step(int from, int to)
	{
		var c = Units[from].Pop();
		Units[to].Push(c);
		c.Pos = to;
		c.CPos = Units[to].Count - 1;
	}

	/// <summary>
	/// The most dice player pl can still use.
	/// </summary>
	int Depth(int pl, List<int> dice, int head)
	{
		int best = 0;
		foreach (int d in dice.Distinct().ToList())
			for (int pos = 0; pos < 24 && best < dice.Count; pos++)
			{
				if (Units[pos].Count == 0 || Units[pos].Player != pl)
					continue;
				int to = Target(pos, d, dice, head);
				if (to < 0)
					continue;
				var rest = new List<int>(dice);
				rest.Remove(d);
				int h = head + (OpponentLoop(pl, pos) == 0 ? 1 : 0);
				Step(pos, to);
				best = System.Math.Max(best, 1 + Depth(pl, rest, h));
				Step(to, pos);
			}
		return best;
	}

	/// <summary>
	/// Targets of the chip with the points each move passes. Only moves that still let the turn use
	/// as many dice as possible (and the higher die when only one can be used) are kept; the others
	/// go to MaxMoveDisallowed.
	/// </summary>
	Dictionary<int, List<int>> Paths(ChipModel chip)
	{
		maxMoveDisallowed.Clear();
		var res = new Dictionary<int, List<int>>();
		if (chip == null || chip.Player != nardi.Player || chip.Pos < 0 || chip.Pos > 23 || Units[chip.Pos].Peek() != chip)
			return res;
		var dice = Left();
		int max = Depth(chip.Player, dice, nardi.TakenFromHead);
		if (max == 0)
			return res;
		int high = dice.Max();
		bool onlyHigh = max == 1 && dice.Distinct().Count() > 1 &&
			Enumerable.Range(0, 24).Any(p => Units[p].Count > 0 && Units[p].Player == chip.Player && Target(p, high, dice, nardi.TakenFromHead) >= 0);
		Walk(chip.Pos, dice, nardi.TakenFromHead, max, new List<int> { chip.Pos }, res, onlyHigh ? high : 0);
		maxMoveDisallowed.ExceptWith(res.Keys);
		return res;
	}

	void Walk(int pos, List<int> dice, int head, int need, List<int> path, Dictionary<int, List<int>> res, int onlyDie)
	{
		int pl = Units[pos].Player;
		foreach (int d in dice.Distinct().ToList())
		{
			int to = Target(pos, d, dice, head);
			if (to < 0)
				continue;
			var rest = new List<int>(dice);
			rest.Remove(d);
			int h = head + (OpponentLoop(pl, pos) == 0 ? 1 : 0);
			Step(pos, to);
			if ((onlyDie != 0 && d != onlyDie) || 1 + Depth(pl, rest, h) < need)
			{
				if (path.Count == 1)
					maxMoveDisallowed.Add(to);
			}
			else
			{
				var p = new List<int>(path) { to };
				if (!res.ContainsKey(to) || res[to].Count > p.Count)
					res[to] = p;
				if (to < 24 && need > 1)
					Walk(to, rest, h, need - 1, p, res, onlyDie);
			}
			Step(to, pos);
		}
	}
}
