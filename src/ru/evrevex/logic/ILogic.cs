namespace ru.evrevex.logic
{
    /// <summary>
    /// Raised for every global event and every component result.
    /// </summary>
    public delegate void DLogicEvent(object sender, LogicEventArgs args);

    /// <summary>
    /// A state of a logic controller: it takes the names the views send it.
    /// </summary>
    public interface ILogic
    {
        void Do(params object[] args);
    }

    /// <summary>
    /// A state that is ticked every frame while it is active.
    /// </summary>
    public interface IUnityLogic
    {
        void OnUpdate(params object[] args);
    }

    public interface ILogicController
    {
        ILogic Active { get; }

        void Do(params object[] args);

        void SetActiveLogic(string name, params object[] args);
    }

    /// <summary>
    /// A controller that also broadcasts global events to the scene's components.
    /// </summary>
    public interface ILogicControllerAdvanced : ILogicController
    {
        event DLogicEvent OnGlobalEvent;

        void Init();

        void OnUpdate(params object[] args);

        void DoGlobalEvent(object sender, LogicEventArgs args);
    }
}
