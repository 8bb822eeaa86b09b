/*
 * Formats a logic event as one line of text, writing nested collections in brackets by recursion.
 */
using System.Collections;
using System.Collections.Generic;

namespace ru.evrevex.logic
{
    public static class DemoDebug
    {
        /// <summary>
        /// The event's name and its arguments, arrays written out: on_x(1, [a, b]).
        /// </summary>
        public static string ToStringEvent(LogicEventArgs args)
        {
            return args.EventName + "(" + ToStringArgs(args.Args) + ")";
        }

        private static string ToStringArgs(IEnumerable args)
        {
            List<string> parts = new List<string>();
            // A null collection throws in foreach; a null element prints as "null".
            foreach (object a in args)
            {
                // A string is also IEnumerable, so it is excluded here; otherwise "ab" would print
                // as [a, b].
                if (a is IEnumerable && !(a is string))
                    parts.Add("[" + ToStringArgs((IEnumerable)a) + "]");
                else
                    parts.Add(a == null ? "null" : a.ToString());
            }
            return string.Join(", ", parts.ToArray());
        }
    }
}
