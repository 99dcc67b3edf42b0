using ExitGames.Client.Photon;

namespace MMO.Client.Unity
{
    /// <summary>
    /// Told of the reception connection's changes.
    /// </summary>
    public interface IRcListener
    {
        void OnConnect();
        void OnDisconnect(StatusCode returnCode);
        void OnLogining(int iAccountId, string strToken);
    }
}
