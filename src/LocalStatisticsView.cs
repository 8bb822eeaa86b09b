/*
 * Shows the local statistics panel: it fills the fixed labels with localized strings once and
 * writes the counts passed to SetStat. It hides by moving far above the screen rather than
 * disabling itself.
 */
using UnityEngine;

using UnityEngine.UI;

public class LocalStatisticsView : MonoBehaviour {

	public Text recordsTitle,totalGame,gameWon,gameLost,oin,mars,hmars,koks,scores,
		gamesCount,WinCount,LoseCount,oinCount,marsCount,hmarsCount,koksCount,scoresCount,ratingsBtnText;

	private Vector3 startPosition;
	void Start () {
		// Captured before Hide moves the panel to y 10000, or Show would restore the hidden spot.
		startPosition = transform.position;
		Hide();

		InitTexts();
	}
	

	void Update () {
	
	}

	public void Show(){
		transform.position = startPosition;
	}

	public void Hide(){
		transform.position = new Vector3(transform.position.x , 10000,transform.position.z);
	}

	private void InitTexts(){
		recordsTitle.text = TextManager.GetString("Stats");
		totalGame.text = TextManager.GetString("Games Played");
		gameWon.text = TextManager.GetString("Games Won");
		gameLost.text = TextManager.GetString("Games Lost"); 
		oin.text = TextManager.GetString("Oin");
		mars.text = TextManager.GetString("Mars");
		hmars.text = TextManager.GetString("Home Mars");
		koks.text = TextManager.GetString("Koks"); 
		scores.text = TextManager.GetString("Scores");
		ratingsBtnText.text = TextManager.GetString("Ratings");
	}

	public void SetStat(params object[] args){
	

		if( gamesCount == null)
			return;

		gamesCount.text = args[0].ToString();
		WinCount.text = args[1].ToString();
		LoseCount.text = args[2].ToString();
		// Args come as games, wins, losses, mars and scores; wins and mars must be boxed int for
		// these casts, and the oin count is wins minus mars, e.g. 10 and 3 give 7.
		int oinI = (int)args[1] - (int)args[3];

		oinCount.text = oinI.ToString() ;
		marsCount.text = args[3].ToString();
		scoresCount.text = args[4].ToString();
	}
}
