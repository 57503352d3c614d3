/*
 * Drives an on-screen joystick. Pointer events on this RectTransform store the pointer position.
 * That position becomes a per-axis offset from the centre of the allowed area, clamped to [-1, 1]
 * and scaled by a smoothing factor. The result is exposed as JoystickPosition and also moves the
 * knob RectTransform by up to half the spare space on each axis. Press and release tween the
 * smoothing factor to 1 or 0 over half a second with LeanTween, and each tween step recomputes the
 * position, so the knob eases out and back. Start must run first to build the area and the move
 * limits.
 */
using ZenteNo.Core;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenteNo.UI
{
    [RequireComponent(typeof(RectTransform))]
    [AddComponentMenu("UI/Joystick")]
    [DisallowMultipleComponent]
    public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        /// <summary>
        /// Knob moved inside this object's rect; its size is subtracted from the background's on
        /// both axes to get the area and the travel.
        /// </summary>
        public RectTransform JoystickRectTransform;
        public Vector2 JoystickPosition => _joystickPosition;
        private RectTransform _rectTransform;
        private Vector2 _joystickPosition = new Vector2(0, 0);
        private Rect _positionRect;
        private Vector2 _pointerPosition;
        private Vector2 _maxJoystickMove;
        private float _movementSmoother = 0f;

        /// <summary>
        /// See base Unity documentation
        /// </summary>
        private void Start()
        {
            _rectTransform = (RectTransform) transform;

            CalculatePositionRect();
            CalculateMaxJoystickMove();
        }

        /// <summary>
        /// It calculates position rectangle
        /// </summary>
        private void CalculatePositionRect()
        {
            float offsetWidth = JoystickRectTransform.sizeDelta.x * _rectTransform.lossyScale.x;
            float offsetHeight = JoystickRectTransform.sizeDelta.y * _rectTransform.lossyScale.y;

            // Area the knob centre may cover, in scaled units: background size minus knob size.
            // The offset terms keep it centred on the background for any pivot. For example, width
            // 200, knob 50, scale 1, pivot 0.5 and position x 300 give width 150 and x 225, centre
            // 300.
            _positionRect = new Rect
            {
                width = _rectTransform.sizeDelta.x * _rectTransform.lossyScale.x - offsetWidth,
                height = _rectTransform.sizeDelta.y * _rectTransform.lossyScale.y - offsetHeight
            };

            _positionRect.x = _rectTransform.position.x - (_rectTransform.pivot.x * _positionRect.width) +
                              (offsetWidth * (.5f - _rectTransform.pivot.x));
            _positionRect.y = _rectTransform.position.y - (_rectTransform.pivot.y * _positionRect.height) +
                              (offsetHeight * (.5f - _rectTransform.pivot.y));
        }

        /// <summary>
        /// It calculates max pointer move
        /// </summary>
        private void CalculateMaxJoystickMove()
        {
            // Unscaled travel per axis, applied through anchoredPosition; with background 200 and
            // knob 50 the knob can move 75 each way.
            _maxJoystickMove = new Vector2
            {
                x = (_rectTransform.sizeDelta.x - JoystickRectTransform.sizeDelta.x) / 2,
                y = (_rectTransform.sizeDelta.y - JoystickRectTransform.sizeDelta.y) / 2
            };
        }

        /// <summary>
        /// It moves joystick.
        /// </summary>
        private void MoveJoystick()
        {
            Vector2 movePosition = new Vector2();

            movePosition.x = JoystickPosition.x * _maxJoystickMove.x;
            movePosition.y = JoystickPosition.y * _maxJoystickMove.y;

            JoystickRectTransform.anchoredPosition = movePosition;
        }

        /// <summary>
        /// It calculates position of joystick.
        /// </summary>
        private void CalculateJoystickPosition()
        {
            // Each axis is clamped separately, so the reachable region is a square and diagonals
            // can reach (1, 1); a pointer 75 right of centre with half-width 75 gives x = 1.
            _joystickPosition.x = (_pointerPosition.x - _positionRect.center.x) / (_positionRect.width / 2);
            _joystickPosition.x = LimitJoystickPosition(_joystickPosition.x) * _movementSmoother;

            _joystickPosition.y = (_pointerPosition.y - _positionRect.center.y) / (_positionRect.height / 2);
            _joystickPosition.y = LimitJoystickPosition(_joystickPosition.y) * _movementSmoother;
        }

        /// <summary>
        /// Limits position of joystick | range[-1;1]
        /// </summary>
        /// <param name="value">position of joystick</param>
        /// <returns> limited posiion of joystick </returns>
        private float LimitJoystickPosition(float value)
        {
            if(value > 1)
                return 1;
            else if(value < -1)
                return -1;
            else
                return value;
        }

        /// <summary>
        /// See base Unity documentation.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            _pointerPosition = eventData.position;
            // Cancelling first stops a running release tween from also writing the smoothing
            // factor, and starting from its current value keeps the knob from jumping.
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, JoystickSmoother, _movementSmoother, 1f, .5f)
                .setEase(LeanTweenType.easeOutCubic);
        }

        /// <summary>
        /// See base Unity documentation.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            _pointerPosition = eventData.position;
            CalculateJoystickPosition();
            MoveJoystick();
        }

        /// <summary>
        /// It smooth movemnt of joystick
        /// </summary>
        /// <param name="value">Smoothing speed</param>
        private void JoystickSmoother(float value)
        {
            _movementSmoother = value;
            CalculateJoystickPosition();
            MoveJoystick();
        }

        /// <summary>
        /// See base Unity documentation.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            _pointerPosition = eventData.position;
            LeanTween.cancel(gameObject);
            // The pointer stays at the release point, so as the factor falls to 0 the knob slides
            // back to centre along its last direction.
            LeanTween.value(gameObject, JoystickSmoother, _movementSmoother, 0f, .5f)
                .setEase(LeanTweenType.easeOutCubic);
        }
    }
}
