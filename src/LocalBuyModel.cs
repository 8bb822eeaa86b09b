/*
 * Holds status, item and msg strings defaulting to empty, and an int balance without a declared
 * default.
 */
using System.ComponentModel;

public class LocalBuyModel
{
    [DefaultValue("")]
    public string status { get; set; }
    [DefaultValue("")]
    public string item { get; set; }
    public int balance { get; set; }
    [DefaultValue("")]
    public string msg { get; set; }
}
