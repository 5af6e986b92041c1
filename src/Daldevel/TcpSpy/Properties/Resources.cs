/*
 * Loads each image by name from the assembly's embedded resources, building the resource name as
 * "Images." + name + ".png" and decoding the stream into a Bitmap. Every property calls Load anew,
 * so nothing is cached and each caller gets a separate Bitmap to dispose.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Daldevel.TcpSpy.Properties
{
    /// <summary>
    /// The program's images, embedded as plain resources named "Images.&lt;Name&gt;.png". Each
    /// read gives a new Bitmap.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap Load(string aName)
        {
            // For Clear the name read is "Images.Clear.png"; manifest resource names are matched
            // case-sensitively, so the string must match the embedded file exactly.
            using (Stream lStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Images." + aName + ".png"))
            {
                // The Bitmap is built while the stream is open, and the using block then closes
                // the stream.
                return new Bitmap(lStream);
            }
        }

        internal static Bitmap Clear { get { return Load("Clear"); } }
        internal static Bitmap Close { get { return Load("Close"); } }
        internal static Bitmap Compare { get { return Load("Compare"); } }
        internal static Bitmap Flag { get { return Load("Flag"); } }
        internal static Bitmap Help { get { return Load("Help"); } }
        internal static Bitmap InsertMarker { get { return Load("InsertMarker"); } }
        internal static Bitmap Inspector { get { return Load("Inspector"); } }
        internal static Bitmap LogFile { get { return Load("LogFile"); } }
        internal static Bitmap Messages { get { return Load("Messages"); } }
        internal static Bitmap New { get { return Load("New"); } }
        internal static Bitmap Open { get { return Load("Open"); } }
        internal static Bitmap Options { get { return Load("Options"); } }
        internal static Bitmap Pause { get { return Load("Pause"); } }
        internal static Bitmap Refresh { get { return Load("Refresh"); } }
        internal static Bitmap Run { get { return Load("Run"); } }
        internal static Bitmap Save { get { return Load("Save"); } }
        internal static Bitmap Stats { get { return Load("Stats"); } }
        internal static Bitmap Stop { get { return Load("Stop"); } }
        internal static Bitmap Triggers { get { return Load("Triggers"); } }
        internal static Bitmap ViewConnection { get { return Load("ViewConnection"); } }
        /// <summary>
        /// The passed name keeps the lower case of its resource, so the lookup matches.
        /// </summary>
        internal static Bitmap configuration { get { return Load("configuration"); } }
    }
}
