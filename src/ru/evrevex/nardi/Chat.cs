/*
 * Keeps the chat overlay open on top of an online game while still processing game events through
 * GamePlayBaseLogic. callbackLogic holds the game logic to return to. Moves that arrive during the
 * player's own turn are queued, and callbackLogic is rewritten as the game advances, so closing
 * the chat resumes the right phase.
 */
using ru.evrevex.unity;
using ru.evrevex.logic;
using System;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace ru.evrevex.nardi
{
    public class Chat : GamePlayBaseLogic
    {
        /// <summary>
        /// Limits the buttons to CloseChat and shows the chat before the base entry logic runs.
        /// </summary>
        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new object[] { "CloseChat" });
            ParentAdvanced.DoGlobalEvent(this, "on_chat_show");
            base.OnEnter(args);
        }
        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_chat_hide");
            // The chat covered the waiting message, so it is shown again if the opponent is still
            // awaited.
            if (waitOpp)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_message_show",
                    new object[] { TextManager.GetString("Your opponent's internet connection is running slowly or he was disconnected. Waiting for opponent ...") });
            }
        }
        public override void Btn(params object[] args)
        {
            switch ((string)args[0])
            {
                case "btn_CloseChat":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    CallbackLogic();
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void End(params object[] args)
        {
            Debug.Log("["+System.DateTime.Now.TimeOfDay+"]CHAT------------------------ "+args[0]);
            var data = args[1] as object[];
            switch ((string)args[0])
            {
                // Losing the connection or going to the background opens "dc" with the saved
                // callbackLogic, so a reconnect returns to the same phase. On a true status
                // nothing happens.
                case "end_game_background":
                case "end_internet_status_changed":
                    if (!(bool) data[0])
                    {
                        ParentAdvanced.SetActiveLogic("dc", callbackLogic);
                    }
                    return;
                // The base handles the error first, then the chat is closed through the normal
                // button path.
                case "end_opponent_connect_err":
                    base.End(args);
                    Btn("btn_CloseChat");
                    break;
                // These checks run in order. "mp_turn" becomes "mp_start_turn", while
                // "mp_start_game" becomes "mp_turn" only on our turn. The roll is queued only on
                // our turn.
                case "end_dice_rolled":
                    if (callbackLogic == "mp_turn")
                    {
                        callbackLogic = "mp_start_turn";
                    }
                    if (callbackLogic == "mp_start_game" && nardi.IsMyTurn)
                    {
                        callbackLogic = "mp_turn";
                    }
                    if (nardi.IsMyTurn)
                    {
                        startTurnQueue.Enqueue(args);
                    }
                    break;
                // ================================== MY TURN ======================================
                case "end_chip_moved":
                    // Each move is queued and counted down. With moveCtr at 2, the first move
                    // leaves 1 and the second reaches 0, which calls PlayerChipMoved. Pips update
                    // on every move.
                    if (callbackLogic == "mp_turn")
                    {
                        mpTurnQueue.Enqueue(args);
                        moveCtr--;
                        Debug.Log("isMyTurn: " + nardi.IsMyTurn + "  moveCtr: " + moveCtr);
                        var player = (int) data[0];
                        if (nardi.IsMyTurn && moveCtr == 0)
                        {
                            PlayerChipMoved(player == nardi.Player);
                        }
                        ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", player, nardi.MoveRules.GetPlayerPipsCount(player));
                    }
                    else
                    {
                        base.End(args);
                    }
                    break;
                default:
                    base.End(args);
                    break;
            }
        }
        /// <summary>
        /// The empty override means no EventEnd work is done while the chat is open.
        /// </summary>
        protected override void EventEnd(params object[] args) { }

        /// <summary>
        /// Escape closes the chat, and the base update still runs every frame.
        /// </summary>
        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Btn("btn_CloseChat");
            }
            base.OnUpdate(args);
        }
    }
}
