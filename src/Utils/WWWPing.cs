using System.Collections;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Measures the round trip of a request to a server's "host:port": the time until the server
    /// answers or closes the connection; a server that does not answer in time gets the timeout.
    /// </summary>
    public class WWWPing
    {
        /// <summary>What the caller pings for; not read here.</summary>
        public object UserData { get; set; }
        public bool IsDone { get; private set; }
        /// <summary>Milliseconds.</summary>
        public int Ping { get; private set; }

        public IEnumerator StartPing(string address, float fTimeout)
        {
            IsDone = false;
            float fStart = Time.time;
            WWW www = new WWW("http://" + address + "/");
            while (!www.isDone && Time.time - fStart < fTimeout)
            {
                yield return null;
            }
            Ping = (int)((Mathf.Min(Time.time - fStart, fTimeout)) * 1000);
            IsDone = true;
        }
    }
}
