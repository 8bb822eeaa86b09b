/*
 * Runs the leaderboard screen as one state of a logic controller. On entry it shows the panel,
 * creates the winners and records collections and hands each to listeners through global events,
 * then asks the server for the ranks around the player. OnUpdate resends that request on a timer
 * until a reply is accepted or the retries run out, and Response and ExecuteResponse fill both
 * collections from the first valid reply. Btn switches between the offline statistics view and the
 * online tables, and exit clears the collections and returns to the main menu.
 */
using UnityEngine;
using ru.evrevex.nardi;
using ru.evrevex.logic;
namespace ru.evrevex.nardi
{
	public class AppLeaderboardInit : NardiUnityLogicAdvanced {
	 	/// <summary>
	 	/// Seconds left before the pending request is resent; SendRequest sets it to 3 on every
	 	/// send.
	 	/// </summary>
	 	float ReqTime = 1;
        RecordCollection winners;
        RecordCollection records;
		/// <summary>
		/// sentReq marks a request as outstanding and gotResp marks that a reply was accepted;
		/// ExecuteResponse needs the first true and the second false, so at most one reply is used
		/// per entry.
		/// </summary>
		bool sentReq=false;
		bool gotResp = false;
		/// <summary>
		/// Retries left after the first send. Starting from 5, a server that never answers gets six
		/// requests about 3 seconds apart (the first send, then a resend as the counter falls to 4,
		/// 3, 2, 1 and 0), after which OnUpdate clears sentReq.
		/// </summary>
		int ReqCtr = 5;

		/// <summary>
		/// start is the view on entry, offline shows statistics and new_online shows the winners
		/// and records tables; Btn uses it to decide which panels to hide.
		/// </summary>
		enum States
		{
			new_online,
			offline,
			start,
		}

		States state;

		public override void OnEnter (params object[] args)
		{
			ParentAdvanced.DoGlobalEvent (Events.on_show_leaderboard);
            winners = new RecordCollection();
            ParentAdvanced.DoGlobalEvent(Events.on_winners_init, winners);
            records = new RecordCollection();
            ParentAdvanced.DoGlobalEvent(Events.on_records_init, records);
			ParentAdvanced.DoGlobalEvent (Events.on_statistics_show);
            state = AppLeaderboardInit.States.offline;
			//show started window
			state = States.start;
			// Reset on every entry so retries and reply acceptance start fresh.
			ReqCtr = 5;
			gotResp = false;

			SendRequest ();
		}

		void SendRequest()
		{
			// Without a user name nothing is sent and sentReq is not set, so no retry timer runs.
			if(Controller.UserName.Length > 0)
			{
				sentReq = true;
				ReqTime = 3;
				// Sends a GetAroundRequest built with 10 as a GET through the global request
				// event; the reply arrives later through Response.
				ParentAdvanced.DoGlobalEvent (Events.on_afapi_request, "send_lb", new GetAroundRequest(10).ToDictionary(), "GET");
			}
		}

		public override void OnUpdate (params object[] args)
		{
			if(sentReq && ReqCtr > 0 && !gotResp)
			{
				// Counts down by frame time; on expiry one retry is spent and SendRequest restarts
				// the 3-second wait.
				ReqTime-=Time.deltaTime;
				if(ReqTime <=0)
				{
					ReqCtr--;
					SendRequest();
				}
			}
			else if(ReqCtr == 0)
			{
				// With the retries spent, the request stops counting as outstanding, so
				// ExecuteResponse ignores any later reply.
				sentReq = false;
			}

			if(Input.GetKeyDown(KeyCode.Escape))
				Btn ("btn_ExitBtn");
		}

		public override void Response (params object[] args)
		{
			string resp = args [0] as string;
			
			switch(resp)
			{
				case "response_jsonrpc":
				case "response_get_update_info":
					string data = args[1] as string;
					// The reply is parsed here only for its cmd field; ExecuteResponse parses the
					// same text again into the model that cmd selects. Populate gives members
					// missing from the JSON their declared default values.
					CmdModel model = Newtonsoft.Json.JsonConvert.DeserializeObject<CmdModel>(data, new Newtonsoft.Json.JsonSerializerSettings{ DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });
					ExecuteResponse(data, model.cmd);
					break;
				case "response_jsonrpc_error":
				case "response_jsonrpc_rpcerror":
					// Request errors are ignored; because gotResp stays false, the retry timer in
					// OnUpdate still resends.
					break;					
			}
		}

		void ExecuteResponse(string data, string cmd)
		{
			switch(cmd)
			{
				case "get_around":
				{
					GetAroundModel resp = Newtonsoft.Json.JsonConvert.DeserializeObject<GetAroundModel>(data, new Newtonsoft.Json.JsonSerializerSettings{ DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate });
					if(resp!=null && resp.status == "OK" && sentReq && !gotResp)
					{
						gotResp = true;
						// Cleared before filling, so the collections hold only this reply's
						// entries.
						winners.Clear();
						records.Clear();
						for(int i=0;i<resp.top.Length;i++)
						{
                            // Server ranks start at 1 and winner places at 0, so rank 1 becomes
                            // place 0.
                            winners.Add(new WinnerRecordModel(resp.top[i].rank - 1, 12345, (int)resp.top[i].score, resp.top[i].username, resp.top[i].avatar));
						}
						for(int i=0;i<resp.scores.Length;i++)
						{
							// A score whose place already appears among the winners is skipped, so
							// a player in both lists shows only once.
							if(!winners.ContainsByPlace(resp.scores[i].rank - 1))
							{
								records.Add(new OtherRecordModel(resp.scores[i].rank, 12345, (int)resp.scores[i].score, resp.scores[i].username, resp.scores[i].avatar));
							}
						}
					}
				}
					break;
			}
		}


		
		public override void Btn (params object[] args)
		{
			ParentAdvanced.DoGlobalEvent (Events.on_btn_sound);
			switch((string)args[0])
			{
				case "btn_OnlineBtn":
					if(Controller.UserName.Length>0)
					{
						if(state != States.new_online)
						{
                            // The online tables open only after a reply has filled winners; until
                            // then the press does nothing.
                            if (winners.Count > 0)
							{
                                ParentAdvanced.DoGlobalEvent(Events.on_winners_show);
                                ParentAdvanced.DoGlobalEvent(Events.on_records_show);
                                ParentAdvanced.DoGlobalEvent(Events.on_statistics_hide);
								state = States.new_online;
							}
						}
					}
					else
					{
						// Without a user name, registration becomes the active logic and is given
						// recordsmenu.
						ParentAdvanced.SetActiveLogic("registration", "recordsmenu");
					}
					break;
				case "btn_OfflineBtn":
					// From start, only the statistics panel is shown. From the online view, the
					// tables are hidden here and statistics return through End.
					if(state != States.offline)
					{
						if(state != States.start)
						{
                            ParentAdvanced.DoGlobalEvent(Events.on_winners_hide);
                            ParentAdvanced.DoGlobalEvent(Events.on_records_hide);
						}
						else
						{
							ParentAdvanced.DoGlobalEvent (Events.on_statistics_show);
						}
						state = States.offline;
					}
					break;
				case "btn_ExitBtn":
					// Hides whichever panel the current state shows; in start nothing extra is
					// hidden here.
					switch(state)
					{
						case States.new_online:
                            ParentAdvanced.DoGlobalEvent(Events.on_winners_hide);
                            ParentAdvanced.DoGlobalEvent(Events.on_records_hide);
							break;
						case States.offline:
							ParentAdvanced.DoGlobalEvent(Events.on_statistics_hide);
							break;
					}
                    winners.RemoveAll();
                    records.RemoveAll();
					ParentAdvanced.DoGlobalEvent (Events.on_hide_leaderboard);
                    ParentAdvanced.DoGlobalEvent(Events.on_mainmenu_show);
                    ParentAdvanced.SetActiveLogic("mainmenu");
					break;
			}
		}

		public override void End (params object[] args)
		{
			switch((string)args[0])
			{
                // Shows statistics again when this end notification arrives.
                case "end_onilne_stat_hide":
                    ParentAdvanced.DoGlobalEvent(Events.on_statistics_show);
                    break;
			}
		}

		public override void OnExit (params object[] args)
		{
            // Hides every panel whatever the state, covering exits that do not go through the exit
            // button.
            ParentAdvanced.DoGlobalEvent(Events.on_winners_hide);
            ParentAdvanced.DoGlobalEvent(Events.on_records_hide);
            ParentAdvanced.DoGlobalEvent(Events.on_records_hide_scroll);
			ParentAdvanced.DoGlobalEvent (Events.on_statistics_hide);
		}
	}
}
