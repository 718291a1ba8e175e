/*
 * Scans the command line for the upgrade switch and collects every argument after it, trimmed,
 * into a list. With no switch, it writes a usage notice to the upgrade log. With the switch, the
 * list goes first to InstallPreparer. The application mode is upgraded only when InstallPreparer
 * declines the request.
 */
using System;
using System.Collections.Generic;
using CTG_Entities.Utilities;

namespace CytExpertApplicationModeUpgrade
{
    static class Program
    {
        internal static void Main(string[] args)
        {
            CTG_UpgraderLog.IsNeedLog = false;
            string cmdForUpgrade = SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(2091025015 ^ 2091024963);
            List<string> paraList = null;
            foreach (string parameter in args)
            {
                if (string.Equals(parameter.Trim(), cmdForUpgrade, StringComparison.OrdinalIgnoreCase))
                {
                    // A later repeat of the switch replaces the list, so only the arguments after
                    // its last occurrence are kept.
                    paraList = new List<string>();
                }
                else
                {
                    if (paraList != null)
                    {
                        paraList.Add(parameter.Trim());
                    }
                }
            }

            // Null means the switch never appeared; an empty list still counts as a request and
            // goes to the preparer and upgrader.
            if (paraList == null)
            {
                CTG_UpgraderLog.BeginLog(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(298387153 ^ 298387077));
                CTG_UpgraderLog.Log(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(2091025015 ^ 2091024911));
                CTG_UpgraderLog.Log(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(1939767661 ^ 1939767781));
                CTG_UpgraderLog.Log(DateTime.Now.ToString(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(245125773 ^ 245125667)));
                CTG_UpgraderLog.Log(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(2091025015 ^ 2091025071));
                CTG_UpgraderLog.EndLog();
            }
            else
            {
                InstallPreparer installPreparer = new InstallPreparer(paraList);
                if (installPreparer.IsNeedPrepare)
                {
                    installPreparer.DoPreparation();
                    // Preparation and mode upgrade never both run; returning here keeps the
                    // upgrader from running after a preparation.
                    return;
                }

                ApplicationModeUpgrader upcSetser = new ApplicationModeUpgrader(paraList);
                upcSetser.ExecuteUpdate();
            }
        }
    }
}
