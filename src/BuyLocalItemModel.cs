/*
 * Holds uuid, game and productId strings for a local item purchase, each with an empty declared
 * default.
 */
using System.ComponentModel;

public class BuyLocalItemModel
{
    [DefaultValue("")]
    public string uuid { get; set; }
    [DefaultValue("")]
    public string game { get; set; }
    [DefaultValue("")]
    public string productId { get; set; }
}
