/*
 * Component holding a waypoint list that AIMoveRandomWaypoint draws from before its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenteNo.AI
{
    [DisallowMultipleComponent]
    public class AIWaypointList : MonoBehaviour
    {
        public List<AIWaypoint> InfoElements;
    }
}
