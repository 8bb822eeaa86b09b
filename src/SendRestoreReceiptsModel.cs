/*
 * Holds uuid, game and store strings plus a receipts array, which has no declared default.
 */
using System.ComponentModel;

public class SendRestoreReceiptsModel
{
    [DefaultValue("")]
    public string uuid { get; set; }
    [DefaultValue("")]
    public string game { get; set; }
    [DefaultValue("")]
    public string store { get; set; }
    public string[] receipts { get; set; }
}
