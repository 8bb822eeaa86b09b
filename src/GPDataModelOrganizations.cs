/*
 * Describes one organizations entry: name, title, type, startDate and endDate strings defaulting
 * to empty, with dates kept as plain strings, and a primary flag defaulting to false.
 */
using System.ComponentModel;

public class GPDataModelOrganizations
{
    [DefaultValue("")]
    public string name { get; set; }
    [DefaultValue("")]
    public string title { get; set; }
    [DefaultValue("")]
    public string type { get; set; }
    [DefaultValue("")]
    public string startDate { get; set; }
    [DefaultValue("")]
    public string endDate { get; set; }
    [DefaultValue(false)]
    public bool primary { get; set; }
}
