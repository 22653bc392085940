/*
 * Defines string constants that name client folder variables, plus the registry path of the path
 * expansion map. Each folder value is "EPClient.Folder." followed by its own member name.
 */
namespace Alvovio.Diag.Products
{
    public static partial class Var
    {
        public static partial class Folder
        {
            /// <summary>
            /// Each value is the prefix plus the member name, case included, so cndcipsdefsDir
            /// keeps its lower-case start; the strings are identifiers, not filesystem paths.
            /// </summary>
            public const string ConfigDir           = "EPClient.Folder.ConfigDir";

            public const string LogDir              = "EPClient.Folder.LogDir";
            public const string AVLogDir            = "EPClient.Folder.AVLogDir";
            public const string LueDataDir          = "EPClient.Folder.LueDataDir";

            public const string AVUserLogDir        = "EPClient.Folder.AVUserLogDir";

            public const string InstallScriptsDir   = "EPClient.Folder.InstallScriptsDir";
            public const string InstallDataDir      = "EPClient.Folder.InstallDataDir";

            public const string AppDataDir          = "EPClient.Folder.AppDataDir";
            public const string AppDataBaseDir      = "EPClient.Folder.AppDataBaseDir";
            public const string SiloAppDataBaseDir  = "EPClient.Folder.SiloAppDataBaseDir";

            public const string AVENGEDEFSDir       = "EPClient.Folder.AVENGEDEFSDir";
            public const string cndcipsdefsDir      = "EPClient.Folder.cndcipsdefsDir";

            public const string DefinitionsRootDir  = "EPClient.Folder.DefinitionsRootDir";
            public const string InstallLogDir       = "EPClient.Folder.InstallLogDir";

            public const string BaseDir             = "EPClient.Folder.BaseDir";

            public const string InstallDir          = "EPClient.Folder.InstallDir";
            public const string InstallDir64        = "EPClient.Folder.InstallDir64";
            public const string InstallDirSrtsp32   = "EPClient.Folder.InstallDirSrtsp32";
            public const string InstallDirSrtsp64   = "EPClient.Folder.InstallDirSrtsp64";

            public const string SiloBaseDir         = "EPClient.Folder.SiloBaseDir";
        }

        public static class Key
        {
            /// <summary>
            /// Spells the hive as HKEY_LOCAL_MACHINE in full and has no trailing backslash. The
            /// path sits under the same product root as EpDebugModel.EpKey, followed by
            /// CurrentVersion\Common Client.
            /// </summary>
            public const string PathExpansionMapKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alvovio\Alvovio Endpoint Protection\CurrentVersion\Common Client\PathExpansionMap";
        }
    }
}
