namespace ru.evrevex.nardi
{
    public class AppShopGlobalBuy : NardiUnityLogicAdvanced
    {
        public AppShopGlobalBuy()
        {
        }
    }
}
