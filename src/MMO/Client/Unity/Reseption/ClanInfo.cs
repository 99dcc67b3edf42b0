namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// The player's clan; the reception stand-in has no clans, so Rc.ClanInfo stays null.
    /// </summary>
    public class ClanInfo
    {
        public string m_name;
        public int m_clanChatChannelId;
    }
}
