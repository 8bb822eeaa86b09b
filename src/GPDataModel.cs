/*
 * Holds id, displayName, gender, occupation, email and birthday as strings with empty declared
 * defaults, plus a nested name, an image and an organizations array, which stay null unless set.
 */
using System.ComponentModel;

public class GPDataModel
{
    [DefaultValue("")]
    public string id { get; set; }
    [DefaultValue("")]
    public string displayName { get; set; }
    public GPDataModelName name { get; set; }
    [DefaultValue("")]
    public string gender { get; set; }
    [DefaultValue("")]
    public string occupation { get; set; }
    [DefaultValue("")]
    public string email { get; set; }
    [DefaultValue("")]
    public string birthday { get; set; }
    public GPDataModelPicture image { get; set; }
    public GPDataModelOrganizations[] organizations { get; set; }
}
