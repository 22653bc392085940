using System;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Progress of one level of work (the whole scan, or the item running within it), shown by
    /// the UI. The work runs on worker threads, so every change raises ProgressUpdated on the
    /// thread that made it.
    /// </summary>
    public class Progress
    {
        #region Delegates

        /// <summary>
        /// Raised after every change
        /// </summary>
        public delegate void ProgressUpdatedEventHandler(Progress sender);

        #endregion

        #region Event

        public event ProgressUpdatedEventHandler ProgressUpdated;

        #endregion

        #region Constants

        public enum ModeType
        {
            /// <summary>
            /// The position counts up to a known total, shown as "3 of 10 script files".
            /// </summary>
            Determinate,
            /// <summary>
            /// The position is shown as a percentage of the total, "30%".
            /// </summary>
            Percent,
            /// <summary>
            /// No total is known: the operation and message are shown, without a position.
            /// </summary>
            Indeterminate,

            count = Determinate,
            ByCount = Determinate,
            Numeric = Determinate,
            Discrete = Determinate,
            Fixed = Determinate,
            Bar = Determinate,
            Continuous = Determinate,
            Task = Determinate,
            Visible = Determinate,
            Update = Determinate,
            percentage = Percent,
            Circular = Indeterminate,
            NonDeterminate = Indeterminate,
            Indefinite = Indeterminate
        }

        #endregion

        #region Constructors

        public Progress()
        {
            Clear();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts a new run of work: the position goes back to 0 and the progress is displayed.
        /// </summary>
        /// <param name="mode">How the position is shown</param>
        /// <param name="operation">What is being done</param>
        /// <param name="count">The total, if known</param>
        public void Reset(ModeType mode, string operation, int? count = null)
        {
            lock (_Lock)
            {
                Mode = mode;
                Operation = operation ?? string.Empty;
                Message = string.Empty;
                ItemCountStr = string.Empty;
                Count = count ?? 0;
                Position = 0;
                IsDisplayed = true;
            }
            OnProgressUpdated();
        }

        /// <summary>
        /// Sets a new mode and total for the current operation, once the total becomes known.
        /// </summary>
        public void Reset(ModeType mode, int count)
        {
            lock (_Lock)
            {
                Mode = mode;
                Count = count;
                Position = 0;
                IsDisplayed = true;
            }
            OnProgressUpdated();
        }

        /// <summary>
        /// One more item is done
        /// </summary>
        public void Increment()
        {
            lock (_Lock)
            {
                Position++;
            }
            OnProgressUpdated();
        }

        /// <summary>
        /// One more item is done; the message names it
        /// </summary>
        public void Increment(string message)
        {
            lock (_Lock)
            {
                Position++;
                Message = message ?? string.Empty;
            }
            OnProgressUpdated();
        }

        /// <summary>
        /// One more item is done and the next operation starts
        /// </summary>
        public void IncrementOperation(string operation)
        {
            lock (_Lock)
            {
                Position++;
                Operation = operation ?? string.Empty;
                Message = string.Empty;
            }
            OnProgressUpdated();
        }

        /// <summary>
        /// Changes the operation text without moving the position
        /// </summary>
        public void UpdateOperation(string operation)
        {
            lock (_Lock)
            {
                Operation = operation ?? string.Empty;
            }
            OnProgressUpdated();
        }

        /// <summary>
        /// Empties the progress and hides it
        /// </summary>
        public void Clear()
        {
            lock (_Lock)
            {
                Mode = ModeType.Indeterminate;
                Operation = string.Empty;
                Message = string.Empty;
                ItemCountStr = string.Empty;
                Count = 0;
                Position = 0;
                IsDisplayed = false;
            }
            OnProgressUpdated();
        }

        void OnProgressUpdated()
        {
            ProgressUpdatedEventHandler handler = ProgressUpdated;
            if (handler != null)
            {
                handler(this);
            }
        }

        #endregion

        #region Properties

        public ModeType Mode { get; private set; }

        /// <summary>
        /// What is being done
        /// </summary>
        public string Operation { get; private set; }

        /// <summary>
        /// The item last done
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Name of the items counted, such as "script files"
        /// </summary>
        public string ItemCountStr { get; set; }

        public int Count { get; private set; }

        public int Position { get; private set; }

        public bool IsDisplayed { get; private set; }

        /// <summary>
        /// The position as a fraction from 0.0 to 1.0. Work that goes past its total starts the
        /// bar again from the beginning.
        /// </summary>
        public double PositionFP
        {
            get
            {
                lock (_Lock)
                {
                    if (Mode == ModeType.Indeterminate || Count <= 0 || Position <= 0)
                    {
                        return 0.0;
                    }
                    return (double)((Position - 1) % Count + 1) / Count;
                }
            }
        }

        /// <summary>
        /// The position as text: "3 of 10 script files" or "30%"; empty when no total is known.
        /// </summary>
        public string ProgressText
        {
            get
            {
                lock (_Lock)
                {
                    if (Mode == ModeType.Indeterminate || Count <= 0)
                    {
                        return string.Empty;
                    }
                    if (Mode == ModeType.Percent)
                    {
                        return string.Format("{0}%", (int)(PositionFP * 100));
                    }
                    if (Position > Count)
                    {
                        return string.Format("{0} {1}", Position, ItemCountStr).Trim();
                    }
                    return string.Format("{0} of {1} {2}", Position, Count, ItemCountStr).Trim();
                }
            }
        }

        #endregion

        #region Members

        private readonly object _Lock = new object();

        #endregion
    }
}
