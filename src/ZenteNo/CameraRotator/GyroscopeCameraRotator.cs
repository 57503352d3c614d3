/*
 * Drives the camera orientation from the device gyroscope. It re-orients the raw attitude each
 * frame and adds the compass correction. Initialize must run first, since Update and Remove throw
 * otherwise. While in use, the screen is kept awake and the gyroscope runs; Remove restores the
 * sleep setting and stops both.
 */
using ZenteNo.Core;
using ZenteNo.Movement;
using System;
using UnityEngine;

namespace ZenteNo.CameraRotator
{
    public class GyroscopeCameraRotator : ICameraRotator
    {
        private SensorsManager _sensors;
        private Camera _camera;
        private CompassCorrection _compass;
        private CameraRotatorController _controller;
        private float _compassTime;
        private bool _initialize;

        public void Initialize(CameraRotatorController cameraController)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep; 
            _camera = cameraController.PlayerCamera;
            _compass = CompassCorrection.Instance;
            _compass.PlayerCamera = _camera;
            _controller = cameraController;

            _sensors = SensorsManager.Instance;
            _sensors.StartGyroscope();
            _initialize = true;
        }

        public void Update()
        {
            CheckInitialize();
            if (!_sensors.SupportsGyroscope())
            {
                return;
            }
            // Runs every frame, so the compass yaw offset applies immediately once
            // CompassCorrection changes it.
            CalibrateGyroscope();
            CheckCompass();
            // In automatic movement, while the compass runs and reads, the view is turned to its north
            // once every interval.
            if (ApplicationData.Instance.Movement == MovementType.Automatic && _sensors.IsCompassStarted() &&
                _sensors.IsCompassActive() && (_compassTime += Time.deltaTime) >= _controller.CompassCalibrationInterval)
            {
                // The += sits last in the condition, so it only runs when the earlier checks pass.
                // Time outside automatic mode with an active compass does not count. With a 10 s
                // interval, the correction runs after each 10 s of such time.
                _compassTime = 0;
                _compass.CorrectAngle();
            }
        }

        private void CalibrateGyroscope()
        {
            // Rotate order matters: the self-space and world-space turns do not commute. The yaw
            // from the compass is applied last, around world up.
            _camera.transform.rotation = _sensors.GetGyroscopeData();
            _camera.transform.Rotate(0.0f, 0.0f, 180.0f, Space.Self);
            _camera.transform.Rotate(90.0f, 180.0f, 0.0f, Space.World);
            _camera.transform.Rotate(0.0f, _compass.Correction, 0.0f, Space.World);
        }

        private void CheckCompass()
        {
            // Called every frame, so switching the movement type turns compass correction on or
            // off within one frame.
            if (ApplicationData.Instance.Movement == MovementType.Automatic)
            {
                _compass.PlayerCamera = _camera;
                _compass.Activate();
            }
            else
            {
                _compass.Deactivate();
            }
        }
        
        public void Remove()
        {
            CheckInitialize();
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            _sensors.StopGyroscope();
            _compass.Deactivate();
        }

        private void CheckInitialize()
        {
            if (!_initialize)
            {
                throw (new Exception("This class must be initialized first. Use Initialize(CameraRotatorController) method."));
            }
        }
    }
}
