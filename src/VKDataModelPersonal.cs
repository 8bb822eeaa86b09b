/*
 * Holds religion and inspired_by strings and five ushort fields, political, people_main,
 * life_main, smoking and alcohol, each declared to default to 0.
 */
using System.ComponentModel;

public class VKDataModelPersonal
{
    [DefaultValue(0)]
    public ushort political { get; set; }
    [DefaultValue("")]
    public string religion { get; set; }
    [DefaultValue("")]
    public string inspired_by { get; set; }
    [DefaultValue(0)]
    public ushort people_main { get; set; }
    [DefaultValue(0)]
    public ushort life_main { get; set; }
    [DefaultValue(0)]
    public ushort smoking { get; set; }
    [DefaultValue(0)]
    public ushort alcohol { get; set; }
}
