using System;
using System.Collections.Generic;
using System.IO;
using CommonDefinition;

namespace CytExpertApplicationModeUpgrade
{
    class ApplicationModeUpgrader
    {
        List<string> _listParameter;


        /// <summary>
        /// The first argument, if any, is the data folder that InstallPreparer left the mode marker in.
        /// </summary>
        public ApplicationModeUpgrader(List<string> listParameter)
        {
            _listParameter = listParameter;
        }


        public void ExecuteUpdate()
        {
            CTG_UpgraderLog.BeginLog("ApplicationModeUpgrader");
            CTG_UpgraderLog.Log("Arguments: " + string.Join(" ", _listParameter));
            if (_listParameter.Count == 0)
            {
                CTG_UpgraderLog.Log("No data folder given, nothing to do");
            }
            else
            {
                RestoreApplicationMode(_listParameter[0] + Path.DirectorySeparatorChar);
            }
            CTG_UpgraderLog.EndLog();
        }


        private void RestoreApplicationMode(string dataPath)
        {
            // The marker is an empty file named only by the mode's integer value.
            foreach (ApplicationMode mode in Enum.GetValues(typeof(ApplicationMode)))
            {
                if (File.Exists(dataPath + (int)mode))
                {
                    CTG_UpgraderLog.Log("Found marker of " + mode);
                    AppUtility.SetApplicationModeToRegistry(mode);
                    CTG_UpgraderLog.Log("Wrote " + mode + " to the registry");
                    return;
                }
            }
            CTG_UpgraderLog.Log("No mode marker in " + dataPath);
        }
    }
}
