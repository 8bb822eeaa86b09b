/*
 * Holds six int counters, game, win, mars, score, oin and koks, each declared to default to -1,
 * which keeps an unset counter apart from a real 0.
 */
using System.ComponentModel;

public class LocalStatisticDataModel
{
    [DefaultValue(-1)]
    public int game { get; set; }
    [DefaultValue(-1)]
    public int win { get; set; }
    [DefaultValue(-1)]
    public int mars { get; set; }
    [DefaultValue(-1)]
    public int score { get; set; }
    [DefaultValue(-1)]
    public int oin { get; set; }
    [DefaultValue(-1)]
    public int koks { get; set; }
}
