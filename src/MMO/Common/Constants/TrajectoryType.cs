using MMO.DbProxy.StaticData;

namespace MMO.Common.Constants
{
    /// <summary>
    /// How a bullet flies: bullet.trajectory_id, the static data's EBulletTrajectory under the
    /// names the bullet view uses.
    /// </summary>
    public enum TrajectoryType
    {
        Line = (int)EBulletTrajectory.LINE,
        /// <summary>Homing: follows the target.</summary>
        Rocket = (int)EBulletTrajectory.HOMING_MISSILES,
        /// <summary>Falls from above the target.</summary>
        Plane = (int)EBulletTrajectory.NUKE_MISSLE,
        /// <summary>Mortar: arcs to where the target was.</summary>
        Mon = (int)EBulletTrajectory.MORTA,
        Grenade = (int)EBulletTrajectory.GRENATE,
    }
}
