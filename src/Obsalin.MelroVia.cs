/*
 * Holds two mutable records, an image entry and a showroom address; neither validates or converts
 * anything, so unset properties stay null or zero.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Obsalin
{
    public class MelroViaUserImages
    {
        /// <summary>
        /// Each accessor carries DebuggerNonUserCode, so the debugger steps over these property
        /// bodies.
        /// </summary>
        public string external_id { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }

        public int height { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }

        /// <summary>
        /// id is a long while height is an int, so ids above Int32.MaxValue still fit here.
        /// </summary>
        public long id { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }

        public string url { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }
    }

    public class MelroViaShowroomAddress
    {
        /// <summary>
        /// Held as text, so a pincode with leading zeros keeps them.
        /// </summary>
        public string Pincode { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }

        public string addressLine1 { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }

        public string addressLine2 { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }

        public string locality { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }

        public string city { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }

        public string state { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }

        /// <summary>
        /// Coordinates are strings, not numbers; callers must parse them, and a missing value stays
        /// null.
        /// </summary>
        public string latitude { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }

        public string longitude { [DebuggerNonUserCode, CompilerGenerated] get; [DebuggerNonUserCode, CompilerGenerated] set; }
    }
}
