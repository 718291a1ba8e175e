/*
 * Prepares a data folder before installation when run with the "/InstallPreparer" argument set.
 * The constructor decides from the argument list whether preparation applies and, if so, stores
 * the paths that the later steps share. DoPreparation then clears read-only attributes under the
 * data folder, replaces the numbered mode marker files there, and moves back any salt or database
 * file found only under its temporary extension. Every failure is caught and handed to
 * PrintExceptionToConsole, so one failed step does not stop the steps after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonDefinition;

namespace CytExpertApplicationModeUpgrade
{
    class InstallPreparer
    {
        /// <summary>
        /// False unless the constructor received exactly six arguments starting with
        /// "/InstallPreparer"; the fields below are set only when it is true.
        /// </summary>
        public bool IsNeedPrepare { get; private set; }

        string _dataPath;
        string _salteFilePath;
        string _databaseFilePath;
        string _tmpFileExtent;
        /// <summary>
        /// True when the sixth argument is not blank.
        /// </summary>
        bool _oldProducts;


        public InstallPreparer(List<string> listParameter)
        {
            if (listParameter.Count == 6
                && string.Equals(listParameter[0], "/InstallPreparer", StringComparison.OrdinalIgnoreCase))
            {
                IsNeedPrepare = true;
                ParseParameters(listParameter);
            }
            else
            {
                IsNeedPrepare = false;
            }
        }


        public void DoPreparation()
        {
            // Runs first so that the deletes and moves in the next steps are not blocked by
            // read-only files.
            DepriveReadOnlyOfFolder(_dataPath);
            ReadApplicationMode();
            RestoreSalteFileAndDBFile();
        }


        private void ParseParameters(List<string> listParameter)
        {
            _dataPath = listParameter[1];
            // The separator is appended so that marker names can be concatenated directly, e.g.
            // "C:\Data" becomes "C:\Data\" and the marker for 0 becomes "C:\Data\0".
            _dataPath += Path.DirectorySeparatorChar;
            _salteFilePath = listParameter[2];
            _databaseFilePath = listParameter[3];
            _tmpFileExtent = listParameter[4];
            _oldProducts = !string.IsNullOrWhiteSpace(listParameter[5]);
        }


        private void ReadApplicationMode()
        {
            // All three numbered markers are removed first, so at most one exists once this method
            // has run.
            DeleteFileIgnoreException(_dataPath + 0);
            DeleteFileIgnoreException(_dataPath + 2);
            DeleteFileIgnoreException(_dataPath + 1);

            // When the registry read returns false, a "0" marker is written only if the sixth
            // argument was non-blank; otherwise no marker is left.
            if (AppUtility.GetApplicationModeFromRegistry())
            {
                if (Directory.Exists(_dataPath))
                {
                    try
                    {
                        // The marker is named by the integer value of the mode, e.g. a mode of 2
                        // gives "<dataPath>2".
                        var fs = File.Create(_dataPath + (int)AppUtility.ApplicationMode);
                        fs.Close();
                    }
                    catch (Exception e)
                    {
                        PrintExceptionToConsole(e);
                    }
                }
            }
            else if (_oldProducts)
            {
                if (Directory.Exists(_dataPath))
                {
                    try
                    {
                        var fs = File.Create(_dataPath + 0);
                        fs.Close();
                    }
                    catch (Exception e)
                    {
                        PrintExceptionToConsole(e);
                    }
                }
            }
        }


        private void RestoreSalteFileAndDBFile()
        {
            // A file is moved back only when the plain file is missing and the copy with the
            // temporary extension exists (e.g. "salt.dat" from "salt.dat.tmp"), so an existing
            // file is never overwritten.
            if (!File.Exists(_salteFilePath) && File.Exists(_salteFilePath + _tmpFileExtent))
            {
                try
                {
                    File.Move(_salteFilePath + _tmpFileExtent, _salteFilePath);
                }
                catch (Exception e)
                {
                    PrintExceptionToConsole(e);
                }
            }

            if (!File.Exists(_databaseFilePath) && File.Exists(_databaseFilePath + _tmpFileExtent))
            {
                try
                {
                    File.Move(_databaseFilePath + _tmpFileExtent, _databaseFilePath);
                }
                catch (Exception e)
                {
                    PrintExceptionToConsole(e);
                }
            }
        }


        private void DepriveReadOnlyOfFolder(string folder)
        {
            try
            {
                var di = new DirectoryInfo(folder);
                if (!di.Exists)
                {
                    return;
                }

                // Setting the attributes to 0 clears read-only and every other flag on the folder
                // itself; files below get only their read-only flag cleared.
                di.Attributes = 0;
                var fis = di.GetFiles();
                foreach (var fi in fis)
                {
                    fi.IsReadOnly = false;
                }
                var ddis = di.GetDirectories();
                foreach (var ddi in ddis)
                {
                    // Each recursive call has its own catch, so a failing subfolder is reported
                    // without stopping its siblings.
                    DepriveReadOnlyOfFolder(ddi.FullName);
                }
            }
            catch (Exception e)
            {
                PrintExceptionToConsole(e);
            }
        }


        private void DeleteFileIgnoreException(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception)
            {
            }
        }


        private static void PrintExceptionToConsole(Exception e)
        {
            Console.WriteLine(e.StackTrace);
            Console.WriteLine("AppPreparer Failed");
            // Blocks until a line is entered on the console, so the process waits after each
            // reported failure.
            Console.ReadLine();
        }
    }
}
