/*
 * Declares the rules object a game queries for pip counts, possible and available moves per chip,
 * block, hit, throw and placement checks, home counts, win and lose scores, move splitting and
 * swapping, and index helpers for looping positions and the opposite player.
 */
using System.Collections.Generic;
using UnityEngine;

public interface INardiMoveRules
{
	HashSet<int> MaxMoveDisallowed{ get; }

	int GetPlayerPipsCount (int player);

	int[] GetPipsCount ();

	int[] GetPossibleMovesForChip (ChipModel chip);

	List<int> GenerateAllAvailableMoves (List<int> playersActiveChips);

	int[] GetAvailableMoves (ChipModel chip, List<int> playersActiveChips);

	bool CheckPossibleMoves (int[] units);

	List<int> GetPlayerChipsPositions (int pl);

	int GetScoreWin (int pl);

	int GetScoreLose (int pl);

	bool IsItBlock (int oldPos, int newPos, int pl);

	bool IsHitting (ChipModel chip, int pos);

	/// <summary>
	/// The answer is the return value, and an extra result comes back through throwMove, which C#
	/// requires every implementation to assign on each return path.
	/// </summary>
	bool CanThrow (ChipModel chip, int pos, int pl, int move, out int throwMove);

	/// <summary>
	/// isUndo is optional and is false when omitted.
	/// </summary>
	bool MoveChipCheck (ChipModel chip, int pos, bool isUndo = false);

	void UndoMoveCheck ();

	bool CanPlace (ChipModel chip, int pos);

	int CountInHomeFull (int pl);

	int CountInHome (int pl);

	List<int> SplitMove (ChipModel movChip, int newPos, int move);

	int OppositePlayer (int p);

	List<int> SwapMoves (List<int> moves);
		
	int OpponentLoop (int pl, int i);

	int LoopBoard (int num);

	int Loop (int n);
}
