/*
 * Drives the main menu: it reacts to global logic events and button clicks, sends named messages
 * back through SendActiveLogic and swaps between button groups (main, two-player, bluetooth,
 * options, online) with staggered animations. Assigning CurrentState starts a hide pass over the
 * old group; Update starts one button roughly every 0.1 s, waits 0.5 s after the last, then
 * EndOfAnim runs a show pass over the new group, after which blocked is cleared and
 * "end_transition_btns" is sent. While blocked, clicks and most state changes are ignored. Option
 * toggles persist in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MainMenuView : AssignerBase , IAssigner{


	public GameObject[] mainMenuBtns;
	public GameObject[] twoPlayerBtns;
	public GameObject[] bluetoothBtns;
	public GameObject[] optionsBtns;
	public GameObject[] onlineBtns;
	public Text soundOptText,rndOptText,colorOptText,helpOptText;
	public Canvas mainCanvas;
 
	public OnlineMsgView pvpmsg;

	private enum MenuState {main,two_player,options,bluetooth,records,online,other};
	private MenuState currentState,lastState;
	/// <summary>
	/// runEnded marks the pause after a pass and transition a pass in progress; animTimer is shared
	/// by both phases.
	/// </summary>
	private bool runEnded;
	private int currBtnIndex;
	private bool transition;
	private float animTimer;
	/// <summary>
	/// Buttons of the current pass in play order: as listed for a hide, reversed for a show.
	/// </summary>
	private GameObject[] runBtns;

	/// <summary>
	/// Either "Hide" or "Show" once a transition has begun; it is the clip name suffix and decides
	/// what Update does when a pass ends.
	/// </summary>
	private string typeAnim = string.Empty;
	private bool blocked;
	private Vector3 startPosition;

	private MenuState CurrentState{
		get{return currentState;}
		set
		{
			// Input stays blocked for the whole hide-then-show cycle. Choosing records skips the
			// hide pass and unblocks at once; when the old state is records or other, FillBtns
			// only unblocks and no animation runs.
			blocked = true;
			lastState = currentState;
			currentState = value;
			typeAnim = "Hide";
			if(currentState != MenuState.records)
				FillBtns(lastState);
			else
				blocked = false;
		}
	}

	/// <summary>
	/// Maps a button's GameObject name to its animation slot; several names share a slot, e.g.
	/// btnShop and btnOnePlayer both use 0.
	/// </summary>
	Dictionary<string,int> dictBtnPos = new Dictionary<string, int>();
	
	public override void _Start(){
		startPosition = transform.parent.position;
		currentState = MenuState.main;
		blocked = false;
		// Dictionary.Add throws on a duplicate key, so _Start must run only once per instance.
		dictBtnPos.Add("btnShop",0);
		dictBtnPos.Add ("btnOnePlayer",0);
		dictBtnPos.Add ("btnTwoPlayer",1);
		dictBtnPos.Add ("btnSocial",2);
		dictBtnPos.Add ("btnRules",3);
		dictBtnPos.Add ("btnLeaders",4);
		dictBtnPos.Add ("btnOptions",5);
		dictBtnPos.Add ("btnExit",5);
		dictBtnPos.Add ("btnBack",5);
		dictBtnPos.Add ("btnHotSeatMode",1);
		dictBtnPos.Add ("btnOnLineMode",0);
		dictBtnPos.Add ("btnBluetoothMode",2);
		dictBtnPos.Add ("btnBluetoothCreate",0);
		dictBtnPos.Add ("btnBluetoothJoin",1);
		dictBtnPos.Add ("btnSoundOpt",0);
		dictBtnPos.Add ("btnHelpOpt",1);
		dictBtnPos.Add ("btnRandomOrgOpt",2);
		dictBtnPos.Add ("btnColorOpt",3);
		dictBtnPos.Add ("btnAnalyticOpt",4);
		dictBtnPos.Add ("btnAccount",5);

		dictBtnPos.Add ("btnRandomGame",0);
		dictBtnPos.Add ("btnRatingGame",1);

		SendActiveLogic("end_menu_created");
		// Requires a scene object named "Buttons"; its native button list is replaced with an
		// empty one.
		NativeButtonsBase nativeButtons = GameObject.Find("Buttons").GetComponent<NativeButtonsBase>();
		if(nativeButtons!=null)
			nativeButtons.buttons = new System.Collections.Generic.List<Native2dSimpleButton>();
		
		InitTexts();
	}

	protected override void HandleOnGlobalEvent(object sender,ru.evrevex.logic.LogicEventArgs args){
		switch(args.EventName){
		
			case "on_main_menu":
			// Ignored during a transition; otherwise the canvas is re-enabled and a transition
			// starts only if the menu is not already on the main group.
			if(!blocked){
				mainCanvas.enabled = true;
				if(currentState != MenuState.main)
					CurrentState = MenuState.main;
			}
			break;
		case "on_set_online_status":
			SetOnlineStatus(args.Args);
		break;
		case "on_show_check_status":
			CheckOnlineStatus(args.Args);
		break;
		case "on_set_status_msg":
			SetStatusMessage(args.Args);
		break;
		case "on_show_pvp":
			if(!blocked)
				CurrentState = MenuState.two_player;
			break;
		case "on_show_bt":
			// Args[0] must be a boxed bool, or the cast throws.
			if((bool)args.Args[0] && !blocked)
				CurrentState = MenuState.bluetooth;
			break;
		// The menu's own buttons go off with all the state's buttons and back on with the menu's set.
		case "on_btn_disable":
		case "on_btn_enable_only":
			// on_btn_disable turns the buttons off in every case; on_btn_enable_only turns them on
			// only when its arguments include "GameBtn", e.g. args {"GameBtn"} enables them and
			// args {"ShopBtn"} changes nothing.
			if(args.EventName == "on_btn_disable" || System.Array.IndexOf(args.Args, "GameBtn") >= 0)
				foreach(GameObject btn in mainMenuBtns)
					btn.GetComponent<Button>().interactable = args.EventName == "on_btn_enable_only";
			break;
		case "on_create_main_menu":
		case "on_mainmenu_show":
			Show();
		break;
		case "on_mainmenu_hide":
			Hide();
		break;
		}
	}

	public void Hide(){
		// Hidden by moving the parent to y 10000 as well as disabling the canvas; Show returns it
		// to the position saved in _Start.
		transform.parent.position = new Vector3(transform.parent.position.x , 10000,transform.parent.position.z);
		mainCanvas.enabled = false;
	}

	public void Show(){
		transform.parent.position = startPosition;
		// Re-announces the menu on every show, as _Start does once.
		SendActiveLogic("end_menu_created");
		mainCanvas.enabled = true;
	}

	private void InitTexts(){

		// Needs at least eight main, four two-player, two online, two bluetooth and six option
		// buttons, each with a Text child.
		mainMenuBtns[0].GetComponentInChildren<Text>().text = TextManager.GetString("Single player");
		mainMenuBtns[1].GetComponentInChildren<Text>().text = TextManager.GetString("Multiplayer");
		mainMenuBtns[2].GetComponentInChildren<Text>().text = TextManager.GetString("Social");
		mainMenuBtns[3].GetComponentInChildren<Text>().text = TextManager.GetString("Rules");
		mainMenuBtns[4].GetComponentInChildren<Text>().text = TextManager.GetString("Top Scores");
		mainMenuBtns[5].GetComponentInChildren<Text>().text = TextManager.GetString("Settings");
		mainMenuBtns[6].GetComponentInChildren<Text>().text = TextManager.GetString("Shop");
		mainMenuBtns[7].GetComponentInChildren<Text>().text = TextManager.GetString("Exit");

		twoPlayerBtns[0].GetComponentInChildren<Text>().text = TextManager.GetString("Online");
		twoPlayerBtns[1].GetComponentInChildren<Text>().text = TextManager.GetString("Hot Seat");
		twoPlayerBtns[2].GetComponentInChildren<Text>().text = TextManager.GetString("Bluetooth");
		twoPlayerBtns[3].GetComponentInChildren<Text>().text = TextManager.GetString("Back");

		onlineBtns[0].GetComponentInChildren<Text>().text = TextManager.GetString("Random game");
		onlineBtns[1].GetComponentInChildren<Text>().text = TextManager.GetString("Raiting game");

		bluetoothBtns[0].GetComponentInChildren<Text>().text = TextManager.GetString("Create");
		bluetoothBtns[1].GetComponentInChildren<Text>().text = TextManager.GetString("Join");		

		// Stored as 1 or 0 with 1 as default, so a first run starts with sound on.
		AudioListener.volume = PlayerPrefs.GetInt("audio",1);
		if(AudioListener.volume == 1)
			soundOptText.text = TextManager.GetString("Sound On");
		else
			soundOptText.text = TextManager.GetString("Sound Off");

		if(PlayerPrefs.GetInt("help",1) == 1)
			helpOptText.text = TextManager.GetString("Hints On");
		else
			helpOptText.text = TextManager.GetString("Hints Off");

		if(PlayerPrefs.GetInt("rnd",0) == 1)
			rndOptText.text = TextManager.GetString("Fast move");
		else
			rndOptText.text = TextManager.GetString("Full move");

		if(PlayerPrefs.GetInt("side",0) == 0)
			colorOptText.text = TextManager.GetString("White");
		else
			colorOptText.text = TextManager.GetString("Black");

		optionsBtns[4].GetComponentInChildren<Text>().text = TextManager.GetString("Analytics");
		optionsBtns[5].GetComponentInChildren<Text>().text = TextManager.GetString("Account");

	}

	private void Update(){
		// Each time the timer passes 0.1 s the next button starts its clip; the four two-player
		// buttons take a little over 0.4 s before the 0.5 s pause.
		if(transition){
			animTimer += Time.deltaTime;
			if(animTimer > 0.1f){
				animTimer = 0f;
				AnimBtn(runBtns[currBtnIndex]);
				CheckEnd();
			}
		}
		if(runEnded){
			animTimer += Time.deltaTime;
			if(animTimer > 0.5f){
				animTimer = 0f;
				runEnded = false;
				// After a hide pass the new state's show pass follows; after a show pass the cycle
				// is over.
				if(typeAnim == "Hide")
					EndOfAnim();
				else
				{
					blocked = false;
					SendActiveLogic("end_transition_btns", null);
				}

			}
		}
		if(Input.GetKeyDown(KeyCode.Escape) && !blocked){
		}
	}

	/// <summary>
	/// Only these five groups animate; records and other just unblock.
	/// </summary>
	private void FillBtns(MenuState state){
		switch(state){
				case MenuState.main:
					if(typeAnim == "Hide")
						StartHideBtns(mainMenuBtns);
					else
						StartShowBtns(mainMenuBtns);
				break;
				case MenuState.two_player:
					if(typeAnim == "Hide")
						StartHideBtns(twoPlayerBtns);
					else
						StartShowBtns(twoPlayerBtns);
				break;
				case MenuState.bluetooth:
					if(typeAnim == "Hide")
						StartHideBtns(bluetoothBtns);
					else
						StartShowBtns(bluetoothBtns);
				break;
				case MenuState.options:
					if(typeAnim == "Hide")
						StartHideBtns(optionsBtns);
					else
						StartShowBtns(optionsBtns);
				break;
				case MenuState.online:
					if(typeAnim == "Hide")
						StartHideBtns(onlineBtns);
					else
						StartShowBtns(onlineBtns);
				break;
			case MenuState.records:
			case MenuState.other:
				blocked = false;
				break;
		}
	}

	private void StartHideBtns(GameObject[] go){
		runBtns = new GameObject[go.Length];
		for(int i = 0;i<go.Length;i++){
			runBtns[i] = go[i];
		}
		// currBtnIndex is 0 here because CheckEnd resets it at the end of each pass.
		AnimBtn(runBtns[currBtnIndex]);
		transition = true;
	}

	private void StartShowBtns(GameObject[] go){
		runBtns = new GameObject[go.Length];
		int count = 0;
		// Reversed so the show pass runs from the last button to the first, mirroring the hide
		// order.
		for(int i = go.Length - 1;i>=0;i--){
			runBtns[count] = go[i];
			count++;
		}
			AnimBtn(runBtns[currBtnIndex]);
			transition = true;
	}

	public void OnBtnClick(string nameBtn){
		// Every click is dropped while blocked.
		if(!blocked)
		switch(nameBtn){
		case "Bg":
			SendActiveLogic("btn_MainMenu");
			break;
		case "btnShop":
			SendActiveLogic("btn_ShopBtn");
			break;
			case "btnOnePlayer":
			SendActiveLogic("btn_GameBtn");
			
			break;
			case "btnTwoPlayer":
			CurrentState = MenuState.two_player;
			SendActiveLogic("btn_PvPBtn");
			break;
			case "btnSocial":
			break;
			case "btnRules":
			mainCanvas.enabled = false;
			SendActiveLogic("btn_RulesBtn");
			break;
			case "btnLeaders":
			CurrentState = MenuState.records;
			SendActiveLogic("btn_RecordsBtn");
			break;
		case "btnRatings":
			mainCanvas.enabled = false;
			SendActiveLogic("btn_LeaderboardBtn");
			break;
			case "btnOptions":
			CurrentState = MenuState.options;
			SendActiveLogic("btn_SettingsBtn");
			break;
			case "btnBack":
			pvpmsg.HideMsg();
			// Back depends on the current state: main sends "btn_Menu", records reuses the "Bg"
			// case, and the remaining states send "btn_MainMenu".
			switch(CurrentState)
			{
				case MenuState.main:
				SendActiveLogic("btn_Menu");
				break; 
				
				case MenuState.bluetooth:
				case MenuState.online:
				SendActiveLogic("btn_MainMenu");
				break;
				case MenuState.records:
				OnBtnClick("Bg");
				break;
				default :SendActiveLogic("btn_MainMenu");break;
			}
			break;
			case "btnHotSeatMode":
			pvpmsg.HideMsg();
			CurrentState = MenuState.main;
			SendActiveLogic("btn_HotSeatBtn");
			break;
			case "btnOnLineMode":
			CurrentState = MenuState.main;
			SendActiveLogic("btn_OnlineBtn");
			break;
			case "btnBluetoothMode":
			pvpmsg.HideMsg();
			CurrentState = MenuState.bluetooth;
			SendActiveLogic("btn_BTBtn");
			break;
			case "btnBluetoothCreate":
			SendActiveLogic("btn_BTCreate");
			break;
			case "btnBluetoothJoin":
			SendActiveLogic("btn_BTJoin");
			break;
			case "btnSoundOpt":
			VolumeSwitch();
			break;
			case "btnHelpOpt":
			HintsSwitch();
			break;
			case "btnRandomOrgOpt":
			RndSwitch();
			break;
			case "btnColorOpt":
			ColorSwitch();
			break;
			case "btnAnalyticOpt":
			CurrentState = MenuState.main;
			SendActiveLogic("btn_DiceStatBtn");
			break;
			case "btnAccount":
			SendActiveLogic("btn_AccountBtn");
			break;
			case "btnExit":
			// Left blocked after exit so no further click is handled.
			blocked = true;
			SendActiveLogic("btn_Exit");
			break;
		case "btnRandomGame":
			CurrentState = MenuState.main;
			SendActiveLogic("btn_OnlineBtn");
			break;
		case "btnRatingGame":
			CurrentState = MenuState.main;
			SendActiveLogic("btn_RatingGame");
			break;
		}
	}

	private void AnimBtn(GameObject go){
			// The clip name joins slot and type, e.g. btnOptions hiding plays "btnAnim5Hide"; a
			// name missing from dictBtnPos makes the indexer throw KeyNotFoundException.
			int anim = dictBtnPos[go.name];
			go.GetComponent<Animation>().Play("btnAnim"+anim+typeAnim);
	}

	private void CheckEnd(){
		currBtnIndex++;
		// The index goes back to 0 for the next pass; Update has just zeroed the timer, so the 0.5
		// s pause is measured from here.
		if(currBtnIndex >= runBtns.Length){
			transition = false;
			currBtnIndex = 0;
			runEnded = true;
		}
	}

	private void EndOfAnim(){
		// Switching to "Show" makes the next pause end the cycle instead of coming back here.
		typeAnim = "Show";
		FillBtns(currentState);
	}

	//OPTIONS BLOCK
	private void VolumeSwitch(){
		// Toggles between 1 and 0: a stored 1 gives volume 0, saves 0 and shows "Sound Off".
		float volume = PlayerPrefs.GetInt("audio",1);
		AudioListener.volume = volume == 1f ? 0 : 1;
		PlayerPrefs.SetInt("audio",(Mathf.RoundToInt(AudioListener.volume)));
		PlayerPrefs.Save();
		if(AudioListener.volume == 1)
			soundOptText.text = TextManager.GetString("Sound On");
		else
			soundOptText.text = TextManager.GetString("Sound Off");
	}
	
	private void HintsSwitch(){
		float hints = PlayerPrefs.GetInt("help",1);
		// Same 1/0 toggle, default 1; the label is read back from the saved value.
		PlayerPrefs.SetInt("help",hints == 1f ? 0 : 1);
		PlayerPrefs.Save();
		if(PlayerPrefs.GetInt("help",1) == 1)
			helpOptText.text = TextManager.GetString("Hints On");
		else
			helpOptText.text = TextManager.GetString("Hints Off");

	}
	
	private void RndSwitch(){
		int fastMove = PlayerPrefs.GetInt("rnd",0);
		PlayerPrefs.SetInt("rnd",fastMove == 1 ? 0 : 1);
		PlayerPrefs.Save();
		if(PlayerPrefs.GetInt("rnd",0) == 1)
		{
			// Keeps the static FastMove flag in step with the stored value.
			StaticHelpers.FastMove = true;
			rndOptText.text = TextManager.GetString("Fast move");
		}
		else
		{
			StaticHelpers.FastMove = false;
			rndOptText.text = TextManager.GetString("Full move");
		}
	}
	
	private void ColorSwitch(){
		int side = PlayerPrefs.GetInt("side",0);
		// Stored 0, the default, shows White and 1 shows Black.
		PlayerPrefs.SetInt("side",side == 1 ? 0 : 1);
		PlayerPrefs.Save();
		if(PlayerPrefs.GetInt("side",0) == 0)
			colorOptText.text = TextManager.GetString("White");
		else
			colorOptText.text = TextManager.GetString("Black");
	}

	//ONLINE BUTTON

	public void SetOnlineStatus(params object[] args){
		// Args[0] must be a boxed bool; true enables the online button.
		pvpmsg.SetStatus((bool)args[0]);
	}

	public void SetStatusMessage(params object[] args){
		pvpmsg.ShowInfoMsg((string)args[0]);
	}

	public void CheckOnlineStatus(params object[] args){
		pvpmsg.CheckStatus();
	}



}
