namespace MMO.Common.Operations
{
    /// <summary>
    /// The player's answer to a question the server asked (Rc2Cl_QuestionTask).
    /// </summary>
    public class Cl2Rc_ServerQuestionResult
    {
        public class Request
        {
            public string m_guid;
            public bool m_result;
        }

        public class Response
        {
        }
    }
}
