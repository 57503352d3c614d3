/*
 * Serializable waypoint data. IsEmpty treats a waypoint at the origin with CanStand off as unset.
 */
using UnityEngine;

namespace ZenteNo.AI
{
    [System.Serializable]
    public class AIWaypoint
    {
        public bool CanStand;
        public Vector3 Position;
        public GameObject LookAt;

        public bool IsEmpty()
        {
            return (Position == Vector3.zero) && !CanStand;
        }
    }
}
