/*
 * Wraps a single error string whose declared default is empty.
 */
using System.ComponentModel;

public class ErrorModel
{
    [DefaultValue("")]
    public string error { get; set; }
}
