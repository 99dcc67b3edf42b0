namespace MMO.Common.NetData
{
    /// <summary>
    /// Event codes of what the reception server sends unasked; the event's EParameterCode.Data
    /// holds the Rc2Cl_* message as JSON.
    /// </summary>
    public enum ERcEventCode : byte
    {
        QuestionTask = 1,
        ChangeGroupState = 2,
        RequestJoinGame = 3,
    }

    /// <summary>
    /// A question the server asks the player; the answer goes back with
    /// Cl2Rc_ServerQuestionResult and the guid.
    /// </summary>
    public class Rc2Cl_QuestionTask
    {
        public string m_text;
        public string m_guid;
    }
}
