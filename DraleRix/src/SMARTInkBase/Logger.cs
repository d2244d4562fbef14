using System;
using System.Diagnostics;

namespace SMARTInkBase
{
    /// <summary>
    /// Writes the program's log to System.Diagnostics.Trace.
    /// </summary>
    public static class Logger
    {
        public static void LogException(string place, Exception ex)
        {
            Trace.WriteLine(place + ": " + ex);
        }
    }
}
