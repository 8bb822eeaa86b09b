using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fast-buy panel, driven by FastBuyAssigner: Show(stake, balance, pack, price) offers a coin
/// pack for a stake the balance can't pay; its Buy, free-coins and Back buttons are reported
/// through OnResult.
/// </summary>
public class FastBuyView : GameComponentBase {

	public GameObject panel;
	public Text offer;
	public Button buyBtn;
	public Button freeCoinsBtn;
	public Button backBtn;

	public override event DLogicEvent OnResult;

	void Start() {
		buyBtn.onClick.AddListener(() => Result("EventOnBuyBtnClick"));
		freeCoinsBtn.onClick.AddListener(() => Result("EventOnFreeCoinsBtnClick"));
		backBtn.onClick.AddListener(() => Result("EventOnBackBtnClick"));
		panel.SetActive(false);
	}

	public override void Show(params object[] args) {
		panel.SetActive(true);
		offer.text = string.Format(TextManager.GetString("The stake is {0} coins, your balance {1}. Buy {2} for {3}?"), args);
	}

	public override void Hide(params object[] args) {
		panel.SetActive(false);
	}

	public void SetFreeCoinsBtnState(object[] args) {
		freeCoinsBtn.interactable = (bool)args[0];
	}

	private void Result(string name) {
		OnResult(this, new LogicEventArgs(name, new object[0]));
	}
}
