/*
 * Lists the debug levels a UI can offer and maps level names to list positions. Create returns
 * Disabled, Enabled and Advanced in that order. GetIndex therefore gives 0, 1 or 2 for a name that
 * matches ignoring case, and -1 when nothing matches, because Find then returns null.
 */
using System.Collections.Generic;

namespace Alvovio.Diag.Ui
{
    public class SimpleDebug
    {
        public const string DisabledToolTip = "All debugging is turned off.";
        
        /// <summary>
        /// Only three distinct values exist and every other member is an alias, so Flash64 compares
        /// equal to Advanced and On equals Enabled.
        /// </summary>
        public enum StateType { Disabled, Enabled, Advanced, Disable = Disabled,
            None = Disabled,
            Off = Disabled,
            On = Enabled,
            Default = Enabled,
            MenuDebugEnabled = Enabled,
            Flash32 = Enabled,
            Flash64 = Advanced,
            PastOn = Advanced }

        public StateType State { get; set; }
        public string Name { get { return State.ToString(); } }

        public SimpleDebug(StateType state)
        {
            State = state;
        }

        public static int GetIndex(string simpleDebugStr)
        {
            var list = Create();
            var simple = list.Find(p => p.Name.Equals(simpleDebugStr, System.StringComparison.OrdinalIgnoreCase));
            return list.IndexOf(simple);
        }

        public static List<SimpleDebug> Create()
        {
            return new List<SimpleDebug>{
                new SimpleDebug(StateType.Disabled),
                new SimpleDebug(StateType.Enabled),
                new SimpleDebug(StateType.Advanced),
            };
        }

        public static List<SimpleDebug> CreateDisabledOnly()
        {
            return new List<SimpleDebug>{ new SimpleDebug(StateType.Disabled) };
        }

        public static bool IsAnyDebugStr(string str1, string str2)
        {
            return IsAnyDebugStr(str1) || IsAnyDebugStr(str2);
        }

        /// <summary>
        /// Uses an exact, case-sensitive comparison with Disabled's name, so any other text,
        /// including a different casing, counts as debug. A null argument throws.
        /// </summary>
        public static bool IsAnyDebugStr(string str1)
        {
            if(!str1.Equals(StateType.Disabled.ToString()))
                return true;
            return false;
        }
    }
}
