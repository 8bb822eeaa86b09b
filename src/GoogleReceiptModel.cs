/*
 * Holds a receipt's Store, TransactionID and Payload strings, each with an empty declared default.
 */
using UnityEngine;
using System.ComponentModel;

public class GoogleReceiptModel 
{
    [DefaultValue("")]
    public string Store { get; set; }
    [DefaultValue("")]
    public string TransactionID { get; set; }
    [DefaultValue("")]
    public string Payload { get; set; }
}
