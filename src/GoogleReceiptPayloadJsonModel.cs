/*
 * Holds orderId, packageName, productId and purchaseToken as strings defaulting to empty, with
 * purchaseTime and purchaseState as 32-bit ints defaulting to 0.
 */
using System.ComponentModel;

public class GoogleReceiptPayloadJsonModel
{
    [DefaultValue("")]
    public string orderId { get; set; }
    [DefaultValue("")]
    public string packageName { get; set; }
    [DefaultValue("")]
    public string productId { get; set; }
    [DefaultValue(0)]
    public int purchaseTime { get; set; }
    [DefaultValue(0)]
    public int purchaseState { get; set; }
    [DefaultValue("")]
    public string purchaseToken { get; set; }
}
