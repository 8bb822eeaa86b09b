using System.ComponentModel;

/// <summary>
/// Reply to the "init" request: the player's name, balance, avatar and daily bonus state.
/// </summary>
public class InitResponse
{
    [DefaultValue("")]
    public string status { get; set; }
    [DefaultValue("")]
    public string username { get; set; }
    public int balance { get; set; }
    [DefaultValue("")]
    public string ava_url { get; set; }
    public bool daily_bonus { get; set; }
    public int daily_bonus_level { get; set; }
}
