namespace ru.evrevex.nardi
{
    public class AppShopInit : NardiUnityLogicAdvanced
    {
        public AppShopInit()
        {
        }
    }
}
