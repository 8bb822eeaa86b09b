/*
 * Holds three strings, status, error and cmd, each with an empty declared default.
 */
using System.ComponentModel;

public class CmdModel
{
    [DefaultValue("")]
    public string status { get; set; }
    [DefaultValue("")]
    public string error { get; set; }
    [DefaultValue("")]
    public string cmd { get; set; }
}
