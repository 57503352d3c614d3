/*
 * Owns the active camera rotator, picked by ApplicationData.CameraRotator and created by
 * reflection from CameraRotatorInfo. Start subscribes to DataChanged and builds the first rotator;
 * later data changes or the CameraControllerType setter rebuild it. Every frame, Update is
 * forwarded to the rotator. Pointer input arrives through the public OnPointer methods and is
 * re-raised as events that rotators such as the swipe one subscribe to.
 */
using ZenteNo.UI;
using ZenteNo.Core;
using UnityEngine;
using UnityEngine.Events;

namespace ZenteNo.CameraRotator
{
    [DisallowMultipleComponent]
    public class CameraRotatorController : MonoBehaviour
    {
        /// <summary>
        /// Only a starting value: Start overwrites it with the type stored in ApplicationData.
        /// </summary>
        [SerializeField]
        private CameraRotatorType _cameraRotatorType;
        private ICameraRotator _cameraRotator;
        private ApplicationData _applicationData;
        private bool _started;

        public Camera PlayerCamera;
        public Joystick CameraJoystick;
        public float CameraSpeed = 5;
        public float CompassCalibrationInterval = 10.0f;
        public float CompassCalibrationAnimationTime = 5.0f;
        public LeanTweenType CompassCalibrationAnimationType = LeanTweenType.easeInOutCubic;

        public event UnityAction PointerDownTrigger;
        public event UnityAction DragTrigger;
        public event UnityAction PointerUpTrigger;
        
        public CameraRotatorType CameraControllerType
        {
            get
            {
                return _cameraRotatorType;
            }
            set
            {
                // Assigning the same type does nothing. Otherwise the value is stored in
                // ApplicationData, which drives the choice, and the handler builds its rotator.
                if (value == _cameraRotatorType)
                {
                    return;
                }
                ApplicationData.Instance.CameraRotator = value;
                CameraRotatorTypeChanged();
            }
        }
        
        private void Start()
        {
            _applicationData = ApplicationData.Instance;
            _applicationData.DataChanged += CameraRotatorTypeChanged;
            CameraRotatorTypeChanged();
        }

        private void CameraRotatorTypeChanged()
        {
            // The _started flag forces a build on the first call even when the stored type equals
            // the serialized one. After that, an unchanged type is ignored.
            if ((_applicationData.CameraRotator == _cameraRotatorType) &&
                _started)
            {
                return;
            }
            _cameraRotatorType = _applicationData.CameraRotator;
            _started = true;
            // The joystick is hidden before every rebuild, so only a rotator that turns it on
            // again in Initialize shows it.
            CameraJoystick.gameObject.SetActive(false);
            if (_cameraRotator != null)
            {
                // The old rotator is removed first so it can release its subscriptions, sensors or
                // helper objects before the new one takes over.
                _cameraRotator.Remove();
            }
            System.Type type = CameraRotatorInfo.GetClass(_cameraRotatorType);
            _cameraRotator = (ICameraRotator)System.Activator.CreateInstance(type);
            _cameraRotator.Initialize(this);
        }

        private void Update()
        {
            _cameraRotator.Update();
        }

        public void OnPointerDown()
        {
            // Each OnPointer method raises its event only when something is subscribed.
            if (PointerDownTrigger != null)
            {
                PointerDownTrigger();
            }
        }

        public void OnDrag()
        {
            if (DragTrigger != null)
            {
                DragTrigger();
            }
        }

        public void OnPointerUp()
        {
            if (PointerUpTrigger != null)
            {
                PointerUpTrigger();
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes so the shared ApplicationData no longer calls into this destroyed
            // controller, then releases the rotator.
            _applicationData.DataChanged -= CameraRotatorTypeChanged;
            _cameraRotator.Remove();
        }
    }
}
