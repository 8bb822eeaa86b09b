/*
 * Defines MovesTree, a node in chains of candidate moves, and IAI, the contract for a computer
 * player that builds those chains into int-keyed dictionaries and answers doubling offers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MovesTree
{
	public int from;
	public int to;
	public int level;
	public Dictionary<int, List<MovesTree>> Tree;
	public int CurPos;
	public float Score;

	/// <summary>
	/// This form sets only from, to and level, so Tree stays null and CurPos and Score stay zero.
	/// </summary>
	public MovesTree (int _from, int _to, int lvl)
	{
		from = _from;
		to = _to;
		level = lvl;
	}

	/// <summary>
	/// Tree-node shape: the move to curPos and the chains that follow it.
	/// </summary>
	public MovesTree (Dictionary<int, List<MovesTree>> tree, int move, int curPos, float score)
	{
		Tree = tree;
		CurPos = curPos;
		Score = score;
	}
}

public interface IAI
{
	int AILoop (int pl, int i);

	void Init ();

	int maxChain { get; set; }

	int[] moves { get; set; }

	int ResponseToDouble (int doubleMulti, bool isBeaver = false);

	bool OfferDouble (int doubleMulti);

	void BoardPrepass ();

	bool GenerateMoves (int lvl, bool head, int takenFromHead, Dictionary<int, List<MovesTree>> ar, bool test = false);

	bool BoardPostpass (Dictionary<int, List<MovesTree>> ptr, int lvl = -1, bool test = false);
}
