/*
 * Serializable data for one path waypoint: its position, stand time and stand animation, action
 * animation, and speed override.
 */
using System;
using UnityEngine;

namespace ZenteNo.AI
{
    [Serializable]
    public class AIMovePathElement
    {
        public float Time;
        public string AnimationStand;
        public bool CanStand;
        public Vector3 Position;
        public string AnimationAction;
        public bool DefaultAction = true;
        public bool IsDefaultSpeed = true;
        public float Speed = 2f;

        /// <summary>
        /// True only for an element with default-like values; Time, Speed and the animation names
        /// are not checked.
        /// </summary>
        public bool IsEmpty()
        {
            return Position == Vector3.zero && !CanStand && DefaultAction && IsDefaultSpeed;
        }

        public void Clear()
        {
            DefaultAction = true;
            Time = 0;
            Speed = 2.5f;
            Position = Vector3.zero;
        }
    }
}
