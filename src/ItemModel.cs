/// <summary>
/// A shop item, such as a game board.
/// </summary>
public class ItemModel
{
	public string ItemId { get; set; }
	public string ItemName { get; set; }
}
