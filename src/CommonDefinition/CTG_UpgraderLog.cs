using System;
using System.IO;

namespace CommonDefinition
{
    /// <summary>
    /// Writes lines to "name.log" in the program's own folder between BeginLog and EndLog.
    /// </summary>
    public static class CTG_UpgraderLog
    {
        static StreamWriter _writer;

        public static bool IsNeedLog { get; set; }


        public static void BeginLog(string name)
        {
            _writer = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".log"), true);
            IsNeedLog = true;
        }


        public static void Log(string line)
        {
            if (IsNeedLog)
            {
                _writer.WriteLine(line);
            }
        }


        public static void EndLog()
        {
            _writer.Close();
            _writer = null;
            IsNeedLog = false;
        }
    }
}
