/*
 * Prepares a data folder for installation from five positional arguments: a selector, the data
 * folder, the salt file path, the database file path and a temporary extension. The constructor
 * records whether the selector matches, and DoPreparation then works in three steps. It clears
 * read-only flags under the folder, replaces any mode marker file with one named by the registry's
 * mode number, and renames temp-suffixed salt and database files back to their real names. Each
 * failure is printed to the console and waits for Enter, and the later steps still run.
 */
using System;
using System.IO;
using CTG_Entities.Utilities;

namespace CytExpertApplicationModeUpgrade
{
    class InstallPreparer
    {
        private string m_dataPath;

        private string m_salteFilePath;
        private string m_databaseFilePath;
        private string m_tmpFileExtent;

        public bool IsNeedPrepare { get; private set; }

        public InstallPreparer(System.Collections.Generic.List<string> listParameter)
        {
            // Any other count or selector leaves every path field null, so DoPreparation is only
            // meaningful when IsNeedPrepare is true.
            if (listParameter.Count == 5 && string.Equals(listParameter[0], SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(1764856290 ^ 1764856290), StringComparison.OrdinalIgnoreCase))
            {
                IsNeedPrepare = true;
                ParseParameters(listParameter);
            }
            else
                IsNeedPrepare = false;
        }

        public void DoPreparation()
        {
            // Flags are cleared first because File.Delete fails on read-only files, which would
            // leave stale markers behind.
            DepriveReadOnlyOfFolder(m_dataPath);
            ReadApplicationMode();
            RestoreSalteFileAndDBFile();
        }

        private void ParseParameters(System.Collections.Generic.List<string> listParameter)
        {
            m_dataPath = listParameter[1];
            // Marker names are appended straight onto this, so a folder argument of D:\Data yields
            // D:\Data\ plus the mode number; an argument already ending in a separator gets a
            // second one.
            m_dataPath += Path.DirectorySeparatorChar.ToString();

            m_salteFilePath = listParameter[2];
            m_databaseFilePath = listParameter[3];
            m_tmpFileExtent = listParameter[4];
        }

        private void ReadApplicationMode()
        {
            // All three markers are removed first, so at most one remains, and none remains when
            // the registry read fails or the folder is missing.
            DeleteFileIgnoreException(m_dataPath + ((int)ApplicationMode.UniversMode).ToString());
            DeleteFileIgnoreException(m_dataPath + ((int)ApplicationMode.FetalMode).ToString());
            DeleteFileIgnoreException(m_dataPath + ((int)ApplicationMode.ServiceMode).ToString());
            
            if (AppUtility.GetApplicationModeFromRegistry() && Directory.Exists(m_dataPath))
            {
                try
                {
                    // The marker is an empty file named by the mode's integer value; Close
                    // releases the stream that Create opens.
                    System.IO.File.Create(m_dataPath + ((int)AppUtility.ApplicationMode).ToString()).Close();
                }
                catch (Exception ex)
                {
                    PrintExceptionToConsole(ex);
                }
            }
        }

        private void RestoreSalteFileAndDBFile()
        {
            // A file is restored only when its real name is free, so an existing file is never
            // overwritten by its temporary copy.
            if (!File.Exists(m_salteFilePath) && File.Exists(m_salteFilePath + m_tmpFileExtent))
            { 
                try
                {
                    File.Move(m_salteFilePath + m_tmpFileExtent, m_salteFilePath);
                }
                catch (Exception ex)
                {
                    PrintExceptionToConsole(ex);
                }
            }
            if (!File.Exists(m_databaseFilePath) && File.Exists(m_databaseFilePath + m_tmpFileExtent))
            {
                try
                {
                    File.Move(m_databaseFilePath + m_tmpFileExtent, m_databaseFilePath);
                }
                catch (Exception ex)
                {
                    PrintExceptionToConsole(ex);
                }
            }
        }

        private void DepriveReadOnlyOfFolder(string folder)
        {
            try
            {
                DirectoryInfo info = new DirectoryInfo(folder);

                if (!info.Exists)
                    return;

                // The folder itself loses all attributes, files lose only ReadOnly, and subfolders
                // are handled by recursion.
                info.Attributes = 0;

                foreach (FileInfo fileInfo in info.GetFiles())
                {
                    fileInfo.IsReadOnly = false;
                }

                foreach (DirectoryInfo dir in info.GetDirectories())
                {
                    DepriveReadOnlyOfFolder(dir.FullName);
                }
            }
            catch (Exception ex)
            {
                PrintExceptionToConsole(ex);
            }          
        }

        private void DeleteFileIgnoreException(string path)
        {
            try
            {
                System.IO.File.Delete(path);
            }
            catch (Exception) { }
        }

        private static void PrintExceptionToConsole(Exception e)
        {
            Console.WriteLine(e.StackTrace);
            Console.WriteLine(SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(1351294002 ^ 1351293984));
            // Blocks until Enter is pressed, so an unattended run halts at the first failure.
            Console.ReadLine();
        }
    }
}
