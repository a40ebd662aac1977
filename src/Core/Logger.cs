using System;
using System.IO;

namespace NovusLauncher.Core
{
    /// <summary>
    /// Appends errors to log.txt in the launcher's data folder.
    /// </summary>
    public class Logger
    {
        public static Logger Instance { get; } = new Logger();

        public void Error(Exception exception, string[] messages)
        {
            try
            {
                Directory.CreateDirectory(ModuleHelper.DataPath);
                File.AppendAllText(Path.Combine(ModuleHelper.DataPath, "log.txt"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + string.Join(" ", messages) + Environment.NewLine + exception + Environment.NewLine);
            }
            catch (Exception)
            {
                // A log that can't be written is not worth stopping the launcher for.
            }
        }
    }
}
