namespace ru.evrevex.nardi
{
    public class AppShopRestoreLocalBuy : NardiUnityLogicAdvanced
    {
        public AppShopRestoreLocalBuy()
        {
        }
    }
}
