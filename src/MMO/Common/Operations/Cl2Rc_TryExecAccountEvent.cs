namespace MMO.Common.Operations
{
    /// <summary>
    /// An account event (EAccountEvents) that grants gems with a wait between uses. m_secPassed is
    /// the seconds left of the wait, -1 when the event can run now.
    /// </summary>
    public class Cl2Rc_TryExecAccountEvent
    {
        public class Request
        {
            public int m_event;
            /// <summary>Only asks whether the event can run.</summary>
            public bool m_checkOnly;
        }

        public class Response : AccountResponse
        {
            public bool m_success;
            public int m_secPassed;
        }
    }
}
