namespace ru.evrevex.nardi
{
    public class AppShopLocalBuy : NardiUnityLogicAdvanced
    {
        public AppShopLocalBuy()
        {
        }
    }
}
