/*
 * Defines the event data that names the player who timed out, and the contract for one game's live
 * state: player indices, turn flags, doubling-cube values, dice, chips, board, move history and a
 * settable INardiMoveRules. Init, SetDices and UnselectChip are the only methods, and everything
 * else is a property.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeOutEventArgs : System.EventArgs
{
	public int player;

	public TimeOutEventArgs (int _player)
	{
		player = _player;
	}
}

public interface INardiGame
{
	int Player{ get; set; }
	int Computer { get;}
	int Human { get;}
	int DoubleCntr{ get; set; }
	int UndoCtr{ get;}
	int TakenFromHead { get; set; }
	int DoubleDice { get; set; }
	bool FirstRoll { get; set; }

	bool IsMyTurn { get; set;}

	bool IsDouble { get; set; }

	bool IsHotseat { get; set; }

	bool IsDoubleCubeMine { get; set; }

	int DoubleMulti { get; set; }

	string RoomUUID { get; set; }

	ChipModel MovingChip { get; set; }

	IMoneyGame MoneyGame{ get; set; }

	INardiMoveRules MoveRules{ get; set; }

	/// <summary>
	/// Stack order means the most recently pushed Move is the first one popped.
	/// </summary>
	Stack<Move> MovesStack { get; set; }
    
	List<int> PlMoves { get; set; }

	Board Board { get;  }
    
	ChipModel[] Chips { get; }

	List<int> Dices { get; }

	void Init ();

	void SetDices (int d1, int d2);

	void UnselectChip ();
}
