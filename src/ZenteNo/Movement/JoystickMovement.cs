/*
 * Moves a CharacterController from on-screen joystick input, relative to the player camera.
 * MovementController calls Initialize first and then Update every frame, and Update throws if
 * Initialize has not run.
 */
using System;
using ZenteNo.UI;
using UnityEngine;

namespace ZenteNo.Movement
{
    public class JoystickMovement : IMovement
    {
        private bool _initialize;

        private CharacterController _characterController;

        private Camera _playerCamera;
        private Joystick _joystick;
        private Vector3 _direction;
        private float _speed;

        /// <summary>
        /// Pierwsza metoda wywołana przez klasę MovementController.
        /// </summary>
        /// <param name="movementController">Klasa MovementController</param>
        public void Initialize(MovementController movementController)
        {
            _characterController = movementController.CharacterController;
            _characterController.enabled = true;

            _playerCamera = movementController.PlayerCamera;

            _joystick = movementController.MovementJoystick;
            _joystick.gameObject.SetActive(true);

            _speed = movementController.Speed;

            // Only x and z are ever written later, so y stays 0.
            _direction = Vector3.zero;

            _initialize = true;
        }

        /// <summary>
        /// Metoda wykonywana w klasie MovementController w metodzie Update. 
        /// </summary>
        public void Update()
        {
            CheckInitialize();

            if (IsJoystickMove() == false)
                return;

            _direction.x = _joystick.JoystickPosition.x;
            // The joystick's vertical axis becomes forward (z) and its horizontal axis stays x.
            _direction.z = _joystick.JoystickPosition.y;

            // Rotating into camera space makes pushing up move the player where the camera faces.
            // SimpleMove ignores the y part of the velocity and applies gravity itself.
            var direction = _playerCamera.transform.TransformDirection(_direction);

            _characterController.SimpleMove(direction * _speed);
        }

        private bool IsJoystickMove()
        {
            // This uses an exact zero test, so any nonzero axis value counts as input.
            return _joystick.JoystickPosition.x.Equals(0) == false || _joystick.JoystickPosition.y.Equals(0) == false;
        }

        /// <summary>
        /// Wywoływane przy zmianie sposobu poruszania, gdy zostanie załadowana inna klasa.
        /// </summary>
        public void Remove()
        {
        }

        private void CheckInitialize()
        {
            if (_initialize == false)
                throw new Exception("This class must be initialized first. Use Initialize(MovementController) method.");
        }
    }
}
