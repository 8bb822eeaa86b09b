using System.Collections.Generic;

/// <summary>
/// The coin-stake tables, in the order they were added.
/// </summary>
public class MoneyGameCollection : List<MoneyGameModel>
{
	public void RemoveAll ()
	{
		Clear ();
	}

	public void SetCountPlayers (int cost, int count)
	{
		foreach (MoneyGameModel game in this)
			if (game.Cost == cost)
				game.CountPlayers = count;
	}

	public void RefreshMoneyGame (int index, int cost, int count)
	{
		this[index].Cost = cost;
		this[index].CountPlayers = count;
	}
}
