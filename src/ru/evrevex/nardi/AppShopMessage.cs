using System.Linq;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// Shows a message (args[0]) for two seconds, then enters the state args[1] with the arguments
    /// after it.
    /// </summary>
    public class AppShopMessage : NardiUnityLogicAdvanced
    {
        private object[] next;

        public AppShopMessage()
        {
        }

        public override void OnEnter(params object[] args)
        {
            next = args;
            ParentAdvanced.DoGlobalEvent(this, "on_shop_message", args[0]);
            ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 2f, "end_shop_message");
        }

        public override void End(params object[] args)
        {
            if ((string)args[0] == "end_shop_message")
                ParentAdvanced.SetActiveLogic((string)next[1], next.Skip(2).ToArray());
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_shop_message");
        }
    }
}
