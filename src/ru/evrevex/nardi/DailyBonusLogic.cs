namespace ru.evrevex.nardi
{
    public class DailyBonusLogic : NardiUnityLogicAdvanced
    {
        public DailyBonusLogic()
        {
        }
    }
}
