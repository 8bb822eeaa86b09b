/*
 * Holds a status, an items array, an int balance, an ad flag and msg; only status and msg declare
 * defaults.
 */
using System.ComponentModel;

public class RestoreLocalPurchaseModel
{
    [DefaultValue("")]
    public string status { get; set; }
    public string[] items { get; set; }
    public int balance { get; set; }
    public bool ad { get; set; }
    [DefaultValue("")]
    public string msg { get; set; }
}
