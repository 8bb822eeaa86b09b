/*
 * Drives the doubling-cube exchange of a multiplayer game and the end-of-game dice statistics
 * screen, each as a state of a shared logic controller. MPDoubleRequest runs before a roll: it
 * either rolls at once or lets the cube holder offer a double and then wait for the server.
 * MPDoubleResponse shows the opponent's offer and sends an accept, a reject or a re-double,
 * switching to the mp_double_req state for the last. Both parse the same server reply in End,
 * updating the multiplier, cube ownership, bank and balances before handing control back through
 * CallbackLogic. MPEndDiceStat shows roll statistics with copy buttons and returns to the mp_end
 * state.
 */
using System;
using UnityEngine;
using ru.evrevex.nardi;
using ru.evrevex.logic;
using ru.evrevex.utils;

public class MPDoubleRequest : GamePlayBaseLogic
{
    public override void OnEnter(params object[] args)
    {
        base.OnEnter(args);
        // After our re-double the state waits for the server's reply. Otherwise the human holding
        // the cube chooses between rolling and offering a double; anyone else rolls at once.
        if (haveOfferedDouble)
            return;
        if (!nardi.IsHotseat && nardi.Player == nardi.Human && nardi.IsDoubleCubeMine && nardi.DoubleMulti < 64)
            DoGlobalEvent(Events.on_show_roll_btn, 0);
        else
            Btn("btn_RollBtn");
    }

    public override void Btn(params object[] args)
    {
        switch ((string)args[0])
        {
            // Declining to double and rolling end the same way: the dialogs are hidden and the
            // dice are announced.
            case "btn_NoDouble":
            case "btn_RollBtn":
                DoGlobalEvent(Events.on_btn_sound);
                DoGlobalEvent(Events.on_request_double_message_hide);
                DoGlobalEvent(Events.on_hide_roll_btn);
                DiceRoll();
                break;
            // Asks for confirmation first; only YesDouble and NoDouble stay enabled while the
            // prompt is up.
            case "btn_DoubleBet":
                DoGlobalEvent(Events.on_btn_sound);
                ActivateMoves();
                nardi.UnselectChip();
                DoGlobalEvent(Events.on_hide_roll_btn);
                DoGlobalEvent(Events.on_request_double_message_show, TextManager.GetString("Do you really want to offer double?"));
                DoGlobalEvent(Events.on_btn_enable_only, "YesDouble", "NoDouble");
                break;
            case "btn_YesDouble":
                DoGlobalEvent(Events.on_btn_sound);
                ActivateMoves();
                nardi.UnselectChip();
                DoGlobalEvent(Events.on_message_menu_hide);
                DoGlobalEvent(Events.on_request_double_message_hide);
                // The entry conditions are checked again; if they no longer hold, the press only
                // closes the dialogs.
                if (!nardi.IsHotseat && nardi.Player == nardi.Human && nardi.IsDoubleCubeMine && nardi.DoubleMulti < 64 )
                {
                    DoGlobalEvent(Events.on_hide_roll_btn);
                    // Marks an offer as pending; the state then waits for end_double_response
                    // instead of rolling.
                    haveOfferedDouble = true;
                    DoGlobalEvent(Events.on_message_show, TextManager.GetString("You have offered Double Bet"));
                    DoGlobalEvent(Events.on_offer_double, "14");
                }
                break;
            default:
                base.Btn(args);
                break;
        }
    }
    
    void DiceRoll()
    {
        // The dice event is skipped while end-of-game items are queued, but control is handed back
        // either way.
        if (endGameQueue.Count == 0)
            DoGlobalEvent(Events.on_dice_rolled, Dice.D1, Dice.D2, nardi.Player);
        CallbackLogic();
    }

	/// <summary>
	/// Empty override: the base class's EventEnd handling does not run in this state.
	/// </summary>
	protected override void EventEnd (params object[] args)
	{
	}

    public override void End(params object[] args)
    {
        Debug.Log("["+DateTime.Now.TimeOfDay.ToString()+"]DReq------------------------ " + args[0].ToString());
        // res[0] says whether the reply succeeded and res[1] holds its fields as strings; a failed
        // reply is ignored here.
        object[] res = args[1] as object[];
        switch ((string)args[0])
        {
            case "end_double_response":
                if ((bool)res[0])
                {
                    try
                    {
                        HideWaitOpp();
                        string[] param = (string[])(res[1]);
                        Debug.Log(U.ToString(param));
                        // Fields by position: 0 is our server player number, 2 the new multiplier,
                        // 3 the cube owner's number, 4 both balances joined by a colon, and 5 the
                        // bank, which is read only in money games.
                        int srv_pnum = int.Parse(param[0]);
                        int pres = int.Parse(param[1]);
                        nardi.DoubleMulti = int.Parse(param[2]);
                        int cube_owner = int.Parse(param[3]);
                        // The cube is ours when its owner's number matches our server player
                        // number.
                        nardi.IsDoubleCubeMine = (cube_owner == srv_pnum);
                        DoGlobalEvent(Events.on_double_set_multi, nardi.DoubleMulti, nardi.IsDoubleCubeMine);
                        if (Controller.IsMoneyGame)
                            DoGlobalEvent(Events.on_set_bank, TextManager.GetString("Bank"), int.Parse(param[5]));

                        string[] balance = param[4].Split(':');
                        // Balances are indexed by server player number, ours at srv_pnum and the
                        // opponent's at 1 - srv_pnum. For "500:300" with srv_pnum 1, ours is 300
                        // and the opponent's is 500.
                        Controller.Balance = int.Parse(balance[srv_pnum]);
                        DoGlobalEvent(Events.on_set_mebalance, Controller.Balance);
                        DoGlobalEvent(Events.on_set_oppbalance, int.Parse(balance[1 - srv_pnum]));

                        DoGlobalEvent(Events.on_double_message_hide);
                        DoGlobalEvent(Events.on_message_hide);
                        if (nardi.IsMyTurn)
                        {
                            // On our turn the dice are announced unless end-of-game items are
                            // queued; in every case control then returns through CallbackLogic.
                            if (endGameQueue.Count == 0)
                                DoGlobalEvent(Events.on_dice_rolled, Dice.D1, Dice.D2, nardi.Player);
                        }
                        else
                        {
                        }
                        CallbackLogic();
                    }
                    catch (Exception e)
                    {
                        //ERROR
                        DoGlobalEvent(Events.on_send_cmd, "35|-42");
                    }
                }
                break;
            default:
                base.End(args);
                break;
        }
    }
    
	public override void OnExit(params object[] args)
	{
		//NO ROLL
		DoGlobalEvent(Events.on_request_double_message_hide);
		DoGlobalEvent(Events.on_hide_roll_btn);
		DoGlobalEvent(Events.on_double_message_hide);
		base.OnExit(args);
	}
}

public class MPDoubleResponse : GamePlayBaseLogic {
	public override void OnEnter (params object[] args)
	{
		// Re-doubling is allowed only below 64, on the opponent's turn, and only when the balance
		// covers Cost times the current multiplier. For example, Cost 100 at multiplier 4 needs a
		// balance of at least 400. Leaving the multiplayer menu disabled the dialog's buttons.
		DoGlobalEvent (Events.on_btn_enable_only, "AcceptDouble", "RejectDouble");
		if(nardi.DoubleMulti < 64 && !nardi.IsMyTurn && Controller.Balance >= nardi.MoneyGame.Cost * nardi.DoubleMulti)
			DoGlobalEvent (Events.on_btn_enable_only, "DoubleDouble");
		else
			DoGlobalEvent (Events.on_btn_disable_only, "DoubleDouble");
		// Earlier messages are cleared before the offer shows the current multiplier.
		DoGlobalEvent (Events.on_double_message_hide);
		DoGlobalEvent (Events.on_message_hide);
		DoGlobalEvent (Events.on_double_message_show, nardi.DoubleMulti);
		base.OnEnter (args);
	}

	public override void Btn (params object[] args)
	{
		switch((string)args [0])
		{
			// Accepting sends the answer and stays in this state until end_double_response
			// arrives.
			case "btn_AcceptDouble":
				DoGlobalEvent (Events.on_btn_sound);
                DoGlobalEvent(Events.on_double_message_hide);
                DoGlobalEvent(Events.on_message_hide);
                DoGlobalEvent(Events.on_response_double, "15|1|0");
				haveOfferedDouble = false;
				break;
			case "btn_RejectDouble":
				DoGlobalEvent (Events.on_btn_sound);
                DoGlobalEvent(Events.on_double_message_hide);
                DoGlobalEvent(Events.on_message_hide);
                DoGlobalEvent(Events.on_response_double, "15|0|0");
                // Rejecting hands control back at once without waiting for a reply.
                CallbackLogic();
				break;
			case "btn_DoubleDouble":
				DoGlobalEvent (Events.on_btn_sound);
                DoGlobalEvent(Events.on_double_message_hide);
                DoGlobalEvent(Events.on_message_hide);
                DoGlobalEvent(Events.on_response_double, "15|1|1");
				// Sets the flag that MPDoubleRequest checks on entry, then moves to mp_double_req
				// with the same callback logic.
				haveOfferedDouble = true;
				ParentAdvanced.SetActiveLogic ("mp_double_req", callbackLogic);
				break;
			default:
				base.Btn (args);
				break;
		}
	}

	public override void End (params object[] args)
	{
        Debug.Log("[" + DateTime.Now.TimeOfDay.ToString() + "]DResp------------------------ " + args[0].ToString());
		object[] res = args[1] as object[];
		switch((string)args[0])
		{
			// Parsed the same way as in MPDoubleRequest.End, with the same field positions and
			// balance indexing.
			case "end_double_response":
				if((bool)res[0])
				{
					try
					{
						HideWaitOpp();
						string[] param = (string[])(res[1]);
                        Debug.Log(U.ToString(param));
						int srv_pnum = int.Parse(param[0]);
                        int pres = int.Parse(param[1]);
                        nardi.DoubleMulti = int.Parse(param[2]);
						int cube_owner = int.Parse(param[3]);
                        nardi.IsDoubleCubeMine = (cube_owner == srv_pnum);
                        DoGlobalEvent(Events.on_double_set_multi, nardi.DoubleMulti, nardi.IsDoubleCubeMine);
                        if (Controller.IsMoneyGame)
							DoGlobalEvent (Events.on_set_bank, TextManager.GetString("Bank"), int.Parse(param[5]));

						string[] balance = param[4].Split(':');
						Controller.Balance = int.Parse(balance[srv_pnum]);
                        DoGlobalEvent(Events.on_set_mebalance, Controller.Balance);
						DoGlobalEvent (Events.on_set_oppbalance, int.Parse(balance[1 - srv_pnum]));

                        DoGlobalEvent(Events.on_double_message_hide);
                        DoGlobalEvent(Events.on_message_hide);
                        if(nardi.IsMyTurn)
						{
							if(endGameQueue.Count == 0)
								DoGlobalEvent (Events.on_dice_rolled, Dice.D1, Dice.D2, nardi.Player);
						}
						else
						{
						}
						CallbackLogic();
					}
					catch(Exception e)
					{
						//ERROR
						DoGlobalEvent (Events.on_send_cmd, "35|-42");
					}
				}
				break;
			default:
				base.End(args);
				break;
		}
	}

	/// <summary>
	/// Empty, as in MPDoubleRequest, so the base class's EventEnd handling does not run.
	/// </summary>
	protected override void EventEnd (params object[] args)
	{
	}

	public override void OnExit (params object[] args)
	{
		// Hides every dialog this exchange can leave open, whichever button ended it.
		DoGlobalEvent (Events.on_request_double_message_hide);
		DoGlobalEvent (Events.on_hide_roll_btn);
		DoGlobalEvent (Events.on_double_message_hide);
		base.OnExit (args);
	}
}

namespace ru.evrevex.nardi
{
    /// <summary>
    /// Shows the end-of-game roll statistics with copy buttons; Back and the Escape key return to
    /// mp_end.
    /// </summary>
    public class MPEndDiceStat : EndGameBase
    {
        public override void OnEnter(params object[] args)
        {
            DoGlobalEvent(Events.on_roll_statistic_show);
            // All buttons are disabled first and then only these four are re-enabled, so the rest
            // of the screen ignores presses.
            DoGlobalEvent(Events.on_btn_disable);
            DoGlobalEvent(Events.on_btn_enable_only, "MenuOn", "MenuOff", "Copy", "Back");
        }

        private void Copy(string text)
        {
            StaticHelpers.CopyClipboard(text);
        }

        public override void Btn(params object[] args)
        {
            switch ((string)args[0])
            {
                case "btn_CopyMe":
                    DoGlobalEvent(Events.on_btn_sound);
                    // rolls are in seat order; ours is at this player's index.
                    Copy(rolls[gameRes.Data.PlayerIdx]);
                    break;
                case "btn_CopyOpp":
                    DoGlobalEvent(Events.on_btn_sound);
                    // With two seats, the opponent's rolls sit at the other index: 1 for index 0
                    // and 0 for index 1.
                    Copy(rolls[1 - gameRes.Data.PlayerIdx]);
                    break;
                case "btn_Back":
                    DoGlobalEvent(Events.on_btn_sound);
                    DoGlobalEvent(Events.on_roll_statistic_hide);
                    ParentAdvanced.SetActiveLogic("mp_end");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + args[0].ToString());
            switch ((string)args[0])
            {
                // Rematch and statistics notifications first leave this screen for mp_end and then
                // get the base handling; any other end notification is ignored here.
                case "end_rematch_response":
                case "end_rematch_invite":
                case "end_stat_set":
                    this.Btn("btn_Back");
                    base.End(args);
                    break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                this.Btn("btn_Back");
        }

        public override void OnExit(params object[] args)
        {
            // Disables Copy and Back, leaves the menu buttons as they are, and hides the
            // statistics even if Back already hid them.
            DoGlobalEvent(Events.on_btn_disable_only, "Copy", "Back");
            DoGlobalEvent(Events.on_roll_statistic_hide);
        }
    }
}
