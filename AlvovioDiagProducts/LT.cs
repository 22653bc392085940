namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Language text keys of the console reports. Each value is its own key, which DbLang turns
    /// into the text of the report language.
    /// </summary>
    public static class LT
    {
        public const string ConsoleInstallReq_TitleOk_LT = "ConsoleInstallReq_TitleOk_LT";
        public const string ConsoleInstallReq_TitleWarn_LT = "ConsoleInstallReq_TitleWarn_LT";
        public const string ConsoleInstallReq_TitleError_LT = "ConsoleInstallReq_TitleError_LT";
        public const string EPConsole_LT = "EPConsole_LT";
    }
}
