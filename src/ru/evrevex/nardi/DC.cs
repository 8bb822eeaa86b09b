/*
 * Handles a lost connection during an online game. OnEnter clears move hints and the chip
 * selection, limits the buttons, shows a notice and schedules a reconnect after
 * TimeoutBetweenConnectAttemp. Each "end_late_reconnect" sends a room join and connects to the
 * main server. A failed connect schedules another attempt, so the attempts repeat until one
 * succeeds or the player leaves. Game events that arrive in the meantime are stored in the base
 * queues, or update callbackLogic, for the resumed logic to use. A failed room reconnect or
 * "btn_MainMenu" ends the game through "mp_end", with a TimeOut or Leave result and the time since
 * OnlineStartTime.
 */
using System;
using ru.evrevex.unity;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace ru.evrevex.nardi
{
    public class DC : GamePlayBaseLogic
    {
        private bool ignoreNotReconRoom;
        public override void OnEnter(params object[] args)
        {
            // An empty array clears any highlighted moves.
            ParentAdvanced.DoGlobalEvent(this, "on_active_moves", new object[] { new int[0] });
            nardi.UnselectChip();
            ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new object[] { "Undo", "ChatBtn", "StatBtn" });
            ParentAdvanced.DoGlobalEvent(this, "on_message_show",
                new object[] { TextManager.GetString("Your internet connection is slow or you were disconnected. Attempting to reconnect ...") });
            ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttemp);
            base.OnEnter(args);
        }
        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape toggles the menu according to isMenuOpened.
                Btn(isMenuOpened ? "btn_MenuOff" : "btn_MenuOn");
            }
        }
        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_MenuOn":
                    isMenuOpened = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new object[] { "MainMenu" });
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
                    break;
                case "btn_MenuOff":
                    isMenuOpened = false;
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    break;
                case "btn_MainMenu":
                    // Leaving counts as GameResultState.Leave. The elapsed time is measured from
                    // StaticHelpers.OnlineStartTime in UTC.
                    ParentAdvanced.SetActiveLogic("mp_end", new GameResult(false, GameResultState.Leave, string.Empty,
                        string.Empty, string.Empty, 0, -1, -1, null), DateTime.UtcNow - StaticHelpers.OnlineStartTime);
                    break;
                case "btn_RollBtn":
                    // The roll button is disabled at once. The dice are rolled only when no
                    // game-over result is waiting in endGameQueue.
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new object[] { "RollBtn" });
                    if (endGameQueue.Count == 0)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_dice_rolled", Dice.D1, Dice.D2, nardi.Player);
                    }
                    break;
            }
        }
        public override void End(params object[] args)
        {
            Debug.Log("DC------------------------- " + args[0]);
            Debug.Log("["+System.DateTime.Now.TimeOfDay+"]CLB------------------------ " + callbackLogic);
            var data = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_late_reconnect":
                    // The join request is built from the room UUID and the multiplayer ID, and it
                    // is sent before the main server connect.
                    ParentAdvanced.DoGlobalEvent(this, "on_room_join", "242|" + nardi.RoomUUID + "|" + Controller.MultiplayerID);
                    ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.GameServer, MainSettings.GAME);
                    break;
                case "end_main_connect":
                    // On success the room reconnect is requested and the saved callbackLogic is
                    // resumed. On failure another delayed attempt is scheduled.
                    if ((bool)data[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", "4|" + nardi.RoomUUID);
                        ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                        CallbackLogic();
                    }
                    else
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttemp);
                    }
                    break;
                    case "end_room_reconnect":
                    // Only a failed room reconnect ends the game, with a TimeOut result.
                    if (!(bool)data[0])
                    {
                        ParentAdvanced.SetActiveLogic("mp_end", new GameResult(false, GameResultState.TimeOut, string.Empty,
                            string.Empty, string.Empty, 0, -1, -1, null), DateTime.UtcNow - StaticHelpers.OnlineStartTime);
                    }
                    break;
                case "end_game_over":
                    EndGame((bool) data[0], (string[]) data[1]);
                    break;
            // ================================== DICES ROLL ======================================
                case "end_dice_rolled":
                    // Both checks set "mp_turn" whenever it is our turn, so resuming after a roll
                    // goes into the move phase.
                    if (callbackLogic == "mp_start_game" && nardi.IsMyTurn)
                    {
                        callbackLogic = "mp_turn";
                    }
                    if (nardi.IsMyTurn)
                    {
                        callbackLogic = "mp_turn";
                    }
                    break;
                // First-roll results are kept for the start-of-game logic to replay.
                case "end_dice_first_rolled":
                    startGameQueue.Enqueue(args);
                    break;
            // ================================== MY TURN ======================================
                case "end_chip_moved":
                    // When the last counted move arrives (moveCtr reaches 0) on our turn, an
                    // opponent's chip starts our turn, while our own chip runs PlayerChipMoved. A
                    // game over that was held back is then processed: element [1] of the queued
                    // args holds the win flag and the result strings.
                    if (callbackLogic == "mp_turn")
                    {
                        mpTurnQueue.Enqueue(args);
                        moveCtr--;
                        Debug.Log("DC isMyTurn: " + nardi.IsMyTurn + "  moveCtr: " + moveCtr);
                        var player = (int) data[0];
                        if (nardi.IsMyTurn && moveCtr == 0)
                        {
                            if (player != nardi.Player)
                            {
                                StartTurn();
                            }
                            else
                            {
                                PlayerChipMoved(player == nardi.Player);                                
                            }

                            if (endGameQueue.Count > 0)
                            {
                                var egAttr = endGameQueue.Dequeue()[1] as object[];
                                EndGame((bool)egAttr[0], (string[])egAttr[1]);
                            }
                        }
                    }
                    else
                    {
                        base.End(args);
                    }
                    break;
                // Only turn ends that succeeded (data[0] true) are queued, together with their
                // string data.
                case "end_end_turn":
                    if ((bool) data[0])
                    {
                        newTurnQueue.Enqueue((string[])data[1]);
                    }
                    break;
                case "end_end_status_turn":
                    // Status updates are replayed later with the other turn events.
                    mpTurnQueue.Enqueue(args);
                    break;
                case "end_position_clicked":
                case "end_disable_position_clicked":
                case "end_late_hide_message":
                    mpTurnQueue.Enqueue(args);
                    return;
                    
                // A further loss while reconnecting schedules another delayed attempt.
                case "end_internet_status_changed":
                    if (!(bool)data[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttemp);
                    }
                    break;
            }
        }

        /// <summary>
        /// Restores Chat and Stat, and restores Undo only on our turn when undos remain (UndoCtr
        /// above 0), before the base exit runs.
        /// </summary>
        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new object[] { "ChatBtn", "StatBtn" });
            if (nardi.IsMyTurn && nardi.UndoCtr > 0)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new object[] { "Undo" });
            }
            ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
            base.OnExit(args);
        }

        /// <summary>
        /// The empty override means no EventEnd work runs while reconnecting.
        /// </summary>
        protected override void EventEnd(params object[] args) { }
    }
}
