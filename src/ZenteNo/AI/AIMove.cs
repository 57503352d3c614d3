using System.Collections;
using UnityEngine;

namespace ZenteNo.AI
{
    /// <summary>
    /// Base for walkers. FixedUpdate alternates between waiting to arrive and deciding whether to
    /// stand or pick the next point. Subclasses supply the points, wait times and animations.
    /// RequireComponent makes the GetComponent calls in OnEnable find an agent and an Animation.
    /// </summary>
    [RequireComponent(typeof(NavMeshAgent)), DisallowMultipleComponent, RequireComponent(typeof(Animation))]
    public abstract class AIMove : MonoBehaviour
    {
        public NavMeshAgent _agent;
        public Animation _playerAnimation;

        public float WaypointRadius = 1f;
        public float DefaultSpeed = 1f;

        public float _waitTime = 0;
        public bool _wasStand;
        public bool _isStand;

        public bool _findPointAccepted = false;

        public Vector3 _destinationPoint;
        public bool _findedPath;

        private bool _isLocked;

        public bool _freezeLocked = false;

        private Vector3 _lastPositionDebug = Vector3.zero;
        float _stayTime = 30f;

        private bool _animationLocked;

        private bool _animationMode;

        /// <summary>
        /// Inicjuje wykonywanie następujących komponentów.
        /// </summary>
        public virtual void OnEnable()
        {
            _agent = GetComponent<NavMeshAgent>();
            // Clears any path kept from before, so arrival is judged only against a destination
            // set after enabling.
            _agent.ResetPath();
            _playerAnimation = GetComponent<Animation>();

            _agent.speed = DefaultSpeed;
            _wasStand = false;
            _isStand = false;
            _findPointAccepted = false;

            _findedPath = false;

            _animationLocked = false;
            _animationMode = false;
            
            // _animationMode was just cleared, so this always plays the stand animation on enable.
            UpdateStandAnimationController();
            
            // Movement is checked every 0.2 s rather than every frame. A loop left from an
            // earlier enable is stopped first.
            StopAllCoroutines();
            StartCoroutine(AnimationController());
        }

        /// <summary>
        /// Waits for the destination, then stands or goes on.
        /// </summary>
        public virtual void FixedUpdate()
        {
            // False while walking to a destination. It turns true on arrival or when the path
            // fails. StandOrGo sets it false again once a new destination is sent.
            if (!_findPointAccepted)
            {
                _findPointAccepted = CheckRemainingDistance();
                return;
            }

            StandOrGo();
        }

        /// <summary>
        /// FixedLocked.
        /// </summary>
        public abstract void FixedLocked();

        /// <summary>
        /// SetWaitTime.
        /// </summary>
        public abstract void SetWaitTime();

        /// <summary>
        /// OptionCanStand.
        /// </summary>
        /// <returns></returns>
        public abstract bool OptionCanStand();

        /// <summary>
        /// PlayAnimationAction.
        /// </summary>
        public abstract void PlayAnimationAction();

        /// <summary>
        /// Switches between move and stand animations.
        /// </summary>
        /// <returns></returns>
        private IEnumerator AnimationController()
        {
            while (true)
            {
                if (IsMovable())
                {
                    UpdateMoveAnimationController();
                }
                else
                {
                    UpdateStandAnimationController();
                }

                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// Update Stand Animation Controller.
        /// </summary>
        private void UpdateStandAnimationController()
        {
            // True means the stand animation is current. Animations are only replayed on a change,
            // so the 0.2 s poll does not restart them.
            if (_animationMode) {
                return;
            }
            
            _animationMode = true;
            
            PlayStandAnimation();
        }

        /// <summary>
        /// Update Move Animation Controller.
        /// </summary>
        private void UpdateMoveAnimationController()
        {
            // The reference position is refreshed only while moving. While standing, drift keeps
            // adding up from the last moving sample until it passes the threshold.
            _lastPosition = this.GetComponent<Transform>().position;

            if (!_animationMode) {
                return;
            }

            _animationMode = false;

            PlayAnimationAction();
        }

        /// <summary>
        /// SetWaypoint.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public abstract bool SetWaypoint(out Vector3 result);

        /// <summary>
        /// PlayStandAnimation.
        /// </summary>
        public abstract void PlayStandAnimation();

        /// <summary>
        /// Is Movable.
        /// </summary>
        public bool IsMovable()
        {
            // Displacement since the last moving sample, divided by the current frame's delta
            // time; above 0.2 counts as moving.
            return ((this.GetComponent<Transform>().position - _lastPosition).magnitude / Time.deltaTime) > 0.2;
        }

        Vector3 _lastPosition = Vector3.zero;

        /// <summary>
        /// Stay More Than 30 Sec.
        /// </summary>
        public bool StayMoreThan30Sec()
        {
            // The timer counts down only while the walker stays within 0.1 of the recorded
            // position. Any larger move restarts the 30 s and records the new spot. Returns true
            // once per 30 s spent still, then rearms.
            if (_stayTime <= 0) {
                _stayTime = 30f;
                return true;
            }

            if (Vector3.Distance(this.GetComponent<Transform>().position, _lastPositionDebug) < 0.1) {
                _stayTime -= Time.deltaTime;

                return false;
            }

            _stayTime = 30f;
            _lastPositionDebug = this.GetComponent<Transform>().position;

            return false;
        }

        /// <summary>
        /// Stand or go.
        /// </summary>
        public void StandOrGo()
        {
            // Standing is decided once per arrival; the check is skipped while a stand is in
            // progress.
            if (!_isStand)
                _isStand = RandomStayOrGo();

            if (_isStand)
            {
                StandAndPlayAnimation();
            }
            else
            {
                // False when a destination was sent, which resumes arrival polling. True when no
                // point was found, so the next tick tries again.
                _findPointAccepted = SetNextWaypoint();
                return;
            }
        }

        /// <summary>
        /// Decides whether to stand and sets the wait time.
        /// </summary>
        public bool RandomStayOrGo()
        {
            // _wasStand stops a second stand at the point just left. It is cleared only when a new
            // destination is set.
            if (_wasStand || !OptionCanStand())
                return false;

            SetWaitTime();

            return true;
        }

        /// <summary>
        /// Stand and play animation.
        /// </summary>
        public void StandAndPlayAnimation()
        {
            _waitTime -= Time.deltaTime;

            // Stop is repeated on every tick of the wait; Resume runs only once the wait reaches
            // zero or below.
            _agent.Stop();

            if (_waitTime > 0)
                return;

            _isStand = false;
            _wasStand = true;

            _agent.Resume();
        }

        /// <summary>
        /// Sets the next waypoint.
        /// </summary>
        public bool SetNextWaypoint()
        {
            // A failed pick returns true, leaving _findPointAccepted set and both the destination
            // and _wasStand unchanged.
            if (!SetWaypoint(out _destinationPoint)) {
                return true;
            }

            _agent.SetDestination(_destinationPoint);

            _wasStand = false;

            return false;
        }

        /// <summary>
        /// Checks the remaining distance.
        /// </summary>
        public bool CheckRemainingDistance()
        {
            // Latches once the agent has a path, so arrival is not counted before pathing has
            // produced one.
            if (_agent.hasPath)
                _findedPath = true;

            // An invalid status is accepted by the check below even while pending; a partial one
            // only once pending is over. Either way the walker moves on instead of waiting.
            if (_agent.pathStatus == NavMeshPathStatus.PathInvalid || _agent.pathStatus == NavMeshPathStatus.PathPartial) {
                if (!_agent.pathPending) {
                    _findedPath = false;
                    return true;
                }
            }

            if (!IsInDestinationSpaceOrPoint() && _agent.pathStatus != NavMeshPathStatus.PathInvalid)
            {
                return false;
            }

            _findedPath = false;

            return true;
        }

        /// <summary>
        /// Determines whether this instance is in destination space or point.
        /// </summary>
        /// <returns><c>true</c> if this instance is in destination space or point; otherwise, <c>false</c>.</returns>
        public virtual bool IsInDestinationSpaceOrPoint()
        {
            var position = this.GetComponent<Transform>().position;

            // Distance uses x and z only. Stand points must be reached closely: with agent radius
            // 0.5 the limit is 0.6 there, against 1.5 for a WaypointRadius of 1.
            if (OptionCanStand()) {
                return Vector2.Distance(new Vector2(position.x, position.z),
                           new Vector2(_destinationPoint.x, _destinationPoint.z)) <
                       (0.1 + _agent.radius) && _findedPath;
            }

            return Vector2.Distance(new Vector2(position.x, position.z),
                       new Vector2(_destinationPoint.x, _destinationPoint.z)) < (WaypointRadius + _agent.radius) &&
                   _findedPath;
        }

        /// <summary>
        /// Sets the speed.
        /// </summary>
        public virtual void SetSpeed()
        {
            _agent.speed = DefaultSpeed;
        }
    }
}
