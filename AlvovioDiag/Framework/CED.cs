/*
 * Builds telemetry URLs from a fresh ping's product, version, session and language, plus a module
 * and an error string.
 */
using System;


namespace Alvovio.Diag.Framework
{
    public class CED
    {
        internal class CedPing : Ping
        {
            public CedPing()
            {
            }

        }

        public static string UrlForCed(string module, string error)
        {
            CedPing p = new CedPing();
            EnttTelemetry telemetry = new EnttTelemetry(p.Product, p.Version, error, module, p.SessionId, p.Language);
            return telemetry.getCEDURL(false);
        }

        public static string UrlForCedKb( string rptGuid, int subRptGuid )
        {
            // The error part joins both report ids with a dot, so abc and 3 give abc.3.
            return UrlForCed( "kbclick", rptGuid + "." + subRptGuid );
        }



    }
}
