using System.Collections.Generic;
using UnityEngine;

namespace ZenteNo.AI
{
    /// <summary>
    /// Walks InfoElements in order. _lastDrawnWaypoint is the element targeted or just reached, and
    /// wait time, stand option and speed are all read from it.
    /// </summary>
    public class AIMovePath : AIMove
    {
        /// <summary>
        /// Enum EndPath.
        /// </summary>
        public enum EndPath
        {
            GoToTheBeginningAndRestart,
            ComeBackAndRestart,
            Nothing
        }

        public List<AIMovePathElement> InfoElements;
        public string DefaultAnimation;
        public string DefaultStandAnimation;
        public EndPath EndOfPathOption;

        int _direction;
        /// <summary>
        /// Inicjuje wykonywanie następujących komponentów.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();

            _direction = 1;
            // Starts at -1 so the first advance lands on element 0.
            _lastDrawnWaypoint = -1;

            // Set before any path exists, so arrival at the first element can count as soon as the
            // walker is in range.
            _findedPath = true;

            // Sends the first destination now. base.OnEnable left _findPointAccepted false, so
            // FixedUpdate waits for arrival.
            SetNextWaypoint();
        }

        /// <summary>
        /// FixedLocked.
        /// </summary>
        public override void FixedLocked()
        {
            if (!StayMoreThan30Sec()) {
                return;
            }

            Debug.Log("(Path)TA POSTAC ZABLOKOWALA SIE NA 30 SEKUND: " + this.name);
        }


        int _lastDrawnWaypoint;

        /// <summary>
        /// Sets the waypoint.
        /// </summary>
        /// <param name="result">Result.</param>
        public override bool SetWaypoint(out Vector3 result)
        {
            // The index advances before it is read, and SetSpeed runs after, so the speed belongs
            // to the element now targeted.
            FindIndexElement();

            result = InfoElements[_lastDrawnWaypoint].Position;

            SetSpeed();

            return true;
        }

        /// <summary>
        /// Sets the wait time.
        /// </summary>
        public override void SetWaitTime()
        {
            // Runs after arrival and before the next advance, so the wait comes from the reached
            // element.
            _waitTime = InfoElements[_lastDrawnWaypoint].Time;
        }

        /// <summary>
        /// Options the can stand.
        /// </summary>
        /// <returns><c>true</c>, if can stand was optioned, <c>false</c> otherwise.</returns>
        public override bool OptionCanStand()
        {
            return InfoElements[_lastDrawnWaypoint].CanStand;
        }

        /// <summary>
        /// Plays the stand animation.
        /// </summary>
        public override void PlayStandAnimation()
        {
            if (_lastDrawnWaypoint == -1)
                _playerAnimation.Play(DefaultStandAnimation);

            if (InfoElements[_lastDrawnWaypoint].CanStand)
                _playerAnimation.Play(InfoElements[_lastDrawnWaypoint].AnimationStand);
            else {
                _playerAnimation.Play(DefaultStandAnimation);
            }
        }

        /// <summary>
        /// Finds the next element index.
        /// </summary>
        private void FindIndexElement()
        {
            switch (EndOfPathOption)
            {
                case EndPath.GoToTheBeginningAndRestart: OptionGoToTheBeginningAndRestart(); break;
                case EndPath.ComeBackAndRestart: OptionComeBackAndRestart(); break;
                case EndPath.Nothing: OptionNothing(); break;
            }
        }

        /// <summary>
        /// Moves to the next element, restarting from the first one after the last.
        /// </summary>
        private void OptionGoToTheBeginningAndRestart()
        {
            // Wraps after the last element: with 3 elements the order is 0, 1, 2, 0, 1.
            if (_lastDrawnWaypoint == (InfoElements.Count - 1))
                _lastDrawnWaypoint = -1;
            _lastDrawnWaypoint++;
        }

        /// <summary>
        /// Moves to the next element, turning back at either end of the path.
        /// </summary>
        private void OptionComeBackAndRestart()
        {
            // Direction flips at either end before stepping: with 3 elements the order is 0, 1, 2,
            // 1, 0, 1.
            if (_direction == 1 && _lastDrawnWaypoint == (InfoElements.Count - 1))
                _direction = -1;
            if (_direction == -1 && _lastDrawnWaypoint == 0)
                _direction = 1;

            _lastDrawnWaypoint += _direction;
        }

        /// <summary>
        /// Moves to the next element, stopping at the end of the path.
        /// </summary>
        private void OptionNothing()
        {
            // The index stays on the last element, and disabling stops FixedUpdate. Re-enabling
            // runs OnEnable, which starts again from element 0.
            if (_lastDrawnWaypoint == (InfoElements.Count - 1))
            {
                _agent.Stop();
                this.enabled = false;
            }
            else
            {
                _lastDrawnWaypoint++;
            }
        }

        /// <summary>
        /// Sets the speed.
        /// </summary>
        public override void SetSpeed()
        {
            _agent.speed = InfoElements[_lastDrawnWaypoint].IsDefaultSpeed ? DefaultSpeed : InfoElements[_lastDrawnWaypoint].Speed;
        }

        /// <summary>
        /// Plays the animation action.
        /// </summary>
        public override void PlayAnimationAction()
        {
            _playerAnimation.Play(InfoElements[_lastDrawnWaypoint].DefaultAction ? DefaultAnimation : InfoElements[_lastDrawnWaypoint].AnimationAction);
        }
    }
}
