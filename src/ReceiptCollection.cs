using System.Collections.Generic;

/// <summary>
/// Store receipts, as the strings sent to the backend.
/// </summary>
public class ReceiptCollection : List<string>
{
}
