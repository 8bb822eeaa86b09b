/*
 * Default base for logic states: settable Active and Busy flags, a Parent controller, and OnEnter,
 * Do and OnExit hooks that do nothing until overridden.
 */
namespace ru.evrevex.logic
{
    public abstract class LogicBase : ILogic
    {
        protected LogicBase()
        {
        }

        public virtual bool Active { get; set; }

        public virtual bool Busy { get; set; }

        public ILogicController Parent { get; set; }

        public virtual void OnEnter(params object[] args)
        {
        }

        public virtual void Do(params object[] args)
        {
        }

        public virtual void OnExit(params object[] args)
        {
        }
    }
}
