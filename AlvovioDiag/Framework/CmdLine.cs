using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// The command-line options of this run. Each "-option" may be followed by one value, for
    /// example -relaunch "C:\Temp\PC01.sdb" or -iso de.
    /// </summary>
    public class CmdLine
    {
        #region Constructors

        /// <summary>
        /// An empty command line
        /// </summary>
        protected CmdLine()
            : this(new string[0])
        {
        }

        /// <summary>
        /// Parses the arguments as given to the program
        /// </summary>
        /// <param name="args"></param>
        public CmdLine(string[] args)
        {
            CommandLine = new List<string>(args ?? new string[0]);
            Parse(CommandLine);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the options. A token starting with '-' is an option, and the token after it is
        /// its value unless that is an option too. Tokens before the first option, such as the
        /// program path, and options with no CmdLineOption member are skipped.
        /// </summary>
        protected void Parse(List<string> args)
        {
            _Options.Clear();

            for (int i = 0; i < args.Count; i++)
            {
                string arg = args[i];
                if (string.IsNullOrEmpty(arg) || arg.Length < 2 || arg[0] != '-')
                {
                    continue;
                }

                CmdLineOption option;
                try
                {
                    // The name must match a member exactly, case included.
                    option = SdConvert.GetEnumItem<CmdLineOption>(arg.Substring(1));
                }
                catch (ArgumentException)
                {
                    continue;
                }

                string value = string.Empty;
                if (i + 1 < args.Count && !args[i + 1].StartsWith("-"))
                {
                    value = args[++i];
                }

                // A repeated option keeps its last value.
                _Options[option] = value;
            }
        }

        /// <summary>
        /// Was the option given
        /// </summary>
        public bool IsCmdLineOption(CmdLineOption option)
        {
            return _Options.ContainsKey(option);
        }

        /// <summary>
        /// The value given after the option, converted to T. An option that is missing, or whose
        /// value does not convert, gives default(T).
        /// </summary>
        public T GetCmdOption<T>(CmdLineOption option)
        {
            string value;
            if (!_Options.TryGetValue(option, out value) || string.IsNullOrEmpty(value))
            {
                return default(T);
            }
            return SdConvert.ChangeType<T>(value, default(T));
        }

        /// <summary>
        /// Is one of the wizard options given
        /// </summary>
        public bool IsWizMode()
        {
            return IsCmdLineOption(CmdLineOption.wizprod) ||
                   IsCmdLineOption(CmdLineOption.wizqa) ||
                   IsCmdLineOption(CmdLineOption.wizno);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The arguments as given
        /// </summary>
        public List<string> CommandLine
        {
            get;
            private set;
        }

        #endregion

        #region Members

        private Dictionary<CmdLineOption, string> _Options = new Dictionary<CmdLineOption, string>();

        #endregion
    }
}
