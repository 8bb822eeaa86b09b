/// <summary>
/// Outcome of a match as shown on the result screen. A negative Balance hides the balance line.
/// </summary>
public class GameResult
{
	public bool Result { get; private set; }
	public GameResultState ResultState { get; private set; }
	public string MyName { get; private set; }
	public string OppName { get; private set; }
	public string ResultString { get; set; }
	public float WinAmount { get; private set; }
	public int Score { get; private set; }
	public int Balance { get; set; }
	public EndGameData Data { get; private set; }

	public GameResult (bool result, GameResultState resultState, string myName, string oppName, string resultString = "", float winAmount = 0f, int score = 0, int balance = -1, EndGameData data = null)
	{
		Result = result;
		ResultState = resultState;
		MyName = myName;
		OppName = oppName;
		ResultString = resultString;
		WinAmount = winAmount;
		Score = score;
		Balance = balance;
		Data = data;
	}
}
