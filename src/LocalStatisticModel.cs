/*
 * Holds status and cmd strings plus a nested values object of counters.
 */
using System.ComponentModel;

public class LocalStatisticModel
{
    [DefaultValue("")]
    public string status { get; set; }
    [DefaultValue("")]
    public string cmd { get; set; }
    public LocalStatisticDataModel values { get; set; }
}
