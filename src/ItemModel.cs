using UnityEngine;

/// <summary>
/// A shop item: a coin pack sold by the store (its price in money), or a game board sold for coins
/// (Local, its price in coins). A board the player owns is kept in PlayerPrefs.
/// </summary>
public class ItemModel
{
	public string ItemId { get; set; }
	public string ItemName { get; set; }
	public string Price { get; set; }
	public bool Local { get; set; }

	public bool Owned
	{
		get { return PlayerPrefs.GetInt("item_" + ItemId, 0) == 1; }
		set
		{
			PlayerPrefs.SetInt("item_" + ItemId, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}
