namespace ru.evrevex.logic
{
    /// <summary>
    /// A state that takes replies by their prefix: "btn_" goes to Btn, "end_" to End and "response_"
    /// to Response, each with the reply's name first.
    /// </summary>
    public class UnityLogicAdvanced : LogicBase, IUnityLogic
    {
        public LogicControllerAdvancedBase ParentAdvanced
        {
            get { return (LogicControllerAdvancedBase)Parent; }
        }

        public override void Do(params object[] args)
        {
            string name = (string)args[0];
            if (name.StartsWith("btn_"))
                Btn(args);
            else if (name.StartsWith("end_"))
                End(args);
            else if (name.StartsWith("response_"))
                Response(args);
        }

        public virtual void Btn(params object[] args)
        {
        }

        public virtual void End(params object[] args)
        {
        }

        public virtual void Response(params object[] args)
        {
        }

        public virtual void OnUpdate(params object[] args)
        {
        }

        public void DoGlobalEvent(Events e, params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, e.ToString(), args);
        }
    }
}
