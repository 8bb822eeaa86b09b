using System;

namespace ru.evrevex.logic
{
    public class LogicEventArgs : EventArgs
    {
        /// <summary>
        /// A null argument list is kept as an empty one.
        /// </summary>
        public LogicEventArgs(string eventName, params object[] args)
        {
            EventName = eventName;
            Args = args ?? new object[0];
        }

        public string EventName { get; private set; }

        public object[] Args { get; private set; }
    }
}
