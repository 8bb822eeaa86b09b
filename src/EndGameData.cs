/// <summary>
/// Extra data of an online match end: this player's index and the rolls, comma-separated.
/// </summary>
public class EndGameData
{
	public int PlayerIdx { get; set; }
	public string Rolls { get; set; }
}
