using System;
using Microsoft.Win32;

namespace CommonDefinition
{
    public static class AppUtility
    {
        /// <summary>
        /// The mode is the DWORD value "ApplicationMode" under this key of HKEY_LOCAL_MACHINE.
        /// </summary>
        public const string ApplicationModeKeyPath = @"SOFTWARE\ApplicationModeUpgrade";

        public static ApplicationMode ApplicationMode { get; set; }


        /// <summary>
        /// Sets ApplicationMode and returns true only when the registry holds a defined mode.
        /// </summary>
        public static bool GetApplicationModeFromRegistry()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(ApplicationModeKeyPath))
            {
                var value = key?.GetValue(nameof(ApplicationMode));
                if (!(value is int mode) || !Enum.IsDefined(typeof(ApplicationMode), mode))
                {
                    return false;
                }

                ApplicationMode = (ApplicationMode)mode;
                return true;
            }
        }


        public static void SetApplicationModeToRegistry(ApplicationMode mode)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(ApplicationModeKeyPath))
            {
                key.SetValue(nameof(ApplicationMode), (int)mode, RegistryValueKind.DWord);
            }
        }
    }
}
