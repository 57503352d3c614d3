/*
 * Rotates the camera by the joystick deflection, scaled by speed and frame time. It then clamps
 * pitch to about ±85° and zeroes roll. Initialize shows the joystick, and the controller hides it
 * again on the next rotator change. Remove has nothing to release.
 */
using System;
using ZenteNo.UI;
using UnityEngine;

namespace ZenteNo.CameraRotator
{
    public class JoystickCameraRotator : ICameraRotator
    {
        private Joystick _joystick;
        private Camera _camera; 
        private float _speed;
        private bool _initialize;
        
        public void Initialize(CameraRotatorController cameraController)
        {
            _camera = cameraController.PlayerCamera;
            _joystick = cameraController.CameraJoystick;
            _joystick.gameObject.SetActive(true);
            _speed = cameraController.CameraSpeed;
            _initialize = true;
        }
        
        public void Update()
        {
            CheckInitialize();
            if (!IsJoystickMove())
            {
                return;
            }
            Vector3 rotateVector = Vector3.zero;
            // Example: speed 5 and deltaTime 0.02 give 0.05. A full right deflection (x = 1) then
            // yaws 0.05° that frame, and pushing up tilts the view up.
            float speed = _speed * Time.deltaTime * 0.5f;
            rotateVector.x = -_joystick.JoystickPosition.y * speed;
            rotateVector.y = _joystick.JoystickPosition.x * speed;
            _camera.transform.Rotate(rotateVector);
            _camera.transform.eulerAngles = LimitAngles(_camera.transform.eulerAngles);
        }

        private Vector3 LimitAngles(Vector3 value)
        {
            // z starts at zero and is never copied, so any roll produced by combined pitch and yaw
            // is discarded.
            Vector3 result = Vector3.zero;
            result.x = LimitAngle(value.x, -85.0f, 85.0f);
            result.y = value.y;
            return (result);
        }
        
        private float LimitAngle(float value, float min, float max)
        {
            // Euler x lies in [0, 360). Allowed values are [0, 85) looking down or [275, 360)
            // looking up. Others snap to the nearer limit, split at 180: 100 becomes 85 and 200
            // becomes 275.
            if (((value >= 0.0f) && (value < max)) ||
               ((value >= 360.0f + min) && (value < 360.0f)))
            {
                return (value);
            }
            return ((value < 180.0f) ? max : (360.0f + min));
        }
        
        public void Remove()
        {
            
        }
        
        private void CheckInitialize()
        {
            if (!_initialize)
            {
                throw (new Exception("This class must be initialized first. Use Initialize(CameraRotatorController) method."));
            }
        }

        private bool IsJoystickMove()
        {
            Vector2 position = _joystick.JoystickPosition;
            // Exact zero comparison, so only a fully centred stick skips rotation.
            return !(position.x.Equals(0.0f) && position.y.Equals(0.0f));
        }
    }
}
