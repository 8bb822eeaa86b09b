namespace ru.evrevex.nardi
{
    public class Statistic : NardiUnityLogicAdvanced
    {
        public Statistic()
        {
        }
    }
}
