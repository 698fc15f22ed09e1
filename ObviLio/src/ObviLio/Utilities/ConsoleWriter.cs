/*
 * Prints an exception's full text, stack trace included, to the console with local time.
 */
using System;

namespace ObviLio.Utilities
{
    public static class ConsoleWriter
    {
        public static void WriteException(Exception ex)
        {
            Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] {ex}");
        }
    }
}
