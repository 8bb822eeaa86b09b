/*
 * Holds uuid, game, store and receipt strings to send, each with an empty declared default.
 */
using System.ComponentModel;

public class SendReceiptModel
{
    [DefaultValue("")]
    public string uuid { get; set; }
    [DefaultValue("")]
    public string game { get; set; }
    [DefaultValue("")]
    public string store { get; set; }
    [DefaultValue("")]
    public string receipt { get; set; }
}
