namespace Daldevel.TcpSpy.Manager.Web
{
    /// <summary>
    /// Steps of an HttpSnifferSession, in order: every processing state comes before Done, and
    /// Done before Aborted.
    /// </summary>
    public enum SessionStates
    {
        Created,
        ReadingRequest,
        AutoTamperRequestBefore,
        HandTamperRequest,
        AutoTamperRequestAfter,
        SendingRequest,
        ReadingResponse,
        AutoTamperResponseBefore,
        HandTamperResponse,
        AutoTamperResponseAfter,
        SendingResponse,
        Done,
        Aborted
    }
}
