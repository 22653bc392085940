/*
 * Wraps one debug state for display in a list, where Name is simply the state's enum name, such as
 * Advanced. Each call to a static factory builds a new list, holding either all three states in
 * declaration order, only Disabled, or only Enabled.
 */
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui
{
    public class ProdDebug
    {
        public enum StateType
        {
            Disabled,
            Enabled,
            Advanced,
        }
        public string Name { get { return State.ToString(); } }
        public StateType State { get; set; }
        public ProdDebug(StateType state)
        {
            State = state;
        }

        static public List<ProdDebug> Create()
        {

            return new List<ProdDebug>()
            {
                new ProdDebug(StateType.Disabled),
                new ProdDebug(StateType.Enabled),
                new ProdDebug(StateType.Advanced)
            };
        }

        static public List<ProdDebug> CreateDisabledOnly()
        {
            return new List<ProdDebug>()
            {
                new ProdDebug(StateType.Disabled),
            };
        }
        static public List<ProdDebug> CreateEnabledOnly()
        {
            return new List<ProdDebug>()
            {
                new ProdDebug(StateType.Enabled),
            };
        }

    }
}
