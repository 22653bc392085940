/*
 * Turns on the endpoint client's automatic debug logging by writing the enable flag and three
 * limits under one registry key in the 32-bit view. Enable returns true only after all four values
 * are written. A missing key or any exception returns false, which Run turns into Failure.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class ScEnableSepAutoWpp : Collector
    {
        public uint DurationMS { get; set; }
        public uint MaxFileSizeMB { get; set; }
        public uint MaxFiles { get; set; }
        
        public ScEnableSepAutoWpp()
        {
            // Defaults: 600000 ms is ten minutes of logging, with files capped at 50 MB and at
            // most 10 files.
            DurationMS = 600000;
            MaxFileSizeMB = 50;
            MaxFiles = 10;
        }
        
        public override SdCmdTbl.Status Run()
        {
            if (Enable())
            {
                return SdCmdTbl.Status.Success;
            }
            else
            {
                return SdCmdTbl.Status.Failure;
            }
        }

        public bool Enable()
        {
            try
            {
                using (WritableRegKey _key = WritableRegKey.Open(@"HKLM\SOFTWARE\Alvovio\Alvovio Endpoint Protection\DebugLogging",
                    SystemView.Registry32,
                    WritableRegKey.DesiredAccess.CreateSubKey | WritableRegKey.DesiredAccess.SetValue,
                    true))
                {
                    if (_key == null)
                    {
                        return false;
                    }
                    // Written as 1u so Enabled has the same unsigned type as the three limits.
                    _key.SetValue("Enabled", 1u);
                    _key.SetValue("DurationMS", DurationMS);
                    _key.SetValue("MaxFilesizeMB", MaxFileSizeMB);
                    _key.SetValue("MaxFiles", MaxFiles);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
