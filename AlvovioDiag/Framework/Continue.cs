using System;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Shorthand for the NextIteration() method.
    /// Allows a loop to continue on to the next iteration.
    /// Can only be used from a loop (ForEach or While).
    /// </summary>
    public class Continue : Statement
    {
        /// <summary>
        /// It works by throwing, so the enclosing loop has to catch LoopContinueException. Outside
        /// a loop the exception escapes.
        /// </summary>
        public override object OnExecute()
        {
            throw new LoopContinueException();
        }
    }

    /// <summary>
    /// An exception for use with continuing to the next loop iteration.
    /// </summary>
    [Serializable]
    public class LoopContinueException : Exception
    {
        public LoopContinueException()
            : base()
        {
        }

        public LoopContinueException(string message)
            : base(message)
        {
        }

        public LoopContinueException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected LoopContinueException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
