/*
 * Holds an id and a name, both strings with empty declared defaults.
 */
using System.ComponentModel;

public class GCDataModel
{
    [DefaultValue("")]
    public string id { get; set; }
    [DefaultValue("")]
    public string name { get; set; }
}
