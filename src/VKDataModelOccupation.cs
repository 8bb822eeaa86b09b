/*
 * Holds type and name strings of an occupation and an int id defaulting to 0.
 */
using System.ComponentModel;

public class VKDataModelOccupation
{
    [DefaultValue("")]
    public string type { get; set; }
    [DefaultValue(0)]
    public int id { get; set; }
    [DefaultValue("")]
    public string name { get; set; }
}
