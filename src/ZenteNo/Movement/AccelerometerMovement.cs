using ZenteNo.Core;
using System;

using UnityEngine;
using UnityEngine.Events;

namespace ZenteNo.Movement
{
	/// <summary>
	/// Movement that is triggered by device's accelerometer.
	/// </summary>
	public class AccelerometerMovement : IMovement
	{
		#region Private fields

		private bool _initialize;
		private bool _isPointerDown;
		private float _movementSmoother;
		private MovementController _movementController;
		private CharacterController _characterController;
		private Camera _playerCamera;
		private GameObject _gameObject;
		private float _speed;

		#endregion

		#region Initialize

		/// <summary>
		/// Initialises reference variables.
		/// </summary>
		/// <param name="movementController">
		/// Movement controller.
		/// </param>
		public void Initialize(MovementController movementController)
		{
			_characterController = movementController.CharacterController;
			// The CharacterController is switched on here; Remove does not switch it off.
			_characterController.enabled = true;
			_playerCamera = movementController.PlayerCamera;
			// A dedicated GameObject owns the smoothing tweens so they can be cancelled without
			// touching other tweens.
			_gameObject = new GameObject("AccelerometerMovementAnimation");
			_speed = movementController.Speed;

			_movementController = movementController;

			_movementController.PointerDownTrigger += OnPointerDown;
			_movementController.PointerUpTrigger += OnPointerUp;

			_initialize = true;
		}

		/// <summary>
		/// Called every frame.
		/// </summary>
		public void Update()
		{
			// Each frame only moves while the pointer is held; the release ramp-down moves through
			// MovementSmoother instead.
			if (_isPointerDown)
				CharacterControllerMove();
		}
		#endregion

		#region Movement

		/// <summary>
		/// Movement method that increases movement smoother when pointer pressed or decreases it when not pressed.
		/// </summary>
		private void CharacterControllerMove()
		{
			CheckInitialize();

			// The accelerometer reading is negated and turned into camera space, so tilting the
			// device steers direction relative to the view.
			Vector3 direction = _playerCamera.transform.TransformDirection(-SensorsManager.Instance.GetAccelerometerData());
			// SimpleMove takes speed in units per second and applies gravity itself; the smoother
			// scales speed between 0 and 1.
			_characterController.SimpleMove(direction*_speed*_movementSmoother);
		}
		#endregion

		#region Remove

		/// <summary>
		/// remove object.
		/// </summary>
		public void Remove()
		{
			CheckInitialize();

			_movementController.PointerDownTrigger -= OnPointerDown;
			_movementController.PointerUpTrigger -= OnPointerUp;

			GameObject.Destroy(_gameObject);
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Checks for correct initialization.
		/// </summary>
		private void CheckInitialize()
		{
			if (!_initialize)
				throw new Exception("This class must be initialized first. Use Initialize(MovementController) method.");
		}

		/// <summary>
		/// Sets movement smoother to specific value.
		/// </summary>
		/// <param name="value">
		/// Value to which movement smoother needs to be set.
		/// </param>
		private void MovementSmoother(float value)
		{
			_movementSmoother = value;
			// While the pointer is held Update moves the character; the tween moves it only on
			// the ramp-down after release.
			if (!_isPointerDown)
				CharacterControllerMove();
		}
		#endregion

		#region EventListeners

		/// <summary>
		/// Pointer down event.
		/// </summary>
		private void OnPointerDown()
		{
			_isPointerDown = true;

			LeanTween.cancel(_gameObject);
			// The ramp starts from the current smoother value, so pressing again mid-release
			// continues without a jump; it reaches 1 over 0.5 seconds.
			LeanTween.value(_gameObject, MovementSmoother, _movementSmoother, 1, 0.5f)
				.setEase(LeanTweenType.easeOutCubic);
		}

		/// <summary>
		/// Pointer up event.
		/// </summary>
		private void OnPointerUp()
		{
			_isPointerDown = false;

			LeanTween.cancel(_gameObject);
			// Decays to 0 over 0.5 seconds, so the player keeps gliding briefly after release.
			LeanTween.value(_gameObject, MovementSmoother, _movementSmoother, 0, 0.5f)
				.setEase(LeanTweenType.easeOutCubic);

		}
		#endregion
	}
}
