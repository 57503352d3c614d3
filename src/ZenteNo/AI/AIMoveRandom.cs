using UnityEngine;

namespace ZenteNo.AI
{
    /// <summary>
    /// AIMove random.
    /// </summary>
    public class AIMoveRandom : AIMoveRand
    {
        public Vector3 StartPosition;
        public float RadiusCenter;
        public int RarityStand;
        public bool MovableRange;

        bool _canStand;

        /// <summary>
        /// Inicjuje wykonywanie następujących komponentów.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();

            // Standing is allowed only with a non-empty wait range; equal or reversed bounds turn
            // it off.
            _canStand = RangeTimeStandEnd > RangeTimeStandStart;

            // Skips arrival polling, so the first tick stands or picks a point at once.
            _findPointAccepted = true;
        }

        /// <summary>
        /// Waits for the destination, then stands or goes on.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        /// <summary>
        /// Options the can stand.
        /// </summary>
        /// <returns>The can stand.</returns>
        public override bool OptionCanStand()
        {
            return _canStand;
        }

        /// <summary>
        /// Sets the waypoint.
        /// </summary>
        /// <param name="result">Destination point.</param>
        public override bool SetWaypoint(out Vector3 result)
        {
            // Makes up to 30 tries. Each takes a random point within RadiusCenter of
            // StartPosition, height included, and snaps it to the navmesh within 1 unit. If all
            // miss, the false result leaves _findPointAccepted set and the next tick tries again.
            for (int i = 0; i < 30; i++) {
                Vector3 randomDirection = StartPosition + Random.insideUnitSphere * RadiusCenter;
                NavMeshHit hit;
                if (!NavMesh.SamplePosition(randomDirection, out hit, 1.0f, NavMesh.AllAreas)) {
                    continue;
                }

                result = hit.position;

                return true;
            }

            result = Vector3.zero;
            return false;
        }
    }
}
