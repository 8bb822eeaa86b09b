using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Computer opponent for long nardi: builds a tree of the chains of single-die steps the move rules
/// allow for the dice left, scores each finished chain by the position it leaves and picks the best;
/// also decides on the doubling cube from the pip race.
/// </summary>
public class AI : IAI {

	List<int> AImovesBuf = new List<int>();

	public int maxChain { get; set; }
	public int[] moves { get; set; }

	int curPlayer = 1;
	float AIBestScore = 0f;

	private INardiGame game;
	private Board ba;

	public void Init() {
		game = Nardi.Instance;
		ba = game.Board;
	}

	/// <summary>
	/// Board index i as a place on player pl's own track (black's track starts at its head, 12).
	/// </summary>
	public int AILoop(int pl, int i) {
		return game.MoveRules.OpponentLoop(pl, i);
	}

	/// <summary>
	/// Pip lead of the computer in percent of the larger pip count; above zero the computer is ahead.
	/// </summary>
	private int EvaluateDouble() {
		int own = game.MoveRules.GetPlayerPipsCount(game.Computer);
		int opp = game.MoveRules.GetPlayerPipsCount(game.Human);
		return (opp - own) * 100 / Mathf.Max(Mathf.Max(own, opp), 1);
	}

	/// <summary>
	/// Offers when the cube is not the human's and the computer leads the race by 8% or more.
	/// </summary>
	public bool OfferDouble(int doubleMulti) {
		return (!game.IsDoubleCubeMine || game.DoubleMulti == 1) && doubleMulti <= 64 && EvaluateDouble() >= 8;
	}

	/// <summary>
	/// 2 to take and redouble (beaver) when the computer is ahead, 1 to take while it trails by at
	/// most 12%, 0 to drop.
	/// </summary>
	public int ResponseToDouble(int doubleMulti, bool isBeaver = false) {
		int score = EvaluateDouble();
		if (!isBeaver && doubleMulti * 2 <= 64 && score >= 5)
			return 2;
		return score >= -12 ? 1 : 0;
	}

	/// <summary>
	/// Resets the per-turn state; it must run before GenerateMoves.
	/// </summary>
	public void BoardPrepass() {
		ba = game.Board;
		curPlayer = game.Computer;
		AIBestScore = float.MinValue;
		AImovesBuf.Clear();
	}

	/// <summary>
	/// Dice moves left this turn (a double counts each of its four moves).
	/// </summary>
	int DiceLeft() {
		return game.Dices.Count == 1 && game.DoubleCntr > 0 ? game.DoubleCntr : game.Dices.Count;
	}

	#region root
	/// <summary>
	/// Tries every die left on the top chip of every point of the computer through
	/// MoveChipCheck (which applies the rules and spends the die and head take), recurses and undoes.
	/// ar gets, per starting point, a node per step; a chain's last node holds the score of the
	/// position it leaves. head and takenFromHead are kept by the rules. Returns true when no step
	/// is possible (end of chain).
	/// </summary>
	public bool GenerateMoves(int lvl,
							  bool head,
							  int takenFromHead,
							  Dictionary<int, List<MovesTree>> ar,
							  bool test = false) {
		bool end = true;
		foreach (int d in game.Dices.Distinct().ToArray()) {
			for (int pos = 0; pos < 24; pos++) {
				Unit u = ba.units[pos];
				if (u.Chips == 0 || u.Player != curPlayer) continue;
				int t = AILoop(curPlayer, pos) + d;
				int to = t < 24 ? AILoop(curPlayer, t) : 24 + curPlayer;
				int left = DiceLeft();
				if (!game.MoveRules.MoveChipCheck(u.Peek(), to)) continue;
				// A combined move is left out: its single steps are tried on their own.
				if (DiceLeft() == left - 1) {
					end = false;
					if (!ar.ContainsKey(pos)) ar.Add(pos, new List<MovesTree>());
					MovesTree node = new MovesTree(new Dictionary<int, List<MovesTree>>(), d, to, 0);
					ar[pos].Add(node);
					if (GenerateMoves(lvl + 1, false, 0, node.Tree, test)) {
						node.Score = Evaluate();
						if (lvl > maxChain) maxChain = lvl;
					}
				}
				game.MoveRules.UndoMoveCheck();
			}
		}
		return end;
	}

	/// <summary>
	/// Score of the board for the computer: chips borne off weigh most, then chips at home, points
	/// held and own points among the six ahead of each opponent point; fewer pips break ties.
	/// </summary>
	float Evaluate() {
		int op = game.MoveRules.OppositePlayer(curPlayer);
		int points = 0, block = 0;
		for (int i = 0; i < 24; i++) {
			int p = AILoop(op, i);
			if (ba.units[p].Player == curPlayer) {
				points++;
			} else if (ba.units[p].Player == op) {
				for (int j = i + 1; j <= i + 6 && j < 24; j++)
					if (ba.units[AILoop(op, j)].Player == curPlayer) block++;
			}
		}
		return 20 * ba.units[24 + curPlayer].Chips + 2 * game.MoveRules.CountInHome(curPlayer) + 3 * points + block
			- 0.1f * game.MoveRules.GetPlayerPipsCount(curPlayer);
	}

	/// <summary>
	/// Walks the finished tree and copies the from/to path of the best-scoring chain of length
	/// maxChain into moves; an empty tree leaves moves as it is.
	/// </summary>
	public bool BoardPostpass(Dictionary<int, List<MovesTree>> ptr, int lvl = -1, bool test = false) {
		if (lvl == -1) lvl = 1;
		bool last = true;
		foreach (KeyValuePair<int, List<MovesTree>> nm in ptr) {
			last = false;
			foreach (MovesTree node in nm.Value) {
				AImovesBuf.Add(nm.Key);
				AImovesBuf.Add(node.CurPos);
				if (BoardPostpass(node.Tree, lvl + 1, test) && lvl == maxChain && node.Score > AIBestScore) {
					AIBestScore = node.Score;
					moves = AImovesBuf.ToArray();
				}
				AImovesBuf.RemoveRange(AImovesBuf.Count - 2, 2);
			}
		}
		return last;
	}
	#endregion
}
