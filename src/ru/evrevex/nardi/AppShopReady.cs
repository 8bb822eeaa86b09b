namespace ru.evrevex.nardi
{
    public class AppShopReady : NardiUnityLogicAdvanced
    {
        public AppShopReady()
        {
        }
    }
}
