/*
 * Holds only the image url, whose declared default is empty.
 */
using System.ComponentModel;

public class GPDataModelPicture
{
    [DefaultValue("")]
    public string url { get; set; }
}
