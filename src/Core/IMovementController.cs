using UnityEngine;

namespace Core
{
    /// <summary>
    /// What the views and weapons read of a mech's movement, local or remote.
    /// </summary>
    public interface IMovementController
    {
        Vector3 CurrSpeed { get; }
        bool IsGrounded { get; }
        bool FlyMode { get; set; }
        bool NetworkProblems { get; }
        /// <summary>The last normalized move request, 0..1.</summary>
        float OldRequestMove { get; }
        void SetParachuteMode(bool enable);
        void FixedUpdate();
    }
}
