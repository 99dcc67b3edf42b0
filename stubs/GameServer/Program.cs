// Stand-in for the game's servers (not rebuilt): the console program. Options:
//   --host 127.0.0.1  --port 5055  --http-port 1991  --data-version N  --protocol N
//   --battle-port 5056  --rules Deathmatch  --level L   the battle room, its game mode and level
//                               (Map_3 by default, Map_3_<rules> for another mode)
//   --bot N                     N bots walking in the battle room
//   --servers N                 lists the battle room under N names, which the Lobby pings
//   --group N                   each N accounts that log in form a group, the first its leader
//   --round-seconds 300  --score 10   the round's length and the score that ends it
//   --money N  --golds N        gems and gold of a new account (30, 1000)
//   --weapon ID                 equips this weapon on every new account too (repeatable)
//   --question TEXT             asks every new account this question (repeatable)
//   --reward GOLD,XP,BOX        queues this battle reward for every new account (repeatable)
//   --box ID                    puts this chest in the next slot of every new account (up to 4)
//   --offer NAME,SECONDS,PLACE,VALUE  runs a sale, e.g. "Gems sale,3600,@GEMS,X2" (repeatable)
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerOptions options = new ServerOptions();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--host": options.Host = value; break;
                    case "--port": options.Port = Int(value); break;
                    case "--http-port": options.HttpPort = Int(value); break;
                    case "--data-version": options.DataVersion = Int(value); break;
                    case "--protocol": options.ProtocolId = Int(value); break;
                    case "--battle-port": options.BattlePort = Int(value); break;
                    case "--level": options.Level = value; break;
                    case "--rules": options.GameRules = (MMO.Common.World.Rules.EGameRules)Enum.Parse(typeof(MMO.Common.World.Rules.EGameRules), value); break;
                    case "--bot": options.Bots = Int(value); break;
                    case "--servers": options.Servers = Int(value); break;
                    case "--group": options.GroupSize = Int(value); break;
                    case "--round-seconds": options.RoundSeconds = Int(value); break;
                    case "--score": options.ScoreToWin = Int(value); break;
                    case "--money": options.StartMoney = Int(value); break;
                    case "--golds": options.StartGolds = Int(value); break;
                    case "--question": options.Questions.Add(value); break;
                    case "--weapon": options.Weapons.Add(Int(value)); break;
                    case "--reward":
                        int[] reward = value.Split(',').Select(Int).ToArray();
                        options.Rewards.Add(new Reward { Gold = reward[0], Xp = reward[1], BoxId = reward[2] });
                        break;
                    case "--box": options.Boxes.Add(Int(value)); break;
                    case "--offer":
                        string[] offer = value.Split(',');
                        options.Offers.Add(new SpecialOffer { Name = offer[0], End = DateTime.UtcNow.AddSeconds(Int(offer[1])), Place = offer[2], Value = offer[3] });
                        break;
                    default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
                }
            }
            Server server = new Server(options);
            server.Start();
            Console.WriteLine("Reception on " + options.Host + ":" + server.Port + ", static data on http://" + options.Host + ":" + options.HttpPort + "/");
            Console.WriteLine("Battle room on " + server.BattleAddress + ": " + options.LevelName + ", " + options.GameRules);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
            return 0;

            int Int(string text)
            {
                return int.Parse(text, CultureInfo.InvariantCulture);
            }
        }
    }
}
