/*
 * Holds givenName and familyName strings, each with an empty declared default.
 */
using System.ComponentModel;

public class GPDataModelName
{
    [DefaultValue("")]
    public string givenName { get; set; }
    [DefaultValue("")]
    public string familyName { get; set; }
}
