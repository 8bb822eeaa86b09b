/*
 * Drives the online game screen by turning server replies that arrive through End into queued or
 * immediate actions on the shared nardi model and the board view. All coordination state is
 * static, so every instance of every subclass shares it. New-turn replies are parsed one per frame
 * in OnUpdate, and their moves are replayed through MoveChip. moveCtr counts chip moves waiting
 * for their "end_chip_moved" confirmation, and the next turn, or a game-over held in endGameQueue,
 * is handled only when it returns to zero. EndTurn sends the recorded moves as a "13|" command and
 * keeps a copy for a resend.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using ru.evrevex.logic;
using ru.evrevex.utils;
using System.Collections.Generic;

namespace ru.evrevex.nardi
{
  public abstract class GamePlayBaseLogic : NardiUnityLogicAdvanced
  {
    #region Vars
    /// <summary>
    /// The shared game model that every logic state reads and changes.
    /// </summary>
    protected INardiGame nardi = Nardi.Instance;
    /// <summary>
    /// Name of the logic to return to, taken from the first OnEnter argument and activated by
    /// CallbackLogic.
    /// </summary>
    protected string callbackLogic = string.Empty;

    protected static bool isMenuOpened = false;
    /// <summary>
    /// Not created here, so it can be null; OnUpdate checks for that before dequeuing.
    /// </summary>
    static protected Queue<string[]> newTurnQueue;
    protected static Queue<object[]> startGameQueue = new Queue<object[]>(), startTurnQueue = new Queue<object[]>();
    protected static Queue<object[]> mpTurnQueue = new Queue<object[]>(), endGameQueue = new Queue<object[]>();
    /// <summary>
    /// Raised by each successful MoveChip and lowered by each ChipMoved, so zero means no chip move
    /// is waiting for confirmation.
    /// </summary>
    protected static int moveCtr = 0;
    /// <summary>
    /// Moves from the last end-turn send, kept so EndTurn can resend them.
    /// </summary>
    protected static Stack<Move> endTurnResendMovesStack = new Stack<Move>();
    protected static bool endTurnCmdDelivered = false, endTurnCmdSent = false, isOppTurnAnimationGoing = false;
    /// <summary>
    /// waitOpp is true while the waiting-for-opponent message is shown; haveOfferedDouble is reset
    /// at every StartTurn.
    /// </summary>
    static protected bool waitOpp = false, haveOfferedDouble = false;
   


    #endregion

    protected abstract void EventEnd(params object[] args);

    public override void OnEnter(params object[] args)
    {
      // "as string" gives null when the first argument is not a string, and callbackLogic then
      // becomes null.
      if (args.Length > 0) callbackLogic = args[0] as string;    
    
    }

    public override void OnUpdate(params object[] args)
    {
      // Parses at most one queued turn per frame, and none while the dice are rolling, so a new
      // turn waits for the roll to finish.
      if (newTurnQueue != null && newTurnQueue.Count > 0 && !Dice.Rolling)
        NewTurnParse(newTurnQueue.Dequeue());

      // Escape toggles the menu through the same Btn path as the on-screen buttons.
      if (Input.GetKeyDown(KeyCode.Escape))
      {
        if (isMenuOpened)
          Btn("btn_MenuOff");
        else
          Btn("btn_MenuOn");
      }
    }

    public override void Btn(params object[] args)
    {
      Debug.Log("------======" + args[0] + "======------");
      ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
      switch ((string)args[0])
      {
        case "btn_MenuOn":
          isMenuOpened = true;
          ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[]{"MainMenu"});
          // Chat and stats stay disabled while waiting for the opponent, matching what
          // OpponentConnectionError turned off.
          if (!waitOpp)
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[]{"ChatBtn", "StatBtn"});
          ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
          break;
        case "btn_MenuOff":
          isMenuOpened = false;
          ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"MainMenu", "ChatBtn", "StatBtn"});
          ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
          break;
        case "btn_MainMenu":
          // Leaving counts as a loss of twice the game cost times the double multiplier; with cost
          // 50 and DoubleMulti 2 the sum is -200, and the balance shown is the balance minus 100
          // in a money game, else 0.
          ParentAdvanced.SetActiveLogic("mp_end", new GameResult(false, GameResultState.Leave, StaticHelpers.MyName, StaticHelpers.OpponentName, string.Empty, -Controller.CurrentMoneyGame.Cost * 2 * nardi.DoubleMulti, -1, Controller.IsMoneyGame ? Controller.Balance - Controller.CurrentMoneyGame.Cost * 2 : 0, null), DateTime.UtcNow - StaticHelpers.OnlineStartTime);
          break;
        case "btn_StatBtn":
          ParentAdvanced.SetActiveLogic("dicestat", ParentAdvanced.Name);
          break;
        case "btn_ChatBtn":
          ParentAdvanced.SetActiveLogic("chat", ParentAdvanced.Name);
          break;
        case "btn_RollBtn":
          HideWaitOpp();
          ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
          // A pending game-over suppresses the dice event, so no new roll is shown after the game
          // has ended.
          if (endGameQueue.Count == 0)
            ParentAdvanced.DoGlobalEvent(this, "on_dice_rolled", Dice.D1, Dice.D2, nardi.Player);
          break;
      }
    }

    public override void End(params object[] args)
    {
      // args[0] is the event name and args[1] is an object[] of reply values, where prms[0] is
      // usually a success flag.
      object[] prms = args[1] as object[];
      switch ((string)args[0])
      {
        case "end_end_turn":
          if ((bool)prms[0])
            newTurnQueue.Enqueue((string[])prms[1]);
          break;
        case ("end_get_count_players"):
          if ((bool)prms[0])
            Controller.Balance = int.Parse(((string)prms[1]).Split('|')[2]);
          break;
        case ("end_chip_moved"):
          // The board view answers with the chip's player only.
          ChipMoved((int)prms[0]);
          break;
        case ("end_end_status_turn"):
          // mpTurnQueue is cleared at the start of every parsed turn, so these entries last only
          // until the next turn arrives.
          mpTurnQueue.Enqueue(args);
          break;
        case ("end_disable_position_clicked"):
        case ("end_late_hide_message"):
          mpTurnQueue.Enqueue(args);
          break;
        case ("end_dice_rolled"):
          // The turn logic is opened only for the local player's turn.
          if (nardi.IsMyTurn)
            ParentAdvanced.SetActiveLogic("mp_turn");
          break;
        case ("end_submit_message"):
          // Chat text goes out behind the "111|" prefix.
          ParentAdvanced.DoGlobalEvent(this, "on_send_chat_msg", "111|" + prms[0]);
          break;
        case ("end_chat_msg"):
          if ((bool)prms[0])
          {
            string[] incomingMsg = prms[1] as string[];
            // A message is mine when its first two fields match; ["1","1","hi"] is shown as
            // "[MyName]: hi" and added to the chat history.
            bool mine = int.Parse(incomingMsg[0]) == int.Parse(incomingMsg[1]);
            string name = mine ? StaticHelpers.MyName : StaticHelpers.OpponentName;
            string msg = string.Format("[{0}]: {1}", name, incomingMsg[2]);
            ParentAdvanced.DoGlobalEvent(this, "on_new_message", msg, mine);
            StaticHelpers.ChatHistory.Add(msg);
          }
          break;
        case ("end_game_over"):
          // Gives a queued new turn one chance to be parsed before the result is handled.
          OnUpdate();
          // While my chip moves still wait for confirmation, the whole args is stored, and
          // ChipMoved reads its [1] and calls EndGame once moveCtr reaches zero.
          if (nardi.IsMyTurn && moveCtr > 0)
            endGameQueue.Enqueue(args);
          else
            EndGame((bool)prms[0], (string[])prms[1]);
          break;
        case ("end_game_background"):
        case ("end_internet_status_changed"):
          // A false status switches to the "dc" logic and passes this logic's name.
          if (!(bool)prms[0])
            ParentAdvanced.SetActiveLogic("dc", ParentAdvanced.Name);
          break;
        case ("end_late_reconnect"):
          ParentAdvanced.SetActiveLogic("dc", ParentAdvanced.Name);
          break;
        case ("end_opponent_connect_err"):
          OpponentConnectionError((bool)prms[0], (string[])prms[1]);
          break;
        case ("end_room_reconnect"):
          if (!(bool)prms[0])
            ParentAdvanced.SetActiveLogic("mp_end", new GameResult(false, GameResultState.TimeOut, string.Empty, string.Empty, string.Empty, 0, -1, -1, null), DateTime.UtcNow - StaticHelpers.OnlineStartTime);
          break;
        case ("end_stat_set_game"):
          if ((bool)prms[0])
          {
            // reply[0] is my player index, reply[2] a comma-separated pair converted by XpToLvl,
            // and reply[3] to reply[5] three more pairs; with myPlIdx 1 and reply[2] "120,340", my
            // value is 340 and the opponent's is 120.
            string[] reply = (string[])prms[1];
            int myPlIdx = int.Parse(reply[0]);
            string[] me = new string[4];
            string[] opp = new string[4];
            me[0] = new MyXpController().XpToLvl(int.Parse(reply[2].Split(',')[myPlIdx])).ToString();
            opp[0] = new MyXpController().XpToLvl(int.Parse(reply[2].Split(',')[1 - myPlIdx])).ToString();

            for (int i = 1; i < me.Length; i++)
            {
              me[i] = reply[i + 2].Split(',')[myPlIdx];
              opp[i] = reply[i + 2].Split(',')[1 - myPlIdx];
            }
            
            ParentAdvanced.DoGlobalEvent(this, "on_set_my_stat", me);
            ParentAdvanced.DoGlobalEvent(this, "on_set_opp_stat", opp);
          }
          break;

          case ("end_request_double"):
          try
          {
            HideWaitOpp();
            // The fields are cube owner, sender, multiplier, my index and "a:b" balances; for
            // "1","1","2","0","900:1100" the cube is not mine, it is a request, my balance is 900
            // and the opponent's is 1100.
            string[] reply = (string[])prms[1];
            int cubeOwner = int.Parse(reply[0]);
            int sender = int.Parse(reply[1]);
            nardi.DoubleMulti = int.Parse(reply[2]);
            int myIdx = int.Parse(reply[3]);
            nardi.IsDoubleCubeMine = (myIdx == cubeOwner);
            bool isRequest = (cubeOwner == sender);
            string[] cash = reply[4].Split(':');
            Controller.Balance = int.Parse(cash[myIdx]);
            ParentAdvanced.DoGlobalEvent(this, "on_set_mebalance", Controller.Balance);
            ParentAdvanced.DoGlobalEvent(this, "on_set_oppbalance", int.Parse(cash[1 - myIdx]) );
            // Clears highlighted moves and the chip selection before the double prompt or message
            // is shown.
            ActivateMoves(new int[0]);
            nardi.UnselectChip();
            if (isRequest)
              ParentAdvanced.SetActiveLogic("mp_double_resp", ParentAdvanced.Name);
            else
              ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("You have offered Double Bet"));
          }
          catch (Exception e)
          {
            Debug.LogException(e);
            // Any parse failure is logged and answered with "34|-42"; fields assigned before the
            // failure keep their new values.
            ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", "34|-42");
          }
          break;

        default:
          // Events not handled here go to the subclass through EventEnd.
          EventEnd(args);
          break;
      }
    }

    protected void EndGame(bool ok, string[] prms)
    {
      // A false ok does nothing.
      if (ok)
      {
        // Asks for the player count; its reply updates Controller.Balance through the
        // "end_get_count_players" case.
        ParentAdvanced.DoGlobalEvent(this, "on_get_count_players", "130|05");
        int myPlayerIdx = int.Parse(prms[0]);
        int activePlayerIdx = int.Parse(prms[1]);
        bool isMyGame = myPlayerIdx == activePlayerIdx;
        int myScore = 1;
        GameResultState resultState = GameResultState.TimeOut;
        // prms[0] is my index, prms[1] the active player's index, prms[3] the game type, prms[4]
        // and prms[5] the sums for the active player and the other player, prms[6] experience and
        // prms[7] the rolls.
        int gameType = int.Parse(prms[3]);
        bool isSuddenList = false;
        // Type 0 takes the score from the move rules, types 1 and 2 keep a score of 1, and any
        // other type stays TimeOut.
        switch (gameType)
        {
          case 0:
            resultState = isMyGame ? GameResultState.Win : GameResultState.Lose;
            myScore = isMyGame ? nardi.MoveRules.GetScoreWin(nardi.Player) : nardi.MoveRules.GetScoreLose(nardi.Player);
            break;
          case 1:
            resultState = isMyGame ? GameResultState.Mars : GameResultState.Bar;
            break;
          case 2:
            resultState = isMyGame ? GameResultState.TimeOutWin : GameResultState.TimeOut;
            break;
        }
        if (isSuddenList)
        {
          resultState = isMyGame ? GameResultState.SuddenWin : GameResultState.SuddenLoss;
        }
        Controller.Experience += isMyGame ? int.Parse(prms[6]) : 0;
        float cashSum = isMyGame ? int.Parse(prms[4]) : int.Parse(prms[5]);
        // For a game type above 0, the balance shown is reduced by the game cost.
        ParentAdvanced.SetActiveLogic("mp_end", new GameResult(isMyGame, resultState, StaticHelpers.MyName, StaticHelpers.OpponentName, string.Empty, cashSum, myScore, gameType > 0 ? Controller.Balance - Controller.CurrentMoneyGame.Cost : Controller.Balance, new EndGameData() { PlayerIdx = myPlayerIdx, Rolls = prms[7] }), DateTime.UtcNow - StaticHelpers.OnlineStartTime);
      }
    }

    protected virtual void ChipMoved(int p, bool userAction = false )
    {
      // Each confirmation undoes one MoveChip increment and refreshes the pip count of player p.
      moveCtr--;
      Debug.Log("GPB isMyTurn: " + nardi.IsMyTurn + "  moveCtr: " + moveCtr);
      ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", p, nardi.MoveRules.GetPlayerPipsCount(p));
      if (moveCtr == 0)
      {
        // StartTurn runs before the deferred game-over, so the "mp_end" activation in EndGame
        // comes after the "mp_double_req" activation in StartTurn.
        StartTurn();

        if (endGameQueue.Count > 0)
        {
          object[] prms = endGameQueue.Dequeue()[1] as object[];
          EndGame((bool)prms[0], (string[])prms[1]);
        }
      }
    }
    
    protected void CallbackLogic()
    {
      ParentAdvanced.SetActiveLogic(callbackLogic);
    }

    /// <summary>
    /// Moves the chip to the top of the unit at pos, or returns false with the board unchanged when
    /// the target is its own position, CanPlace refuses, or the chip is not on top of its source
    /// unit.
    /// </summary>
    protected virtual bool MoveChip(ChipModel chip, int pos, int num)
    {
      
      if (chip.Equals(null)) return false;
      if (pos == chip.Pos)
      {
        return false;
      }
      bool isKill = false;
      if (!nardi.MoveRules.CanPlace(chip, pos)) return false;
      // On my turn a chip of player 0 cannot go past position 24.
      if (nardi.IsMyTurn && chip.Player == 0)
        if (pos > 24) return false;
      // A Pos of -1 or less skips removal from a source unit.
      if (chip.Pos > -1)
      {
        Unit unit = nardi.Board.units[chip.Pos];
        if (unit.Count > 0)
          if (!unit.Peek().Equals(chip))
          {
            return false;
          }
        
        unit.Pop();
      }
      

      ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");

      // The target count is read before the push, so the view gets the index the chip will take; a
      // unit holding 3 chips sends 3, and CPos becomes 3.
      ParentAdvanced.DoGlobalEvent(this, "on_mv_ch", chip, pos, nardi.Board.units[pos].Count, isKill);
      ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"Undo"});
      nardi.Board.units[pos].Push(chip);
      chip.CPos = nardi.Board.units[pos].Count - 1;
      chip.Pos = pos;
      // Each successful move waits for one ChipMoved confirmation.
      moveCtr++;
      return true;
    }

    /// <summary>
    /// prms[0] holds the two dice digits, prms[1] the current player index, prms[2] my index,
    /// prms[3] four digits for each move, and the last field is echoed back on failure.
    /// </summary>
    void NewTurnParse(string[] prms)
    {

      try
      {
        mpTurnQueue.Clear();
        int currPlayerIdx = int.Parse(prms[1]);
        int myPlayerIdx = int.Parse(prms[2]);
        nardi.IsMyTurn = currPlayerIdx == myPlayerIdx;
        isOppTurnAnimationGoing = nardi.IsMyTurn;
        StaticHelpers.Got33fromOpp = !nardi.IsMyTurn;
        // For "35" the dice are 3 and 5.
        int dice1 = int.Parse(prms[0].Substring(0, 1));
        int dice2 = int.Parse(prms[0].Substring(1, 1));
        
        Dice.SetStatOnline(dice1, dice2, nardi.IsMyTurn);
        StartTimerTurn();

        if (nardi.IsMyTurn)
        {
          HideWaitOpp();

          string movesString = prms[3];
          // "05131317" gives two moves, 5→13 and then 13→17, each applied to the top chip of its
          // source unit and added to PlMoves as flat from/to pairs.
          int movesCount = movesString.Length / 4;
          nardi.SetDices(dice1, dice2);
          
          moveCtr = 0;
          nardi.PlMoves.Clear();
          for (int i = 0; i < movesCount; i++)
          {
            int offset = i*4;
            int from = int.Parse(prms[3].Substring(0 + offset, 2));
            int to = int.Parse(prms[3].Substring(2 + offset, 2));
            nardi.PlMoves.Add(from);
            nardi.PlMoves.Add(to);
            MoveChip(nardi.Board.units[from].Peek(), to, i);
          }
         
         // With no move replayed, the turn starts at once; otherwise ChipMoved starts it after the
         // last confirmation.
         if (moveCtr == 0)
                      StartTurn();

        }
        else
        {
          // On the opponent's turn the roll is shown for the opposite player unless a game-over is
          // pending.
          if (endGameQueue.Count == 0)
            ParentAdvanced.DoGlobalEvent(this, "on_dice_rolled", dice1, dice2, nardi.MoveRules.OppositePlayer(nardi.Player));
        }
      }

      catch (Exception e)
      {
        Debug.LogException(e);
        Debug.Log(
          nardi.Board.ToDebugString());
        // Sends "33|-42|" plus the last field, but if that field is already "-42" it sends
        // "30|-42", so a failing reply does not trigger the same request again.
        if (StaticHelpers.Last(prms) != "-42")
          ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", "33|-42|" + StaticHelpers.Last(prms));
        else //Антицикл
          ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", "30|-42"); 
      }
    }

    protected virtual void StartTurn()
    {
      
      // Refreshes the pips of player 1 and redraws the chips from the model before the
      // double-request logic is activated.
      ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", 1, nardi.MoveRules.GetPlayerPipsCount(1));
      ParentAdvanced.DoGlobalEvent(this, "on_restore_chips", nardi.Chips);
      haveOfferedDouble = false;
      Debug.Log(ParentAdvanced.Name);
      ParentAdvanced.SetActiveLogic("mp_double_req", ParentAdvanced.Name);

      // Clearing the stack means the next EndTurn sends only the moves made in this turn.
      nardi.MovesStack.Clear();
    }

    protected void HideWaitOpp()
    {
      // Acts only while the message is shown.
      if (waitOpp)
      {
        waitOpp = false;
        ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[]{"StatBtn", "ChatBtn"});
      }
    }

    protected void OpponentConnectionError(bool status, string[] prms)
    {
      // Only a false status during the opponent's turn shows the wait message, and only when the
      // two index fields differ; every other case hides it.
      if (!status && !nardi.IsMyTurn)
      {
        waitOpp = int.Parse(prms[0]) != int.Parse(prms[1]);
        if (waitOpp)
        {
          ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Your opponent's internet connection is running slowly or he was disconnected. Waiting for opponent ..."));
          ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"StatBtn", "ChatBtn"});
          ParentAdvanced.DoGlobalEvent(this, "on_chat_hide");
        }
      }
      else
      {
        HideWaitOpp();
      }
    }

    protected virtual void PlayerChipMoved(bool isMine)
    {
      Debug.Log("PlayerChipMoved moves: " + U.ToString(nardi.Dices.ToArray()));
      // The turn ends only when no dice values are left to play.
      if (nardi.Dices.Count == 0)
      {
        EndTurn();
        nardi.FirstRoll = false;
      }
    }

    protected void EndTurn(bool isTimeOut = false)
    {
      // Resets the per-turn counters and highlights before anything is sent.
      nardi.DoubleCntr = 0;
      nardi.TakenFromHead = 0;
      nardi.Dices.Clear();
      ActivateMoves(new int[0]);
      ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"Undo"});
      // Sends fresh when it is my turn without a timeout, or when nothing has been sent or
      // delivered yet; MovesStack enumerates newest first, so Reverse puts moves in play order,
      // and 5→13 then 13→17 gives "13|05131317" while no moves give "13|_".
      if (( !isTimeOut && nardi.IsMyTurn) || (!endTurnCmdDelivered && !endTurnCmdSent))
      {
        nardi.IsMyTurn = false;
        // Building a stack from the oldest-first sequence puts the newest move on top again, so
        // reversing it at the resend restores play order.
        endTurnResendMovesStack = new Stack<Move>(nardi.MovesStack.Reverse());
        List<Move> list = nardi.MovesStack.Reverse().ToList();
        string ms = string.Empty;
        for (int i = 0; i < list.Count; i++)
          ms += list[i].ToNetString();
        ParentAdvanced.DoGlobalEvent(this, "on_end_turn", "13|" + ((ms.Length > 0) ? ms : "_"));
        endTurnCmdSent = true;
        endTurnCmdDelivered = false;
      }
      else if (endTurnCmdSent && !endTurnCmdDelivered)
      {
        List<Move> list;
        if (endTurnResendMovesStack.Count > 0)
        {
          list = endTurnResendMovesStack.Reverse().ToList();
        }
        else
        {
          list = nardi.MovesStack.Reverse().ToList();
        }
        string ms = string.Empty;
        for (int i = 0; i < list.Count; i++)
        {
          ms += list[i].ToNetString();
        }
        ParentAdvanced.DoGlobalEvent(this, "on_end_turn_resend", "13|" + ((ms.Length > 0) ? ms : "_"));
      }
    }

    protected void StartTimerTurn()
    {
      ParentAdvanced.DoGlobalEvent(this, "on_start_timer", MPVariables.TimeoutTurnInterval);
    }

    public override void OnExit(params object[] args)
    {
      ActivateMoves(new int[0]);
    }

    /// <summary>
    /// An empty array clears every highlighted move, which OnExit, EndTurn and the double reply
    /// rely on.
    /// </summary>
    protected virtual void ActivateMoves(params int[] moves)
    {
      ParentAdvanced.DoGlobalEvent(this, "on_active_moves", moves);
    }
  }
}
