/*
 * Rotates the camera from pointer drags raised by the controller, then coasts with a fling after
 * release. A drag turns the camera by the pointer movement since the last drag, scaled to screen
 * size. While pressed, Update samples the pointer each frame. On release, the difference between
 * that sample and the current position, times 5, becomes the fling distance. LeanTween then eases
 * a value from zero to that distance over 1 s, and Swipe turns the camera by each step's increase.
 * A helper GameObject serves as the tween target so a new press can cancel the fling; Remove
 * destroys it and unsubscribes.
 */
using System;
using UnityEngine;

namespace ZenteNo.CameraRotator
{
    public class SwipeCameraRotator : ICameraRotator
    {
        private CameraRotatorController _cameraController;
        private Camera _camera;
        private GameObject _gameObject;
        private Vector3 _prevPoint;
        private Vector3 _swipePrevPoint;
        /// <summary>
        /// Screen size is captured once in Initialize, so later resolution changes are not
        /// reflected in the drag scaling.
        /// </summary>
        private Vector3 _screen;
        private float _speed;
        private bool _pointerDown;
        private bool _initialize;
        /// <summary>
        /// Touch index followed during the gesture: 0 when one touch was down at press, 1 when more
        /// were.
        /// </summary>
        private int _fingerNumber;
        
        public void Initialize(CameraRotatorController cameraController)
        {
            _initialize = true;
            _screen = new Vector3(Screen.width, Screen.height);
            _gameObject = new GameObject("SwipeCameraRotatorAnimatotion");
            _camera = cameraController.PlayerCamera;
            _speed = cameraController.CameraSpeed;
            _cameraController = cameraController;
            _cameraController.PointerDownTrigger += OnPointerDown;
            _cameraController.DragTrigger += OnDrag;
            _cameraController.PointerUpTrigger += OnPointerUp;
        }

        public void Update()
        {
            if (!_pointerDown)
            {
                return;
            }
            _swipePrevPoint = GetPointerPosition();
        }

        public void Remove()
        {
            CheckInitialize();
            _cameraController.PointerDownTrigger -= OnPointerDown;
            _cameraController.DragTrigger -= OnDrag;
            _cameraController.PointerUpTrigger -= OnPointerUp;
            UnityEngine.Object.Destroy(_gameObject);
        }

        private void CheckInitialize()
        {
            if (!_initialize)
            {
                throw (new Exception("This class must be initialized first. Use Initialize(CameraRotatorController) method."));
            }
        }

        private Vector3 GetPointerPosition()
        {
            // One touch uses that touch, several touches use the remembered finger, and no touches
            // fall back to the mouse position.
            if (Input.touchCount == 1)
            {
                return Input.touches[0].position;
            }
            if (Input.touchCount > 1)
            {
                return Input.touches[_fingerNumber].position;
            }
            return Input.mousePosition;
        }

        private void OnPointerDown()
        {
            if (_pointerDown)
            {
                return;
            }
            // true converts to 1, so a press arriving with two or more touches follows the second
            // touch.
            _fingerNumber = Convert.ToInt32(Input.touchCount > 1);
            // Stops any fling still running so it does not fight the new drag.
            LeanTween.cancel(_gameObject);
            _pointerDown = true;
            _swipePrevPoint = _prevPoint = GetPointerPosition();
        }
        
        private void OnDrag()
        {
            if (!_pointerDown)
            {
                return;
            }
            Vector3 pointerPosition = GetPointerPosition();
            // Previous minus current: dragging 100 px right on a 1000 px wide screen at speed 5
            // gives x = -100, so yaw = -0.5°.
            RotateCamera(_prevPoint - pointerPosition);
            _prevPoint = pointerPosition;
        }


        private void RotateCamera(Vector3 distance)
        {
            Vector3 rotateVector = Vector3.zero;
            rotateVector.x = -distance.y / _screen.y * _speed;
            rotateVector.y = distance.x / _screen.x * _speed;
            
            _camera.transform.Rotate(rotateVector);
            // The same clamp as the joystick rotator: pitch limited to about ±85° and roll zeroed.
            _camera.transform.eulerAngles = LimitAngles(_camera.transform.eulerAngles);
        }
        
        private Vector3 LimitAngles(Vector3 value)
        {
            Vector3 result = Vector3.zero;
            result.x = LimitAngle(value.x, -85.0f, 85.0f);
            result.y = value.y;
            return (result);
        }
        
        private float LimitAngle(float value, float min, float max)
        {
            if (((value >= 0.0f) && (value < max)) ||
               ((value >= 360.0f + min) && (value < 360.0f)))
            {
                return (value);
            }
            return ((value < 180.0f) ? max : (360.0f + min));
        }
        
        private void OnPointerUp()
        {
            if (!_pointerDown)
            {
                return;
            }
            _pointerDown = false;
            // _swipePrevPoint holds the pointer as sampled by Update, so this measures the
            // last-frame movement. A release without recent movement gives zero and no fling.
            Vector3 flingDistance = (_swipePrevPoint - GetPointerPosition()) * 5.0f;
            if (flingDistance.Equals(Vector3.zero))
            {
                return;
            }
            // Reset because Swipe uses _swipePrevPoint as the tween's previous value, and the
            // tween starts at zero.
            _swipePrevPoint = Vector3.zero;
            LeanTween.value(_gameObject, Swipe, Vector3.zero, flingDistance, 1.0f).setEase(LeanTweenType.easeOutCubic);
        }

        private void Swipe(Vector3 value)
        {
            // The successive deltas sum to flingDistance, so the whole fling turns the camera as a
            // drag of that size would.
            Vector3 delta = value - _swipePrevPoint;
            _swipePrevPoint = value;
            RotateCamera(delta);
        }
    }
}
