using System;
using System.Globalization;
using System.IO;
using UnityEngine.StandIn;

namespace GameStart
{
    /// <summary>
    /// Starts the game as the engine would: PlayerPrefs and RemoteSettings in files beside this
    /// program, scene 0 loaded, frames run until Application.Quit or the limits given as
    /// --frames N and --seconds S; lines typed on the standard input are carried out between
    /// frames (TypedInput).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = int.MaxValue;
            float seconds = float.MaxValue;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--frames")
                    frames = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                else if (args[i] == "--seconds")
                    seconds = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
            }

            string here = AppContext.BaseDirectory;
            Host.Reset(here, Path.Combine(here, "settings.json"));
            Scenes.Register();
            Host.LoadScene(0);
            TypedInput.Start();
            Host.Run(frames, seconds, () =>
            {
                TypedInput.Drain();
                return false;
            });
            return 0;
        }
    }
}
