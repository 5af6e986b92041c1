/*
 * Builds a request view with equal start and end times, both taken once from the current clock.
 */
using System;
using Daldevel.TcpSpy.Helpers;

namespace Daldevel.TcpSpy.Business
{
    public class MarkerRequestConnectionView : RequestConnectionView
    {
        public MarkerRequestConnectionView()
            : base()
        {
            StartTime = DateTime.Now;
            EndTime = StartTime;
        }
    }
}
