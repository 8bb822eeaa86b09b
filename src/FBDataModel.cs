/*
 * Holds a profile's id, names, gender and email as strings with empty declared defaults, plus a
 * nested picture object.
 */
using System.ComponentModel;

public class FBDataModel
{
    [DefaultValue("")]
    public string id { get; set; }
    [DefaultValue("")]
    public string first_name { get; set; }
    [DefaultValue("")]
    public string last_name { get; set; }
    [DefaultValue("")]
    public string gender { get; set; }
    [DefaultValue("")]
    public string email { get; set; }
    /// <summary>
    /// Has no declared default, so it stays null unless a value is set.
    /// </summary>
    public FBDataModelPicture picture { get; set; }
}
