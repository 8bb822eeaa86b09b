/*
 * Holds an is_silhouette flag and a url, with declared defaults false and empty.
 */
using System.ComponentModel;

public class FBDataModelPictureData
{
    [DefaultValue(false)]
    public bool is_silhouette { get; set; }
    [DefaultValue("")]
    public string url { get; set; }
}
