using Microsoft.Win32;
using System;

namespace Alvovio.Diag.Framework
{
    internal class TelemetryMachineId
    {
        /// <summary>
        /// Value name
        /// </summary>
        private const string MachineIdValueName = "MachineId";

        /// <summary>
        /// Reg path
        /// </summary>
        private const string RegPath = @"Software\Alvovio\BrileRo";

        private enum KeyPresent
        {
            NotPresent = 0,
            PresentHklm,
            PresentHkcu
        }

        private KeyPresent _IsKeyPresent;

        /// <summary>
        /// Wrapper
        /// </summary>
        /// <returns></returns>
        internal static string Get()
        {
            TelemetryMachineId machineId = new TelemetryMachineId();
            return machineId.GetMachineId();
        }

        /// <summary>
        ///  Gets the machine id.
        /// </summary>
        /// <returns></returns>
        private string GetMachineId()
        {
            // A fresh GUID is made on every call. It is returned only when no stored ID exists or
            // the stored one cannot be read.
            string machineId = SdGuid.Guid();

            if (IsMachineIdPresent() == KeyPresent.NotPresent)
            {
                CreateMachineId(machineId);
            }
            else
            {
                machineId = GetMachineId(machineId);
            }

            return machineId;
        }

        /// <summary>
        /// Checks HKLM and the HKCU for a machine Id
        /// </summary>
        /// <returns></returns>
        private KeyPresent IsMachineIdPresent()
        {
            _IsKeyPresent = KeyPresent.NotPresent;

            // HKLM is checked first, so an ID there wins over one in HKCU.
            if (IsMachineIdPresent(Registry.LocalMachine))
            {
                _IsKeyPresent = KeyPresent.PresentHklm;
            }
            else if (IsMachineIdPresent(Registry.CurrentUser))
            {
                _IsKeyPresent = KeyPresent.PresentHkcu;
            }

            return _IsKeyPresent;
        }

        /// <summary>
        /// Check if Machine Id is Present and checks the value name
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool IsMachineIdPresent(RegistryKey key)
        {
            bool isPresent = false;

            try
            {
                // Return if machine id is not found
                using (RegistryKey regKey = key.OpenSubKey(RegPath))
                {
                    if (regKey != null)
                    {

                        // Search for Machine Id Value
                        string[] valueNames = regKey.GetValueNames();
                        // The name match is case-sensitive and ordinal.
                        foreach (String valueName in valueNames)
                        {
                            if (valueName.Equals(MachineIdValueName))
                            {
                                isPresent = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch {}

            return isPresent;
        }

        /// <summary>
        ///  Get the machine Id
        /// </summary>
        /// <param name="machineId"></param>
        /// <returns></returns>
        private string GetMachineId(string machineId)
        {
            string machIdEx = machineId;

            RegistryKey baseKey = Registry.LocalMachine;
            if (_IsKeyPresent == KeyPresent.PresentHkcu)
            {
                baseKey = Registry.CurrentUser;
            }

            RegistryKey regKey = null;
            try
            {
                regKey = baseKey.OpenSubKey(RegPath);
                // A missing key or value throws here, and the fresh GUID passed in is returned
                // instead.
                machIdEx = regKey.GetValue(MachineIdValueName).ToString();
            }
            catch { }

            if (regKey != null)
            {
                regKey.Close();
            }

            return machIdEx;
        }

        /// <summary>
        /// Creates machine Id in the  HKLM
        /// if it can't be created then HKCU
        /// </summary>
        /// <param name="machineId"></param>
        /// <returns></returns>
        private void CreateMachineId(string machineId)
        {
            // Writing HKLM usually needs administrator rights, so the ID falls back to per-user
            // storage.
            if (!CreateMachineId(Registry.LocalMachine, machineId))
            {
                CreateMachineId(Registry.CurrentUser, machineId);
            }
        }

        /// <summary>
        /// Create a machine Id in the reg
        /// </summary>
        bool CreateMachineId(RegistryKey key, string machineId)
        {
            bool status = false;

            RegistryKey regKey = null;
            try
            {
                regKey = key.CreateSubKey(RegPath);
                regKey.SetValue(MachineIdValueName, machineId);
                status = true;
            }
            catch { }

            if (regKey != null)
            {
                regKey.Close();
            }

            return status;
        }
    }
}
