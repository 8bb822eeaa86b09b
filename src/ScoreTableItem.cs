/*
 * One score table row: a username, a double score, an int rank and an avatar string.
 */
using System;
using System.ComponentModel;

public class ScoreTableItem
{
    [DefaultValue("")]
    public string username { get; set; }
    public Double score { get; set; }
    public int rank { get; set; }
    [DefaultValue("")]
    public string avatar { get; set;}
}
