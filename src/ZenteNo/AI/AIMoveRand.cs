/*
 * Base for random wanderers: the stand time is drawn between two bounds, and one fixed clip plays
 * for moving and one for standing.
 */
using UnityEngine;

namespace ZenteNo.AI
{
    public abstract class AIMoveRand : AIMove
    {
        public string MoveAnimation;
        public string StandAnimation;

        public float RangeTimeStandStart;
        public float RangeTimeStandEnd;

        public override void SetWaitTime()
        {
            _waitTime = Random.Range(RangeTimeStandStart, RangeTimeStandEnd);
        }

        public override void PlayStandAnimation()
        {
            _playerAnimation.Play(StandAnimation);
        }

        public override void PlayAnimationAction()
        {
            _playerAnimation.Play(MoveAnimation);
        }

        public override void FixedLocked()
        {
            // Logs only after about 30 seconds spent within 0.1 units of one spot.
            if (!StayMoreThan30Sec()) {
                return;
            }

            Debug.Log("(Rand)POSTAC STALA DLUZEJ NIZ 30 sekund: " + this.name);
        }


    }
}
