/// <summary>
/// Game result kinds covering wins, losses, leaving, timeouts, rejected doubles, Mars and Bar.
/// </summary>
public enum GameResultState
{
	Win,
	Lose,
	Leave,
	WinByLeave,
	WinByTimeOut,
	LoseByTimeOut,
	WinByRejectDouble,
	LoseByRejectDouble,
	TimeOut,
	Mars,
	Bar,
	TimeOutWin,
	SuddenWin,
	SuddenLoss
}
