/*
 * Pairs a json string with a signature string, both with empty declared defaults.
 */
using System.ComponentModel;

public class GoogleReceiptPayloadModel
{
    [DefaultValue("")]
    public string json { get; set; }
    [DefaultValue("")]
    public string signature { get; set; }
}
