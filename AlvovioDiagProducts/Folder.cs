/*
 * Nested static classes hold string constants whose dotted values repeat their nesting path, so
 * each folder is named by one compile-time key.
 */
namespace Alvovio.Diag.Products
{
    public static class Folder
    {
        public static class AppData
        {
            public const string Alvovio = "AppData.Alvovio";
            public const string AlvovioShared = "AppData.AlvovioShared";
        }

        public static class ProgramFiles
        {
            public const string Alvovio = "ProgramFiles.Alvovio";

            public static class CommonFiles
            {
                public static class AlvovioShared
                {
                    // paths
                    public const string AlvovioSharedDir = "ProgramFiles.CommonFiles.AlvovioShared";

                    // symbols
                    public const string Licenses = AlvovioSharedDir + ".Licenses";
                    /// <summary>
                    /// Built on AlvovioSharedDir plus a dot-suffixed segment, so renaming that key
                    /// also changes the Licenses, Definitions and SPManifests values.
                    /// </summary>
                    public const string Definitions = AlvovioSharedDir + ".Definitions";
                    public const string SPManifests = AlvovioSharedDir + ".SPManifests";
                }
            }
        }

        public static class ProgramFiles_x86
        {
            public const string Alvovio = "ProgramFiles_x86.Alvovio";
        }
    }
}
