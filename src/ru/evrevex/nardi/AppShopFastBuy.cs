namespace ru.evrevex.nardi
{
    public class AppShopFastBuy : NardiUnityLogicAdvanced
    {
        public AppShopFastBuy()
        {
        }
    }
}
