using ZenteNo.UI.Prefabs;
using UnityEngine;

namespace ZenteNo.Interaction
{
	/// <summary>
	/// Adds Raycasting feature to a MonoBehaviour class. When initialized, Raycast is tracking triggered collider.
	/// </summary>
	[DisallowMultipleComponent]
	public class LookAtInfo : MonoBehaviour
	{
		/// <summary>
		/// Main player's camera.
		/// </summary>
		public Camera PlayerCamera;

		#region Private fields

		/// <summary>
		/// Represents center looking point on a device.
		/// </summary>
		private Vector3 _screenCenter;

		/// <summary>
		/// Sceen information manager.
		/// </summary>
		private SceneInfoManager _sceneInfoManager;

		#endregion

		#region Start and Upadate

		/// <summary>
		/// Called on the first frame after instance of a class was created.
		/// </summary>
		private void Start()
		{
			// Update reads the screen size again each frame, so a change of resolution or
			// orientation moves the ray origin with it.
			_screenCenter = new Vector3
			{
				x = Screen.width/2f,
				y = Screen.height/2f
			};
			_sceneInfoManager = SceneInfoManager.Instance;
		}

		/// <summary>
		/// Called every fame.
		/// </summary>
		private void Update()
		{
			// A MaxDistance of zero or less turns looking-at detection off entirely.
			if (_sceneInfoManager.MaxDistance <= 0)
				return;

			if (InitializeSinglePrefabInstance.OptionsMenuActive)
			{
				// While the options menu is open the window is hidden each frame, and the method
				// returns before raycasting.
				_sceneInfoManager.InfoWindowHide(0.1f);
				return;
			}

			// Casting ray from device's center point.
			_screenCenter.x = Screen.width/2f;
			_screenCenter.y = Screen.height/2f;
			Ray ray = PlayerCamera.ScreenPointToRay(_screenCenter);

			// Only the nearest collider within MaxDistance is reported; the window cares about
			// that object alone.
			RaycastHit hit;
			// Checking whether ray haven't hit an object. Also checks if nothing is detected on objects 
			// that are out of a specified distance.
			bool hitDetect = Physics.Raycast(ray, out hit, _sceneInfoManager.MaxDistance);

			// If there is target in range, checks whether target have information tha needs to be shown.
			if (hitDetect)
				_sceneInfoManager.CheckColision(hit.collider.gameObject, hit.distance);
			// Otherwise hides the window.
			else
				_sceneInfoManager.NoColiding();
		}
		#endregion
	}
}
