/*
 * Abstract base for tool event arguments that carries no data; only subclasses can create
 * instances.
 */
using System;

namespace Alvovio.Diag.Ui
{
    public abstract class ToolEventArgs : EventArgs
    {
        protected ToolEventArgs()
        {
        }
    }
}
