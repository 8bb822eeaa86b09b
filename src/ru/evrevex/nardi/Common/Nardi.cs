namespace ru.evrevex.nardi.Common.Nardi
{
    /// <summary>
    /// MPEndResult.cs imports this namespace; nothing of it is used.
    /// </summary>
    internal static class Placeholder
    {
    }
}
