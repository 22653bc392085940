/*
 * Plugin entry point that constructs the media server and remote agent product objects.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Products
{
    public class BackupExec : IPlugin
    {
        public void Init(ObjectName source)
        {
            new BE_MEDIA_SERVER();
            new BE_REMOTE_AGENT();
        }
    }
}
