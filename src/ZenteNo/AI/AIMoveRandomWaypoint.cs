/*
 * Sends the agent to randomly drawn waypoints and, once it is within WaypointRadius of one, turns
 * it toward that waypoint's LookAt object. The waypoints form one combined pool: if
 * GameObjectInfoElement is set, its waypoints take indices 0 to count-1 and this component's own
 * InfoElements follow. Every lookup maps a combined index back to the right list the same way.
 * _lastDrawnWaypoint is the only state shared between the draw and the lookups. OnEnable resets it
 * before the first draw, so FixedUpdate always sees a valid index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenteNo.AI
{
    public class AIMoveRandomWaypoint : AIMoveRand
    {
        public List<AIWaypoint> InfoElements;
        /// <summary>
        /// Combined-pool index of the current waypoint. It is -1 only between the reset in OnEnable
        /// and the first draw.
        /// </summary>
        private int _lastDrawnWaypoint;
        public AIWaypointList GameObjectInfoElement;
        
        public override void OnEnable()
        {
            base.OnEnable();
            // -1 can never be drawn, so the draw below always succeeds and writes a valid index
            // before any lookup uses it.
            _lastDrawnWaypoint = -1;
            _findedPath = true;
            SetWaypoint(out _destinationPoint);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            RotateLookAtObject();
        }
        
        public override bool IsInDestinationSpaceOrPoint()
        {
            // Arrival needs both the distance test and the path flag; being close alone is not
            // enough.
            return _agent.remainingDistance < WaypointRadius && _findedPath;
        }
        
        private void RotateLookAtObject()
        {
            // Rotation only happens near the waypoint and only when that waypoint has a LookAt
            // object.
            if (!GetElementCanLookAt(_lastDrawnWaypoint) ||
                (_agent.remainingDistance > WaypointRadius))
            {
                return;
            }
            Vector3 lookAtPosition = GetElementLookAt(_lastDrawnWaypoint);

            Quaternion lookAtRotation = Quaternion.LookRotation(lookAtPosition - GetComponent<Transform>().position);
            // Slerp with t = 5 × deltaTime closes a fixed share of the remaining angle each step.
            // For example, a 0.02 s step gives t = 0.1, so each step turns through 10% of the
            // angle still left.
            transform.rotation = Quaternion.Slerp(GetComponent<Transform>().rotation, lookAtRotation, 5f * Time.deltaTime);
        }
        
        #region Set waypoint
        public override bool OptionCanStand()
        {
            return GetElementCanStand(_lastDrawnWaypoint);
        }

        /// <summary>
        /// Draws an index in [0, count). If it repeats the last index, the call returns false with
        /// a zero vector and changes nothing, so the caller must draw again. With a single
        /// waypoint, every draw after the first returns false.
        /// </summary>
        public override bool SetWaypoint(out Vector3 result)
        {
            int drawnIndex = UnityEngine.Random.Range(0, GetAllElementsCount());
            if (drawnIndex == _lastDrawnWaypoint)
            {
                result = Vector3.zero;
                return false;
            }
            _lastDrawnWaypoint = drawnIndex;
            result = GetElementPosition(drawnIndex);
            SetSpeed();
            return true;
        }

        private int GetAllElementsCount()
        {
            if (GameObjectInfoElement == null)
            {
                return InfoElements.Count;
            }
            return (InfoElements.Count + GameObjectInfoElement.InfoElements.Count);
        }

        private Vector3 GetElementPosition(int index)
        {
            if (GameObjectInfoElement == null)
            {
                return (InfoElements[index].Position);
            }
            // Example: the list holds 3 waypoints and the component holds 2. Index 1 reads the
            // list, and index 4 reads InfoElements[4 - 3] = InfoElements[1].
            return (index < GameObjectInfoElement.InfoElements.Count) ? 
                (GameObjectInfoElement.InfoElements[index].Position) : 
                (InfoElements[GetNewIndex(index)].Position);
        }

        private Vector3 GetElementLookAt(int index)
        {
            if (GameObjectInfoElement == null)
            {
                return InfoElements[index].LookAt.GetComponent<Transform>().position;
            }
            return (index < GameObjectInfoElement.InfoElements.Count) ? 
                (GameObjectInfoElement.InfoElements[index].LookAt.GetComponent<Transform>().position) : 
                (InfoElements[GetNewIndex(index)].LookAt.GetComponent<Transform>().position);
        }

        /// <summary>
        /// Only meaningful when GameObjectInfoElement is set and the index is at least its count.
        /// The callers check both before calling.
        /// </summary>
        private int GetNewIndex(int index)
        {
            return (index - GameObjectInfoElement.InfoElements.Count);
        }

        private bool GetElementCanStand(int index)
        {
            if (GameObjectInfoElement == null)
            {
                return (InfoElements[index].CanStand);
            }
            return (index < GameObjectInfoElement.InfoElements.Count) ? 
                (GameObjectInfoElement.InfoElements[index].CanStand) : 
                (InfoElements[GetNewIndex(index)].CanStand);
        }

        /// <summary>
        /// A waypoint with no LookAt object skips the facing rotation entirely.
        /// </summary>
        private bool GetElementCanLookAt(int index)
        {
            if (GameObjectInfoElement == null)
            {
                return InfoElements[index].LookAt != null;
            }
            if (index < GameObjectInfoElement.InfoElements.Count)
            {
                return GameObjectInfoElement.InfoElements[index].LookAt != null;
            }
            return InfoElements[GetNewIndex(index)].LookAt != null;
        }
        #endregion
    }
}
