using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

namespace RalvaTia
{
    /// <summary>
    /// Appends time-stamped lines to the program's log file in the folder that
    /// Util.AppDataFolderInitialize creates. Log works before Initialize, and creates the folder
    /// itself when it is missing.
    /// </summary>
    public static class UtilLogger
    {
        private static readonly object m_Lock = new object();
        private static readonly string m_LogFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Jalnerio");
        private static readonly string m_LogFile = Path.Combine(m_LogFolder, "RalvaTia.log");

        public static void Log(string message, bool logEnabled)
        {
            if (!logEnabled)
            {
                return;
            }

            lock (m_Lock)
            {
                try
                {
                    Directory.CreateDirectory(m_LogFolder);
                    File.AppendAllText(m_LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                }
                catch (Exception)
                {
                    // Logging must never stop the program.
                }
            }
        }

        public static void Initialize(string driverVersion)
        {
            Log("==================== RalvaTia started, driver version: " + driverVersion, true);
        }

        public static void Exit()
        {
            Log("==================== RalvaTia exited", true);
        }

        /// <summary>
        /// Packs the log into JalnerioDiag_&lt;date&gt;_&lt;time&gt;.zip beside it and shows that
        /// folder.
        /// </summary>
        public static void LogsCollect()
        {
            string zipPath = Path.Combine(m_LogFolder, "JalnerioDiag_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");

            lock (m_Lock)
            {
                try
                {
                    using (ZipArchive zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                    {
                        zip.CreateEntryFromFile(m_LogFile, Path.GetFileName(m_LogFile));
                    }
                }
                catch (Exception e)
                {
                    Log("UtilLogger::LogsCollect failed! " + e.ToString(), true);
                    return;
                }
            }

            try
            {
                Process.Start("explorer.exe", "/select,\"" + zipPath + "\"");
            }
            catch (Exception e)
            {
                Log("UtilLogger::LogsCollect explorer failed! " + e.ToString(), true);
            }
        }
    }
}
