/*
 * Holds a status, one player entry and two arrays of score table entries, top and scores.
 */
using System.ComponentModel;

public class GetAroundModel
{
    [DefaultValue("")]
    public string status { get; set;}
    public ScoreTableItem player { get; set; }
    public ScoreTableItem[] top { get; set; }
    public ScoreTableItem[] scores { get; set; }
}
