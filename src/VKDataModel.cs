using System.ComponentModel;

/// <summary>
/// VK profile fields; sex is 1 for female and 2 for male, bdate is "d.MM.yyyy" or shorter.
/// </summary>
public class VKDataModel
{
    [DefaultValue(0)]
    public int id { get; set; }
    [DefaultValue("")]
    public string first_name { get; set; }
    [DefaultValue("")]
    public string last_name { get; set; }
    [DefaultValue("")]
    public string photo_200 { get; set; }
    [DefaultValue("")]
    public string interests { get; set; }
    public VKDataModelOccupation occupation { get; set; }
    [DefaultValue(0)]
    public int sex { get; set; }
    [DefaultValue("")]
    public string bdate { get; set; }
}
