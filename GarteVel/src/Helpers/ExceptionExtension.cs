using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace GarteVel
{
    public static class ExceptionExtension
    {
        /// <summary>
        /// Writes the exception, with the file it was caught in, to the console and the debug output.
        /// </summary>
        public static void LogException(this Exception ex, [CallerFilePath] string sourceFilePath = "")
        {
            string line = $"[{DateTime.Now:O}] {Path.GetFileName(sourceFilePath)}: {ex}";
            Console.Error.WriteLine(line);
            Debug.WriteLine(line);
        }
    }
}
