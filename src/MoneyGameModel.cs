/// <summary>
/// One coin-stake table: Cost is the stake, Level the player level that unlocks it, and
/// CountPlayers the number waiting (-1 until the server reports it).
/// </summary>
public class MoneyGameModel : IMoneyGame
{
	public string Id { get; private set; }
	public string Name { get; private set; }
	public int Cost { get; set; }
	public int CountPlayers { get; set; }
	public int Level { get; private set; }
	public bool ActiveGame { get; set; }
	public bool Visible { get; set; }
	public MoneyGameCollection Collection { get; set; }

	public MoneyGameModel (string id, string name, int cost, int countPlayers, int level, bool activeGame, bool visible)
	{
		Id = id;
		Name = name;
		Cost = cost;
		CountPlayers = countPlayers;
		Level = level;
		ActiveGame = activeGame;
		Visible = visible;
	}
}
