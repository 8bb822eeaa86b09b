/*
 * Holds uuid and game strings, each with an empty declared default.
 */
using System.ComponentModel;

public class SendRestoreLocalBuyModel
{
    [DefaultValue("")]
    public string uuid { get; set; }
    [DefaultValue("")]
    public string game { get; set; }
}
