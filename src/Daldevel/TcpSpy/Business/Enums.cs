namespace Daldevel.TcpSpy.Business
{
    /// <summary>
    /// Which session list the inspector grid shows.
    /// </summary>
    public enum InspectorConnection
    {
        AllConnection,
        ActiveConnection,
        DetailledRequest
    }

    /// <summary>
    /// How much captured payload is kept.
    /// </summary>
    public enum KeepData
    {
        None,
        RequestHeaderOnly,
        All
    }

    /// <summary>
    /// Where captured connections go: the grid, the log file, or both.
    /// </summary>
    public enum LogType
    {
        Memory,
        File,
        Both
    }

    public enum ProfileType
    {
        WebSite,
        NativeObject
    }

    /// <summary>
    /// How the grid refreshes. Auto and OnNewItem are the same immediate mode.
    /// </summary>
    public enum RefreshMode
    {
        Auto,
        OnNewItem = Auto,
        Manual,
        Timer,
        Count
    }

    public enum ConnectionStatus
    {
        Openned,
        Receiving,
        Sending,
        Closed
    }

    public enum HttpCompressionMode
    {
        None,
        GZip,
        Deflate
    }

    public enum HttpConnection
    {
        None,
        Close,
        KeepAlive
    }

    public enum HttpType
    {
        None,
        Response,
        Get,
        Post
    }

    /// <summary>
    /// The panel shown in the main window.
    /// </summary>
    public enum UIView
    {
        Inspectors,
        Stats,
        Messages,
        Triggers,
        Compare,
        LogFile
    }

    public enum ServerState
    {
        Stopped,
        Started
    }
}
