using Alvovio.Diag.Framework;

namespace Alvovio.Help.UI
{
    /// <summary>
    /// The version of .NET a front end's UI is built on; it is stored in the session database
    /// (DbFileSetting.UiDotNet) so a saved report tells which front end made it.
    /// </summary>
    public enum UiDotNet
    {
        NET_2_0 = 2,
    }

    /// <summary>
    /// What a front end tells the start-up about itself: its title, its command line and the
    /// .NET version of its UI. The last one made is Current.
    /// </summary>
    public class UiProperties
    {
        protected UiProperties()
        {
        }

        public UiProperties(string title, CmdLine cmdLine, UiDotNet uiDotNet)
        {
            Title = title;
            CmdLine = cmdLine;
            UiDotNet = uiDotNet;
            Current = this;
        }

        public static UiProperties Current { get; protected set; }

        public string Title { get; protected set; }

        public CmdLine CmdLine { get; protected set; }

        public UiDotNet UiDotNet { get; protected set; }
    }
}
