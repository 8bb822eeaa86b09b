/// <summary>
/// Held by AIBackgammon; nothing reads it (the evaluator's weights are in BackgammonWeightFunc).
/// </summary>
public class Weights
{
}
