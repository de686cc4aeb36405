using Microsoft.Win32;
using System.Diagnostics;

namespace ObveRel
{
    public class ZugPowerConfigSetupLauncher
    {

        public static void Main(string[] args)
        {
            // remove Zug Power Config registry keys from all users
            string[] subKeyNames = Registry.Users.GetSubKeyNames();

            foreach (string subKeyName in subKeyNames)
            {
                if (Registry.Users.OpenSubKey(subKeyName + "\\" + "Software\\GALRALIO\\ZugPowerConfig") != null)
                {
                    Registry.Users.DeleteSubKeyTree(subKeyName + "\\" + "Software\\GALRALIO\\ZugPowerConfig");
                }
            }


            if (args.Length > 0)
            {
                if (args[0].ToUpper() == "/S")
                {
                    // run msi installer in silent mode
                    Process.Start("ZugPowerConfigSetup.msi", "/quiet");
                }
                else
                {
                    // run msi installer in interactive mode
                    Process.Start("ZugPowerConfigSetup.msi");
                }
            }
            else
            {
                // run msi installer in interactive mode
                Process.Start("ZugPowerConfigSetup.msi");
            }


        }

    }
}
