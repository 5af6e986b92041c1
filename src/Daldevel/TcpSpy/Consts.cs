using System.Drawing;

namespace Daldevel.TcpSpy
{
    public static class Consts
    {
        public const string DEFAULT_FORM_TITLE = "TCP Spy .NET";

        /// <summary>
        /// Background of the read-only viewers and of the image inspector.
        /// </summary>
        public static readonly Color DEFAULT_TEXT_BOX_BACKCOLOR = Color.FromArgb(255, 255, 240);
    }

    /// <summary>
    /// Edition of the program; Pro unlocks sessions, statistics, compare, triggers, the hex, xml
    /// and content tabs, resend, the tray and registration.
    /// </summary>
    public enum VersionType
    {
        Free,
        Http,
        Pro
    }

    /// <summary>
    /// Which web requests are shown: all, all but the excluded sites, or only the included sites.
    /// </summary>
    public enum WebProfileType
    {
        All,
        WithExclusion,
        WithInclusion
    }
}
