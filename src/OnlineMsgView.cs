/*
 * Controls the online button and its status overlay: CheckStatus dims and disables the button and
 * makes Update spin the status bar, while SetStatus stops the spinner and re-enables the button
 * only for true. Info messages are shown and hidden by moving their background between its start
 * height and y 1000.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineMsgView : MonoBehaviour {


	public Button onlineBtn;
	public Image icon,statusBar,infoMsgBack;
	public Text textBtn,infoMsg;

	public float rotateSpeed = 500f;

	private bool isStatusBarActive;

	private Vector3 startPosition;

	void Start () {
		if(statusBar)
			statusBar.enabled = true;

		SetActiveBtn(false);
		// Read before HideMsg moves the background to y 1000, so ShowInfoMsg can bring it back.
		startPosition = infoMsgBack.transform.position;
		HideMsg();
	}

	public void CheckStatus(){
		isStatusBarActive = true;
		if(statusBar)
		statusBar.enabled = true;
		SetActiveBtn(false);
		HideMsg();
	}

	public void SetStatus(bool status){
		isStatusBarActive = false;
		statusBar.enabled = false;
		if(status)
			SetActiveBtn(true);
	}

	public void ShowInfoMsg(string msg){
		if(infoMsg){
			infoMsg.text = msg;
			infoMsg.enabled = true;
		}
		if(infoMsgBack){
			infoMsgBack.enabled = true;
			infoMsgBack.transform.position = new Vector3(infoMsgBack.transform.position.x,startPosition.y,infoMsgBack.transform.position.z);
		}
	}

	private void SetActiveBtn(bool isActive){
		if(!isActive){
			onlineBtn.interactable = false;
			// The inactive look is half alpha, the active one full.
			icon.color = new Color(icon.color.r,icon.color.g,icon.color.b,0.5f);
			textBtn.color = new Color(icon.color.r,icon.color.g,icon.color.b,0.5f);

		}
		else
		{
			onlineBtn.interactable = true;
			icon.color = new Color(icon.color.r,icon.color.g,icon.color.b,1f);
			textBtn.color = new Color(icon.color.r,icon.color.g,icon.color.b,1f);
		}
	}

	private void Update(){
		if(isStatusBarActive){
			// Spins at rotateSpeed degrees per second, 500 by default.
			statusBar.transform.Rotate(Vector3.back,rotateSpeed*Time.deltaTime);
		}
	}

	public void HideMsg(){
		if(infoMsg)
			infoMsg.enabled = false;
		if(infoMsgBack){
			infoMsgBack.enabled = false;
			infoMsgBack.transform.position = new Vector3(infoMsgBack.transform.position.x,1000,infoMsgBack.transform.position.z);
		}
	}

	public void OnBtnClick(string nameBtn){
		switch(nameBtn)
		{
		case "mainBg":
		case "msgBg":
			HideMsg();
			break;
		}
	}
}
