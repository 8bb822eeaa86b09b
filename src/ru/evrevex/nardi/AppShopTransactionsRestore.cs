namespace ru.evrevex.nardi
{
    public class AppShopTransactionsRestore : NardiUnityLogicAdvanced
    {
        public AppShopTransactionsRestore()
        {
        }
    }
}
