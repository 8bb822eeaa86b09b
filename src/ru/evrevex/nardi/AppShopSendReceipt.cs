namespace ru.evrevex.nardi
{
    public class AppShopSendReceipt : NardiUnityLogicAdvanced
    {
        public AppShopSendReceipt()
        {
        }
    }
}
