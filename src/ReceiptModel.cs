/*
 * Holds status and cmd strings defaulting to empty and an int balance defaulting to 0.
 */
using System.ComponentModel;

public class ReceiptModel
{
    [DefaultValue("")]
    public string status {get; set; }
    [DefaultValue(0)]
    public int balance { get; set; }
    [DefaultValue("")]
    public string cmd {get; set; }
}
