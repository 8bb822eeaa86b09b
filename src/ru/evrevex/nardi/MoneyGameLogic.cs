/*
 * Runs the paid-game lobby. On entry it connects to the master server, loads the cached balance,
 * builds the game list when none exists and marks which games are open at the player's level.
 * While connected it polls the server after every 10 units of accumulated frame time. The
 * '|'-separated reply updates the balance, the per-cost player counts and the experience, after
 * which game availability is recomputed. Choosing a game either deducts its cost and starts
 * multiplayer or opens a quick purchase. Leaving through Exit empties the collection, so the next
 * entry rebuilds it.
 */
using UnityEngine;
using System;
using ru.evrevex.logic;
using System.Linq;

namespace ru.evrevex.nardi
{
    public class MoneyGameLogic : NardiUnityLogicAdvanced, ILogic, IUnityLogic
    {
        private float pollTimer;
        /// <summary>
        /// Replaced by RefreshXp; SetActiveGame reads it to get the current level.
        /// </summary>
        MyXpController myXpController = new MyXpController();

        public MoneyGameLogic()
        {
        }

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.MasterServer, MainSettings.MASTER);
            // The balance starts from the value cached on the device, or 0 when none is stored,
            // until a server reply overwrites it.
            Controller.Balance = PlayerPrefs.GetInt("game_balance", 0);
            ParentAdvanced.DoGlobalEvent(this, "on_using_my_board_changed", Controller.UsingMyBoard);
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_mm", true);

            ParentAdvanced.DoGlobalEvent(this, "on_get_adcolony_state");

            RefreshXp();
            
            if (Controller.MoneyGames == null)
                Controller.MoneyGames = new MoneyGameCollection();
            
            // An empty collection, as Exit leaves it, is replaced, announced and refilled with the
            // fixed game list.
            if (Controller.MoneyGames.Count == 0)
            {
                Controller.MoneyGames = new MoneyGameCollection();

                ParentAdvanced.DoGlobalEvent(this, "on_init_moneygames", Controller.MoneyGames);

                InitGames();
                SetActiveGame();
            }

            SendRequest();
            // An argument is taken as the game to enter at once.
            if(args.Length > 0)
                EnterMoneyGame((IMoneyGame)args[0]);
        }

        void RefreshXp()
        {
            myXpController = new MyXpController();
            // Experience 120 gives level 2, 70 xp into it and 100 needed. At level 19 the last two
            // values are both -1 and are sent as "-1".
            int lvl = myXpController.XpToLvl(Controller.Experience);
            int xpinlvl = myXpController.CurXpByLvl(lvl, Controller.Experience);
            int needxp = myXpController.GetNeedXp(lvl);

            ParentAdvanced.DoGlobalEvent(this, "on_refresh_xp", lvl.ToString(), xpinlvl.ToString(), needxp.ToString()); 
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");

            switch ((string)args[0])
            {
                case "btn_BuyCoinsBtn":
                    Exit();
                    ParentAdvanced.SetActiveLogic("appshopinit", "moneygames");
                    break;
                case "btn_UseBoardBtn":
                    Controller.UsingMyBoard = !Controller.UsingMyBoard;
                    break;
                case "btn_MainMenuBtn":
                    Exit();
                    ParentAdvanced.SetActiveLogic("init");
                    break;
                case "btn_GetFreeCoins":
                    ParentAdvanced.DoGlobalEvent(this, "on_show_adcolony");
                    break;
            }
        }

        public override void End(params object[] args)
        {
            switch ((string)args[0])
            {
                case "end_on_item_click":
                    args = args[1] as object[];
                    IMoneyGame mg = (IMoneyGame) args[0];
                    // Activates the moneygames logic with the clicked game as its argument.
                    ParentAdvanced.SetActiveLogic("moneygames", mg);
                    break;
                case "end_get_count_players":
                    args = args[1] as object[];
                    // args[0] tells whether the reply succeeded. args[1] is text split on '|':
                    // field 2 is the balance, field 3 the cost:count list and field 4 the
                    // experience. SetActiveGame runs last so it sees the new experience.
                    if ((bool)args[0])
                    {
                        SetBalance(Int32.Parse(((string)args[1]).Split('|')[2]));
                        RefreshMoneyItem(((string)args[1]).Split('|')[3]);
                        SetXp(Int32.Parse(((string)args[1]).Split('|')[4]));
                        SetActiveGame();
                    }
                    break;
                case "end_get_adcolony_state":
                    ParentAdvanced.DoGlobalEvent(this, "on_set_freecoins_btn_state", (bool)args[1]);
                    break;
                case "end_internet_status_changed":
                    {
                        // A network change schedules a reconnect after the configured timeout;
                        // end_late_reconnect then repeats the master connect from OnEnter.
                        ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttemp);
                    }
                    break;
                case "end_late_reconnect":
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.MasterServer, MainSettings.MASTER);
                    }
                break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            // args[0] is added as elapsed time on each frame; reaching 10 resets the timer and
            // polls the server.
            pollTimer += (float)args[0];
            if (pollTimer >= 10f)
            {
                pollTimer = 0;
                SendRequest();
            }
            if (Input.GetKeyDown(KeyCode.Escape))
                Btn("btn_MainMenuBtn");
        }

        private void SetBalance(int balance)
        {
            Controller.Balance = balance;
        }

        private void SetXp(int xp)
        {
            Controller.Experience = xp;
            RefreshXp();
        }

        private void SetCountPlayers(string strCountPlayers)
        {
            var playersList = strCountPlayers.Split(',');
            for (int i = 0; i < playersList.Length; i++)
            {
                int cost = Int32.Parse(playersList[i].Split(':')[0]);
                int count = Int32.Parse(playersList[i].Split(':')[1]);
                Controller.MoneyGames.SetCountPlayers(cost, count);
            }
        }

        private void RefreshMoneyItem(string costWithCount)
        {
            // Parses comma-separated "cost:count" pairs, and a repeated cost makes ToDictionary
            // throw. The keys are sorted ascending and applied by position: "100:3,25:7" sets slot
            // 0 to cost 25 with 7 players and slot 1 to cost 100 with 3.
            var dict = costWithCount.Split(',').ToDictionary(cc => Int32.Parse(cc.Split(':')[0]), cc => Int32.Parse(cc.Split(':')[1]));
            var keysList = dict.Keys.ToList();
            keysList.Sort();
            for (int i = 0; i < dict.Count; i++)
            {
                var keyCost = keysList[i];
                var count = dict[keyCost];
                Controller.MoneyGames.RefreshMoneyGame(i, keyCost, count);
            }
        }

        private void EnterMoneyGame(IMoneyGame mg)
        {
            // A cost equal to the balance is accepted and leaves 0. A cost of 100 with a balance
            // of 80 instead opens the quick purchase for 100, with moneygames as the return
            // target.
            if (mg.Cost <= Controller.Balance)
            {
                Controller.Balance -= mg.Cost;
                Controller.IsMoneyGame = true;
                Controller.CurrentMoneyGame = mg;
                // Paid games set the network protocol to photon and clear IsBT before multiplayer
                // starts.
                StaticHelpers.NetworkProtocol = "photon";
                StaticHelpers.IsBT = false;
                ParentAdvanced.SetActiveLogic("mp_start", false);
            }
            else
            {
                ParentAdvanced.SetActiveLogic("appfastbuy", (float)mg.Cost, "moneygames");
            }
        }

        public override void OnExit(params object[] args)
        {
        }

        private void InitGames()
        {
            // Games are added in rising cost, 25 to 25000, so the collection order matches the
            // sorted slots used by RefreshMoneyItem.
            Controller.MoneyGames.Add(new MoneyGameModel("0", "Standart", 25, -1, 1, false, true));
            Controller.MoneyGames.Add(new MoneyGameModel("2", "Royal Nut", 50, -1, 3, false, true));
            Controller.MoneyGames.Add(new MoneyGameModel("9", "Over The Top", 100, -1, 5, false, true));
            Controller.MoneyGames.Add(new MoneyGameModel("7", "Marilyn's Kiss", 250, -1, 7, false, true));
            Controller.MoneyGames.Add(new MoneyGameModel("4", "Bushido Master", 500, -1, 9, false, true));
            Controller.MoneyGames.Add(new MoneyGameModel("5", "Russian Power", 1000, -1, 11, false, true));
            Controller.MoneyGames.Add(new MoneyGameModel("6", "Day of the Dead", 2500, -1, 13, false, true));
            Controller.MoneyGames.Add(new MoneyGameModel("8", "Redskins", 5000, -1, 15, false, true));
            Controller.MoneyGames.Add(new MoneyGameModel("1", "Oriental Pearl", 10000, -1, 17, false, true));
            Controller.MoneyGames.Add(new MoneyGameModel("10", "Force of Nature", 25000, -1, 19, false, true));
            ParentAdvanced.DoGlobalEvent(this, "on_show_moneygames");
        }

        private void SetActiveGame()
        {
            // A game is open when the player's level is at least that game's Level.
            int lvl = myXpController.XpToLvl(Controller.Experience);
            foreach (IMoneyGame mg in Controller.MoneyGames)
            {
                ((MoneyGameModel) mg).ActiveGame = lvl >= mg.Level;
            }
        }

        private void SendRequest()
        {
            // While offline the poll is skipped, but the timer in OnUpdate still resets.
            if(StaticHelpers.NetworkIsConnected)
                ParentAdvanced.DoGlobalEvent(this, "on_get_count_players", "130|05");
        }

        private void Exit()
        {
            // Clearing here makes the next OnEnter rebuild the list.
            ClearCollection();
            ParentAdvanced.DoGlobalEvent(this, "on_hide_moneygames");
        }

        private void ClearCollection()
        {
            Controller.MoneyGames.RemoveAll();
        }
    }
}
