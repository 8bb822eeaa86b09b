namespace ru.evrevex.nardi
{
    public class AppShopMessage : NardiUnityLogicAdvanced
    {
        public AppShopMessage()
        {
        }
    }
}
