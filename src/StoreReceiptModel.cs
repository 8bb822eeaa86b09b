/*
 * Holds only an orderId string whose declared default is empty.
 */
using System.ComponentModel;

public class StoreReceiptModel
{
    [DefaultValue("")]
    public string orderId { get; set; }
}
