/// <summary>
/// Only wraps a data object holding a picture's silhouette flag and url.
/// </summary>
public class FBDataModelPicture
{
    public FBDataModelPictureData data { get; set; } 
}
