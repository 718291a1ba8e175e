/*
 * Entry point that takes the arguments after "/Upgrade" and dispatches on them. Without that
 * marker it only writes a timestamped cleaning log and exits. With it, the collected list goes
 * first to InstallPreparer and, only if that declines, to ApplicationModeUpgrader.
 */
using System;
using System.Collections.Generic;
using CommonDefinition;

namespace CytExpertApplicationModeUpgrade
{
    internal static class Program
    {
        internal static void Main(string[] args)
        {
            CTG_UpgraderLog.IsNeedLog = false;
            var seperator = "/Upgrade";
            List<string> listParameter = null;
            // Arguments are trimmed and collected only after "/Upgrade"; a repeated marker starts
            // a new list, so only the arguments after the last one are kept, e.g. "a /Upgrade b
            // /Upgrade c" yields ["c"].
            foreach (var item in args)
            {
                if (string.Equals(item.Trim(), seperator, StringComparison.OrdinalIgnoreCase))
                {
                    listParameter = new List<string>();
                    continue;
                }

                if (listParameter != null)
                {
                    listParameter.Add(item.Trim());
                }
            }

            if (listParameter == null)
            {
                string logName = "CytGeniusCleaningUpgrader";
                CTG_UpgraderLog.BeginLog(logName);
                CTG_UpgraderLog.Log("============================== Clean ==============================");
                CTG_UpgraderLog.Log("");
                CTG_UpgraderLog.Log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"));
                CTG_UpgraderLog.Log("===================================================================");
                CTG_UpgraderLog.EndLog();
                return;
            }

            // Preparation takes precedence: when it applies, the upgrader is never run.
            var ip = new InstallPreparer(listParameter);
            if (ip.IsNeedPrepare)
            {
                ip.DoPreparation();
                return;
            }

            var apUpgrader = new ApplicationModeUpgrader(listParameter);
            apUpgrader.ExecuteUpdate();
        }
    }
}
