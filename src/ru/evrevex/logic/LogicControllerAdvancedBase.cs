using System.Collections.Generic;

namespace ru.evrevex.logic
{
    /// <summary>
    /// Named states, one of them active. Views reach the active state through Do; states reach the
    /// views through DoGlobalEvent.
    /// </summary>
    public abstract class LogicControllerAdvancedBase : ILogicControllerAdvanced, ILogic
    {
        private readonly Dictionary<string, LogicBase> logics = new Dictionary<string, LogicBase>();
        private LogicBase active;

        public event DLogicEvent OnGlobalEvent;

        /// <summary>
        /// The key of the active state.
        /// </summary>
        public string Name { get; private set; }

        public ILogic Active
        {
            get { return active; }
        }

        public IUnityLogic UnityActive
        {
            get { return active as IUnityLogic; }
        }

        public virtual ILogic this[string name]
        {
            get { return logics[name]; }
        }

        public void Add(string name, LogicBase logic)
        {
            logic.Parent = this;
            logics.Add(name, logic);
        }

        /// <summary>
        /// Leaves the active state and enters the named one with the given arguments.
        /// </summary>
        public virtual void SetActiveLogic(string name, params object[] args)
        {
            if (active != null)
            {
                active.Active = false;
                active.OnExit();
            }
            Name = name;
            active = logics[name];
            active.Active = true;
            active.OnEnter(args ?? new object[0]);
        }

        public virtual void Do(params object[] args)
        {
        }

        public virtual void OnUpdate(params object[] args)
        {
        }

        public virtual void Init()
        {
        }

        public void DoGlobalEvent(ILogic sender, string eventName, params object[] args)
        {
            DoGlobalEvent(sender, new LogicEventArgs(eventName, args));
        }

        public void DoGlobalEvent(Events e, params object[] args)
        {
            DoGlobalEvent(this, e.ToString(), args);
        }

        public void DoGlobalEvent(object sender, LogicEventArgs args)
        {
            if (OnGlobalEvent != null)
            {
                OnGlobalEvent(sender, args);
            }
        }
    }
}
