using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Computer opponent: builds a tree of legal move chains for the current dice, scores each leaf
/// with PubEval and picks the best chain; also decides on the doubling cube.
/// </summary>
public class AIBackgammon : IAI {
	
	List<int> AImovesBuf = new List<int>();	
	public Weights weights = new Weights();
	
	public int maxChain { get; set; }
	public int[] moves { get; set; }
	int curPlayer = 0;
	int throwMove = 0;
	
	int AIEnemyBottomPos = 0;
	int AIEnemyTopPos = 0;
	public BGBoard ba;
	bool allowTwoHead = false; // allowing or disallowing to step from head more than 2 times
	bool isDouble = false; // checking if there is double
	bool isContact = true; // if trigger is contact
	
	int[] AIaddWeights = new int[24];
	
	float AIBestScore = 0f;

	int[] AIinHome = new int[2];
	int[] AIplFirst = new int[2];
	int[] AIplLast = new int[2];
	bool isDoubleContact = false;
	
	/// <summary>
	/// Score thresholds for the cube, keyed by cube value. An unlisted key throws, so OfferDouble
	/// stops below 64 and ResponseToDouble looks up doubleMulti * 2.
	/// </summary>
	readonly Dictionary<int, int> doubleValues = new Dictionary<int, int>() { 
	     	{2, 100}, {4, 120}, {8, 160}, {16, 180}, {32, 200}, {64, 220}
	};
	
	
	public void Init() {
		game = Nardi.Instance;
		ba = game.Board as BGBoard;
		isDoubleContact = true;
	}
	
	private INardiGame game;
	
    public bool CanPlace(ChipModel chip, int pos) {        
        int u_pl = ba.units[pos].Player;
        return (u_pl == -1) || (u_pl == chip.Player);
    }
	
	/// <summary>
	/// Contact test. Any chip on unit 26 means contact at once. Otherwise it compares the first
	/// white point with the last black point on 0..23; for example white first on 3 and black last
	/// on 20 gives contact.
	/// </summary>
	bool IsContact () {
		
		int wAfterB = 0;
		int bAfterW = 23;
		bool wB = false;
		
		
		if (ba.units[26].Chips > 0) return true;
		
		// определить есть ли контакт (первый черный после первого белого) - !wAfterB -> white; !bAfterW -> black
		for (int i = 0; i < ba.units.Length - 1; i++) {
			if (i < 24) {				
				if (ba.units[i].Player == 1) {
					// чернее
					bAfterW = i;
				} else if (ba.units[i].Player == 0 && wB == false) {
					// белый
					wAfterB = i;
					wB = true;
				}
			}
		}
		
		if (wAfterB < bAfterW) {			
			return true;
		} else {
			return false;	
		}
		
	}
	
	/// <summary>
	/// краш петли (вообще пример кода)
	/// </summary>
	/// <param name="num">номер отрицательной петли</param>
	/// <returns></returns>
	public int TwoSideLoop(int num)
	{	
		return 0;
	}
	
	/// <summary>
	/// Простая петля
	/// </summary>
	/// <param name="num">номер петля < 24</param>
	/// <returns></returns>
	public int Loop(int num) {
		// Wraps a target point into 0..23; a negative num gives a negative result under C# %, so
		// callers must keep num >= 0 or accept that value.
		return (num) % 24;
	}
	
	/// <summary>
	/// петла по типу "Двухсторонняя нарды" игрока
	/// </summary>
	/// <param name="num">номер в цикла</param>
	/// <returns></returns>
	public int AILoop(int pl, int i) {
		
		if (pl == game.Computer) {
			if (i < 12) {
				return i + 12;
			} else {
				return i - 12;
			}
		} else {
			return i;
		}
	}
	
	/// <summary>
	/// Returns 2 to redouble back, 1 to take and 0 to pass. Once contact is lost it is never
	/// re-checked, so the looser no-contact limit of -40 stays in force.
	/// </summary>
	public int ResponseToDouble(int doubleMulti, bool isBeaver = false)
	{
		
		if (isDoubleContact) {
			isDoubleContact = IsContact();
		}
				
        // Set before scoring, so it holds even when the answer is a pass.
        game.IsDoubleCubeMine = isBeaver;
				
		int score = EvaluateDouble(ba);				
		if (isDoubleContact) {
			
			if (!isBeaver && score > doubleValues[doubleMulti * 2]) {
				return 2;
			}
			
			if (score >= -60) {
				return 1;	
			}
			 
			return 0;	
		} else {
			if (score >= -40) {
				return 1;	
			}
			 
			return 0;		
		}
	}
	
	public bool OfferDouble(int doubleMulti) {
		 
		if (isDoubleContact) {
			isDoubleContact = IsContact();
		}
		
		// Only offers when the cube is not ours, or ours but still at 1.
		if (!game.IsDoubleCubeMine || (game.IsDoubleCubeMine && game.DoubleMulti == 1)) {
			if (doubleMulti < 64 && isDoubleContact) {
				int score = EvaluateDouble(ba);
				
				if (score >= doubleValues[doubleMulti]) {
					return true;	
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Rough cube score: pip difference plus difference in owned home points, plus 20 per owned
	/// home point for each chip on units 26 and 27. Example: pips 10, points 3 and 1, one chip on
	/// 26 gives 10 + 2 + 60 = 72.
	/// </summary>
	private int EvaluateDouble(Board ba) {
		
		// более точное определение стоимости хода
		// получить разницу между числом ходов обоих игроков
		// получить разницу между числом закрытых позиций обоих игроков
		// выжрано - (величина штафра)
		
		int pipDif = game.MoveRules.GetPlayerPipsCount(0) - game.MoveRules.GetPlayerPipsCount(1);
		int unitsCl1 = UnitsClosedInHome(0);
		int unitsCl2 = UnitsClosedInHome(1);
		int unitsClDif = unitsCl2 - unitsCl1;
		int chipsOut = ba.units[26].Chips * (unitsCl2 * 20) - ba.units[27].Chips * (unitsCl1 * 20);		
		int totalScore = pipDif + unitsClDif + chipsOut;
		
		return totalScore;		
	}	
	
	bool SixInRow ()
	{
		return true;
	}
	
    public bool CanThrow(int pos, int pl, int move, out int throwMove) {
        bool can = false;
        return CanThrow(pos, pl, move, out throwMove, out can);
    }	
	/// <summary>
	/// Counts the chips in home.
	/// </summary>
	/// <returns>The chips in home.</returns>
	/// <param name="pl">player (pl0 or pl1)</param>
	public int CountInHome(int pl) {
		int num = 0;
		int start, end;
		if (pl == game.Human) {
			// white
			start = 18;
			end = 23;
		} else {
			start = 0;
			end = 5;
		}
		for (int i = start; i <= end; i++) {
			Unit u = ba.units[i];
			if (u.Player == pl) {				
				num += u.Chips;
			}
		}
		num += ba.units[24 + pl].Chips;
		
		return num;
	}	
		
	/// <summary>
	/// Units closed in home.
	/// </summary>
	/// <returns>The chips in home.</returns>
	/// <param name="pl">player (pl0 or pl1)</param>
	public int UnitsClosedInHome(int pl) {
		int num = 0;
		int start, end;
		if (pl == game.Human) {
			// white
			start = 18;
			end = 23;
		} else {
			start = 0;
			end = 5;
		}
		for (int i = start; i <= end; i++) {
			Unit u = ba.units[i];
			if (u.Player == pl) {				
				num ++;
			}
		}
		return num;
	}	
	
	#region root
	/// <summary>
	/// 1. Generats avaiable move list
	/// 2. BackTrack
	/// 3. Calculates score of each possible move combination
	/// 4. CHooses a best one with the highest score		
	/// </summary>
	/// <returns>The moves.</returns>
	/// <param name="lvl">lvl (default is "0")</param>
	/// <param name="ar">A.</param>
	public bool GenerateMoves(int lvl, 		  
							  bool head,
							  int takenFromHead,
							  Dictionary<int, List<MovesTree>> ar,
							  bool test = false) {
		
		bool end = true;
		
		if(lvl > maxChain)
			maxChain = lvl;
		
		// At most four steps, enough for doubles.
		if(lvl > 4)
			return true;
		
		for (int moveIdx = 0; moveIdx < moves.Length; moveIdx++) {
			
			// P = movement value
			int P = moves[moveIdx];
			
			if (P <= 0) continue;
			
			for(int chipPos = 27; chipPos >= 0; chipPos--)//pos chip on board
			{
				Unit u = ba.units[chipPos];
				// Units 24 and 25 hold chips that have left the board and are never moved again.
				if (chipPos != 24 && chipPos != 25) {
					
					if (u.Chips == 0) continue;
					
					ChipModel c = u.Peek();
					int player = c.Player;
										
					
					// exitPosition
					int exitPos = -1;
					
					bool fromHead = false;
					
					// disable using more then two times head in a row 			
					
					bool canMove = (
						player == curPlayer &&  // player = current
						(
							!((head && fromHead) && (!allowTwoHead || takenFromHead >= 2)) // disable using head more than 2 times in a row						
							&& player == game.Computer
							&& (
            					(chipPos > 0 && (chipPos - P) > 0)
            					|| (chipPos < 23 && (chipPos - P) >= 0)
            				)
							|| 
							(CountInHome(curPlayer) == 15 && CanThrow(chipPos, player, P,out exitPos, out fromHead))
						)
					);
						
					if (canMove)//3
					{	
						
						// A bear-off target from CanThrow wins over a normal step.
						int exitUnit = exitPos > -1 ? exitPos : Loop(chipPos - P);
						bool exitWar = (ba.units[27].Chips > 0);
						if (exitWar && chipPos == 27) {
							exitUnit = 24 - P;
						}
						
						//change the last pos and determine if it can move 									        
						bool canMoveNext = game.MoveRules.MoveChipCheck(c,exitUnit, false);
						// While unit 27 holds chips, only a chip from 27 may move; the check
						// already applied is undone here.
						if (exitWar && chipPos != 27) {
							canMoveNext = false;
							game.MoveRules.UndoMoveCheck();
						}							
						
						if (canMoveNext) {//5
                    
							if (!ar.ContainsKey(chipPos)) ar.Add(chipPos,new List<MovesTree>());
							int addChainNum = ar[chipPos].Count;
							ar[chipPos].Add(new MovesTree(new Dictionary<int, List<MovesTree>>(), P, exitUnit, 0));
							
							AImovesBuf.Add(chipPos);
							AImovesBuf.Add(exitUnit);
							end = false;
							
							// Without doubles each die is used once, so it is blanked for the
							// deeper levels and restored after.
							if(!isDouble) moves[moveIdx] = 0; // remove the current move from moves batch
								
							if (GenerateMoves(lvl+1, false, 0, ar[chipPos][addChainNum].Tree, test)) { 
								 
								if (SixInRow()) {									
								
									// calculate score for the move set															
									float _score = BackgammonWeightFunc.PubEval(
									                  	(isContact == true) ? 0 : 1,
									                  ba.ToGNUFormat());
									
									ar[chipPos][addChainNum].Score = _score;
																				
									}									
								
								else {
									ar[chipPos].RemoveAt(addChainNum);
								}
								
							}//8
							
							// Pops the from/to pair pushed above, keeping the buffer in step with
							// the recursion.
							AImovesBuf.RemoveAt(AImovesBuf.Count -1);
							AImovesBuf.RemoveAt(AImovesBuf.Count -1);
															
							if(!isDouble) moves[moveIdx] = P;
							
							// Must run after the recursion so every level undoes exactly its own
							// check.
							game.MoveRules.UndoMoveCheck();
						}//5
					}//3
				}									
			}					
		} // iterate over moves
		return end;
	}
	
	
	/// <summary>
	/// Bear-off test. Bearing off is blocked when the player has a chip up to five points behind
	/// pos, except that an exact roll still counts. White leaves to 24; black ends on -1, and any
	/// lower target becomes 25 once blocking is ruled out.
	/// </summary>
	public bool CanThrow(int pos, int pl, int move, out int throwMove, out bool can) {
		
		// player 0 - white
				
		bool canthr = true;
		if (pl == 0) {//white
			for (int i = 1; i <= 5; i++) {
				if (pos - i > 0 && ba.units[pos - i].Player == pl) { canthr = false; break; }
			}
           
			throwMove = pos + move;
			if (canthr)
				if (throwMove > 24 + pl)
					throwMove = 24 + pl;
			
				
			can = (throwMove == 24 + pl);
			if (throwMove == 24 + pl) {
				return true;
			}
		} else {
			
			
		for (int i = 1; i <= 5; i++) {
				if (pos + i > 0 && ba.units[pos + i].Player == pl) { canthr = false; break; }
			}
           
			throwMove = pos - move;
			if (canthr)
				if (throwMove < -1)
					throwMove = 25;
			
				
			can = (throwMove == -1 || throwMove == 25);
			
			if (can) { throwMove = 25; return true; }
		}
		return false;

	}
	
	/// <summary>
	/// Walks the finished tree and copies the from/to path of the best-scoring leaf at depth
	/// maxChain into moves, so only full-length chains are played.
	/// </summary>
	public bool BoardPostpass(Dictionary<int, List<MovesTree>> ptr, int lvl = -1, bool test = false) {
		
		if (test) {
			Debug.LogError("#PTR "+ptr.Count);
			Debug.LogError("#AIMOVESBUF "+AImovesBuf.Count);			
		}
		// The root starts at level 2 so levels line up with the depth count used in GenerateMoves.
		if (lvl == -1) lvl = 2;
		
		bool last = true;
		
		foreach (KeyValuePair<int, List<MovesTree>> nm in ptr) {
			last = false;
				
				int from = nm.Key;
			
			// add first unit level
			AImovesBuf.Add(from);
			
			foreach (MovesTree node in ptr[from]) {

				AImovesBuf.Add(node.CurPos);
				
				// this is for level adapting
				if (BoardPostpass(node.Tree, lvl + 1, test) && node.Score > AIBestScore && lvl == maxChain) {
					AIBestScore = node.Score;
						
					moves = AImovesBuf.ToArray();
				}
				
				AImovesBuf.RemoveAt(AImovesBuf.Count - 1);
			}
			AImovesBuf.RemoveAt(AImovesBuf.Count - 1);
			
		} // foreach
		
		return last;
	}
	/// <summary>
	/// Resets the per-turn state; it must run before GenerateMoves so contact, doubles and
	/// AIBestScore are fresh.
	/// </summary>
	public void BoardPrepass() {
		
		//player already setup
		curPlayer = game.Computer;
		isContact = IsContact();
		 
		if (Dice.D1 == Dice.D2) {
			isDouble = true;
		} 
		else {
			isDouble = false;
		}
		
		#region clearPostiions
		AIEnemyBottomPos = 0;
		AIEnemyTopPos = 25;
		#endregion
		
		#region enemyweights
		
		int addW = 0;		
		
		#endregion		
		
		
		
		// get oppoent closest positions
		int plIndx = (curPlayer == 0) ? 1 : 0;
								
		// board coordinates
		Unit enemyPl = ba.units[AILoop(plIndx,0)];

		AIplLast[game.Human] = 0;
		AIplLast[game.Computer] = 0;
		AIplFirst[game.Human] = 25;
		AIplFirst[game.Computer] = 25;
		AIinHome[game.Human] = 0;
		AIinHome[game.Computer] = 0;
		// Below any real PubEval score, so the first leaf always becomes the best.
		AIBestScore = -10000.0f;
		
		
		for (int x = 0; x <= 23; x++) {
			
			Unit u = ba.units[x];
			int pos = AILoop(curPlayer, x);
			enemyPl = ba.units[pos];

			AIaddWeights[x] = 0;
			
			if (enemyPl.Player != plIndx) {
				
				addW = 0;
				
				if (x < 23) {
					for (int i = (x+1); i <= 23; i++) {
                        if (ba.units[AILoop(curPlayer, i)].Player == plIndx) {
							addW++;
						} else { break; }
					}
				}
				
				if (x > 0) {
					for (int i = (x-1); i >= 0; i--) {
                        if (ba.units[AILoop(curPlayer, i)].Player == plIndx) {
							addW++;
						} else { break; }
					}
				}
				// Only runs of two or more enemy points next to x are recorded.
				if (addW > 1) {
					AIaddWeights[x] = addW;
				}
			}
			
			if (u.Chips > 0) {
				
				AIplLast[u.Player] = Mathf.Max(AILoop(u.Player, x), AIplLast[u.Player]);
				AIplFirst[u.Player] = Mathf.Min(AILoop(u.Player, x), AIplFirst[u.Player]);				
				
			}
			
			// defining here where to build a new defend block
			if (enemyPl.Player == plIndx) {
                if (x > 11 && AIEnemyTopPos > x)
                {
                    AIEnemyTopPos = x;
				}
				
                if (x < 12 && AIEnemyBottomPos < x) {
                    AIEnemyBottomPos = x;
				}
				
			}
			
			if (AILoop(game.Human, x) > 17 && u.Player == game.Human)
			{
				AIinHome[game.Human] += u.Chips;
			}
			
			if (AILoop(game.Computer, x) > 17 && u.Player == game.Computer)
			{
				AIinHome[game.Computer] += u.Chips;
			}
		}
		
        // Adds chips already borne off.
        AIinHome[game.Human] += ba.units[24].Chips;
        AIinHome[game.Computer] += ba.units[25].Chips;
	}	
	#endregion
}
