namespace MMO.Common.World.Rules
{
    /// <summary>
    /// Names every game mode uses: the player properties it keeps and its own properties.
    /// </summary>
    public static class Base
    {
        public const string Property_ItemTeam = "team";
        public const string Property_ItemKills = "kills";
        public const string Property_ItemDeads = "deads";

        public const string Property_Score1 = "score1";
        public const string Property_Score2 = "score2";
        public const string Property_MaxScore = "maxscore";
        /// <summary>Seconds of the round left.</summary>
        public const string Property_Timer = "timer";

        /// <summary>Hp of a team's base, and its most.</summary>
        public static string BaseHpProperty(int teamId)
        {
            return "base" + teamId + ".hp";
        }

        public static string BaseHpMaxProperty(int teamId)
        {
            return "base" + teamId + ".hpmax";
        }

        /// <summary>Team holding a capture point (0: none), team capturing it, and how far, 0..1.</summary>
        public static string PointTeamProperty(string pointName)
        {
            return "point." + pointName + ".team";
        }

        public static string PointCaptureTeamProperty(string pointName)
        {
            return "point." + pointName + ".capture_team";
        }

        public static string PointProgressProperty(string pointName)
        {
            return "point." + pointName + ".progress";
        }
    }
}
