/*
 * What the plug-in takes from the program around it: where sessions are kept, the lists server's
 * address (OBSALIN_SERVER, pointed at this machine in runs and tests), and each tool's code list,
 * which the menu program fills with IsiListKode and the work window reads with ProsesCode.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Obsalin
{
    public static class App
    {
        public static string ServerUrl = Environment.GetEnvironmentVariable("OBSALIN_SERVER") ?? "";

        static readonly Dictionary<(int, string), string> ListKode = new Dictionary<(int, string), string>();

        /// <summary>
        ///     Sessions folder beside the program, ending with a separator
        /// </summary>
        public static string PathSessions
        {
            get
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sessions") + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Registers value under code for one tool; a code holds one value whatever its type.
        /// </summary>
        public static void IsiListKode(int toolId, int type, string value, string code)
        {
            lock (ListKode) ListKode[(toolId, code)] = value;
        }

        /// <summary>
        /// The value registered under code for that tool, else the code as it is given.
        /// </summary>
        public static string ProsesCode(int toolId, string code)
        {
            lock (ListKode) return ListKode.TryGetValue((toolId, code), out var value) ? value : code;
        }
    }

    public static class S
    {
        public static string E(string text) => text;
    }
}
