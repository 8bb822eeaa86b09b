/*
 * Acts as the game's central controller. It registers each screen logic under a string key,
 * exposes the player's profile and statistics as properties, and picks the first screen in Init.
 * Most profile properties forward to the shared StaticHelpers.User object. Several of them also
 * write through to PlayerPrefs so the value survives a restart, and some raise a global event
 * after a change so screens can refresh. Init loads the language, clears PlayerPrefs when the
 * stored version differs, and restores cached user info for the saved auth type, and only then
 * activates "init". Screens reach the controller through NardiUnityLogicAdvanced.Controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ru.evrevex.logic;

namespace ru.evrevex.nardi
{
    public class NardiController : LogicControllerAdvancedBase
    {
        public delegate void DChanged(params object[] args);

        public GameMainLogic Initializer { get; protected set; }

        public string nameGame = string.Empty;

        public MoneyGameCollection MoneyGames;

        public ItemCollection shop;
        public ReceiptCollection receipts;

        /// <summary>
        /// The keys given to Add are the names screens pass to SetActiveLogic. "recordsmenu" maps
        /// to AppLeaderboardInit, not to RecordsMenu.
        /// </summary>
        public NardiController(GameMainLogic initializer, string nameGame)
        {
            this.Initializer = initializer;
            this.nameGame = nameGame;
            receipts = new ReceiptCollection();

            Add("init", new Init());
            Add("mainmenu", new MainMenu());
            Add("pvpmenu", new PVPMenu());
            Add("btmenu", new BTMenu());
            Add("settingsmenu", new SettingsMenu());
            Add("recordsmenu", new AppLeaderboardInit());
            Add("help", new Help());
            Add("game", new Game());
            Add("mp_start", new MPSearch4Opp());
            Add("mp_start_game", new MPStartGame());
            Add("mp_start_turn", new MPStartTurn());
            Add("mp_double_req", new MPDoubleRequest());
            Add("mp_double_resp", new MPDoubleResponse());
            Add("mp_turn", new MPTurn());
            Add("dc", new DC());
            Add("bt_start", new BTMultiplayerStart());
            Add("bt_multiplayer", new BTMultiplayer());
            Add("mp_end", new MPEndResult());
            Add("bt_end", new BTEndResult());
            Add("mp_end_stat", new MPEndDiceStat());
            Add("mp_rematch", new MPRematch());
            Add("dicestat", new Statistic());
            Add("dicestatoverall", new DiceStatistic());
            Add("chat", new Chat());

            Add("appshopinit", new AppShopInit());
            Add("appshopready", new AppShopReady());
            Add("appshopglobalbuy", new AppShopGlobalBuy());
            Add("appshoplocalbuy", new AppShopLocalBuy());
            Add("appshopsendreceipt", new AppShopSendReceipt());
            Add("appshoptransactionrestore", new AppShopTransactionsRestore());
            Add("appshoprestorelocalbuy", new AppShopRestoreLocalBuy());
            Add("appshopmessage", new AppShopMessage());
            Add("appfastbuy", new AppShopFastBuy());
            Add("dailybonus", new DailyBonusLogic());
            Add("moneygames", new MoneyGameLogic());

            Add("registration", new AppRegistrationInit());
        }

        /// <summary>
        /// A new dictionary is built on each read, so it holds the profile as it is when the
        /// request is sent. acc_type carries the numeric value of AuthType.
        /// </summary>
        public Dictionary<string, object> AuthToServer
        {
            get
            {
                {
                    return new Dictionary<string, object>()
					{
						{ "uuid", AfApi.UUID },
						{ "username", UserName },
						{ "version",MainSettings.BundleVersion },
						{ "acc_type", (int)AuthType},
						{ "acc_id", UserId },
						{ "ava_url", UserAvatarUrl },
						{ "device", UnityEngine.SystemInfo.deviceModel },
						{ "cmd", "init" }
					};
                }
            }
        }

        public string UserName
        {
            // Prefers a non-empty in-memory profile name, then the saved "player_name", then an
            // empty string. Callers can therefore test Length without a null check.
            get
            {
                if (StaticHelpers.User != null && StaticHelpers.User.UserName != null &&
                    StaticHelpers.User.UserName.Length > 0)
                {
                    return StaticHelpers.User.UserName;
                }

                return PlayerPrefs.GetString("player_name", string.Empty);
            }
            set
            {
                // Unlike the getter, the setter needs StaticHelpers.User to be non-null.
                StaticHelpers.User.UserName = value;
                PlayerPrefs.SetString("player_name", value);
                PlayerPrefs.Save();
            }
        }

        public string UserFirstName
        {
            get { return StaticHelpers.User.FirstName; }
            set { StaticHelpers.User.FirstName = value; }
        }

        public string UserLastName
        {
            get { return StaticHelpers.User.LastName; }
            set { StaticHelpers.User.LastName = value; }
        }

        public string UserId
        {
            get
            {
                // An empty in-memory Id falls back to the saved "player_id", and to an empty
                // string if nothing is saved.
                return StaticHelpers.User.Id.Length > 0
                    ? StaticHelpers.User.Id
                    : UnityEngine.PlayerPrefs.GetString("player_id", string.Empty);
            }
            set
            {
                StaticHelpers.User.Id = value;
                UnityEngine.PlayerPrefs.SetString("player_id", value);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        public string UserEMail
        {
            get { return StaticHelpers.User.EMail; }
            set { StaticHelpers.User.EMail = value; }
        }

        public AuthType AuthType
        {
            get
            {
                // NONE in memory triggers a reload from the saved "authtype" value. With nothing
                // saved, the key reads as 0 and is cast back to the enum.
                if (StaticHelpers.User.AuthType == AuthType.NONE)
                {
                    StaticHelpers.User.AuthType = (AuthType) PlayerPrefs.GetInt("authtype", 0);
                }
                return StaticHelpers.User.AuthType;
            }
            set
            {
                StaticHelpers.User.AuthType = value;
                PlayerPrefs.SetInt("authtype", (int) value);
                PlayerPrefs.Save();
            }
        }

        public string UserAvatarUrl
        {
            get { return StaticHelpers.User.AvatarUrl; }
            set
            {
                // Empty or unchanged URLs are ignored, so the avatar download event fires only for
                // a new address.
                if (value.Length > 0 && value != StaticHelpers.User.AvatarUrl)
                {
                    StaticHelpers.User.AvatarUrl = value;
                    DoGlobalEvent(this, "on_download_my_avatar", value);
                }
            }
        }

        public string UserInterests
        {
            get { return StaticHelpers.User.Interests; }
            set { StaticHelpers.User.Interests = value; }
        }

        public string UserOccupationType
        {
            get { return StaticHelpers.User.OccupationType; }
            set { StaticHelpers.User.OccupationType = value; }
        }

        public string UserOccupationName
        {
            get { return StaticHelpers.User.OccupationName; }
            set { StaticHelpers.User.OccupationName = value; }
        }

        public DateTime UserBirthday
        {
            get { return StaticHelpers.User.Birthdate; }
            set { StaticHelpers.User.Birthdate = value; }
        }

        public UserData.GenderEnum UserGender
        {
            get { return StaticHelpers.User.Gender; }
            set { StaticHelpers.User.Gender = value; }
        }

        public int UserAge
        {
            get { return StaticHelpers.User.Age; }
            set { StaticHelpers.User.Age = value; }
        }

        public bool AdsEnabled
        {
            // Ads stay on unless "ads_disable" holds a non-zero value.
            get { return PlayerPrefs.GetInt("ads_disable", 0) == 0; }
        }

        public int AIScore
        {
            get { return StatisticSP.Score; }
            set { StatisticSP.Score = value; }
        }

        public int AIMars
        {
            get { return StatisticSP.AIMars; }
            set { StatisticSP.AIMars = value; }
        }

        public int Games
        {
            get { return StatisticSP.Games; }
            set { StatisticSP.Games = value; }
        }

        public int Oin
        {
            get { return StatisticSP.Oin; }
            set { StatisticSP.Oin = value; }
        }


        public int Wins
        {
            get { return StatisticSP.Wins; }
            set { StatisticSP.Wins = value; }
        }

        public int Mars
        {
            get { return StatisticSP.Mars; }
            set { StatisticSP.Mars = value; }
        }

        public int Koks
        {
            get { return StatisticSP.Koks; }
            set { StatisticSP.Koks = value; }
        }

        public int Lose
        {
            // Derived rather than stored. For example, 10 games with 4 wins give 6 losses.
            get { return this.Games - this.Wins; }
        }

        public float WLRatio
        {
            get
            {
                // Example: 6 wins and 3 losses give 2.0, and 0 wins with 0 losses give 0. Any case
                // where Lose is not positive and Wins is non-zero returns 1.
                if (this.Lose > 0)
                {
                    return (float)this.Wins/this.Lose;
                }
                else
                {
                    if (this.Lose == 0 && this.Wins == 0)
                    {
                        return 0;
                    }

                    return 1f;
                }
            }
        }

        public bool IsFirstInit
        {
            get
            {
                // Reading this has a side effect. The first read returns true and writes 0, so
                // every later read returns false, even within the same session.
                var result = (PlayerPrefs.GetInt("isFirstInit", 1) == 1);
                PlayerPrefs.SetInt("isFirstInit", 0);
                return result;
            }
        }


        public IMoneyGame CurrentMoneyGame { get; set; }
        public bool IsMoneyGame { get; set; }

		public bool IsInitedCloud { get; set; }


        /// <summary>
        /// Kept in memory only. The setter writes "game_balance", but nothing shown here reads that
        /// key back.
        /// </summary>
        private int balance;

        public int Balance
        {
            get { return balance; }
            set
            {
                // Each assignment saves and announces the value, even when it is unchanged.
                balance = value;
                PlayerPrefs.SetInt("game_balance", balance);
                PlayerPrefs.Save();
                DoGlobalEvent(this, "on_balance_changed", balance);
            }
        }

        public bool UsingMyBoard
        {
            get { return PlayerPrefs.GetInt("using_my_board", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("using_my_board", Convert.ToInt32(value));
                PlayerPrefs.Save();
                DoGlobalEvent(this, "on_using_my_board_changed", value);
            }
        }

        private ItemModel chooseBoard;

        public ItemModel ChooseBoard
        {
            get { return chooseBoard; }
            set
            {
                // value must be non-null. The board is saved by id and also by item name with "_b"
                // appended.
                chooseBoard = value;
                PlayerPrefs.SetString("choose_game_board", value.ItemId);
                PlayerPrefs.SetString("choosen_board", value.ItemName + "_b");
                PlayerPrefs.Save();
                DoGlobalEvent(this, "on_game_board_changed", value.ItemId);
            }
        }

        public int Experience
        {
            get { return PlayerPrefs.GetInt("myxp", 0); }
            set
            {
                // Negative experience is clamped to 0 before saving.
                if (value < 0)
                    value = 0;

                PlayerPrefs.SetInt("myxp", value);
                PlayerPrefs.Save();
            }
        }

        public int MultiplayerID { get; set; }

        /// <summary>
        /// When this differs from the saved "version" key, Init deletes every PlayerPrefs key once
        /// on the next start.
        /// </summary>
        private readonly int PlayerPrefsVersion = 11;

        public override void Do(params object[] args)
        {
            // Forwards to the active screen logic. With no screen active, the call is dropped.
            if (Active != null)
            {
                Debug.Log(Active.GetType().Name);
                Active.Do(args);
            }
        }

        public override void OnUpdate(params object[] args)
        {
            if (Active != null)
            {
                // Frame updates reach only the active screen.
                UnityActive.OnUpdate(args);
            }
        }

        public override ILogic this[string name]
        {
            // Lookup by name is not supported. Reading this indexer always throws
            // NotImplementedException.
            get { throw new NotImplementedException(); }
        }

        public override void Init()
        {
            MainSettings.InGame = false;

            // The text language follows the device language. Any language other than the four
            // listed loads with null.
            if (Application.systemLanguage == SystemLanguage.Russian)
                TextManager.LoadLanguage("russian");
            else
				if (Application.systemLanguage == SystemLanguage.Spanish)
                TextManager.LoadLanguage("spanish");
            else
					if (Application.systemLanguage == SystemLanguage.German)
                TextManager.LoadLanguage("german");
            else
						if (Application.systemLanguage == SystemLanguage.French)
                TextManager.LoadLanguage("french");
            else
                TextManager.LoadLanguage(null);

            MainSettings.AdjustCamera();
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// A missing "version" key reads as 0, so the first start also clears PlayerPrefs and
			// stamps the current version.
			if (UnityEngine.PlayerPrefs.GetInt("version", 0) != PlayerPrefsVersion)
			{
				UnityEngine.PlayerPrefs.DeleteAll();
				UnityEngine.PlayerPrefs.SetInt("version", PlayerPrefsVersion);
				UnityEngine.PlayerPrefs.Save();
			}

			// The cached user info for the saved auth type is restored before the first screen
			// becomes active. NONE and any other type restore nothing. A name the player chose
			// (RenameBtn) outlives the one in the cached profile.
			string chosenName = PlayerPrefs.GetString("player_name", string.Empty);
			switch(AuthType)
			{
				case AuthType.VK:
					StaticHelpers.GetUserData(this, AuthType, 
						UnityEngine.PlayerPrefs.GetString("vk_user_info", string.Empty));
					break;
				case AuthType.FB:
					StaticHelpers.GetUserData(this, AuthType, 
						UnityEngine.PlayerPrefs.GetString("fb_user_info", string.Empty));
					break;
                case AuthType.GPGS:
                    StaticHelpers.GetUserData(this, AuthType,
                        UnityEngine.PlayerPrefs.GetString("gp_user_info", string.Empty));
                    break;
                case AuthType.GC:
                    StaticHelpers.GetUserData(this, AuthType,
                        UnityEngine.PlayerPrefs.GetString("gc_user_info", string.Empty));
                    break;
            }
            // Going through the setter writes the saved name back into StaticHelpers.User after
            // GetUserData may have overwritten it.
            if (chosenName.Length > 0)
                UserName = chosenName;
            // The first screen becomes active only after language, camera, preferences and profile
            // are ready.
            SetActiveLogic("init");
        }
    }

    /// <summary>
    /// Base class for the screen logics. Controller casts ParentAdvanced, so it throws
    /// InvalidCastException under any other controller type.
    /// </summary>
    public class NardiUnityLogicAdvanced : UnityLogicAdvanced
    {
        public NardiController Controller
        {
            get { return (NardiController)this.ParentAdvanced; }
        }
    }
}
