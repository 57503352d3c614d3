using ZenteNo.Core;
using ZenteNo.UI.Prefabs;
using System.Collections.Generic;
using UnityEngine;

namespace ZenteNo.Interaction
{
	/// <summary>
	/// Singleton class that manages information that has to return to user when he is looking at GameObject.
	/// </summary>
	[RequireComponent(typeof(SceneManager))]
	public class SceneInfoManager : MonoBehaviour
	{
		/// <summary>
		/// Save instance of this class.
		/// </summary>
		private static SceneInfoManager _seceneInfoManager;

		/// <summary>
		/// Static reference to a current instance of this class.
		/// </summary>
		public static SceneInfoManager Instance
		{
			// Null before the first Awake and again after OnDestroy, so callers in Start or later
			// depend on this component existing in the scene.
			get { return _seceneInfoManager; }
		}

		/// <summary>
		/// Maximum distance for raycasting.
		/// </summary>
		public float MaxDistance;

		/// <summary>
		/// Information window data for each object.
		/// </summary>
		public List<SceneInfoElement> InfoElements;

		/// <summary>
		/// If set to <c>true</c> information window is changed into fullscreen(can be handcke by <see cref="InfoWindow"/>).
		/// </summary>
		public bool IsFullScreen;


		/// <summary>
		/// Currently looked object.
		/// </summary>
		private GameObject _colidingObject;

		/// <summary>
		/// Looked object information.
		/// </summary>
		private SceneInfoElement _colidingObjectInfo;

		/// <summary>
		/// Information window component.
		/// </summary>
		private InfoWindow _infoWindow;

		/// <summary>
		/// Information window game object.
		/// </summary>
		private GameObject _infoWindowGameObject;


		#region Start and Awake

		/// <summary>
		/// Called when an instance of class is created. Used for initializing reference to a static instance of this class, 
		/// create all objects.
		/// </summary>
		private void Awake()
		{
			// The first instance to wake becomes the singleton; any later one destroys its whole
			// GameObject.
			if (_seceneInfoManager == null)
			{
				_seceneInfoManager = this;
				Initialize();
				return;
			}

			if (_seceneInfoManager != this)
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Initializes required values.
		/// </summary>
		private void Initialize()
		{
			if (InfoElements == null)
				InfoElements = new List<SceneInfoElement>();
		}
		#endregion

		#region Destroy

		/// <summary>
		/// Used for removing instance of this class.
		/// </summary>
		private void OnDestroy()
		{
			// Clears the reference only when the active instance goes, not a duplicate.
			if (_seceneInfoManager == this)
				_seceneInfoManager = null;
		}
		#endregion

		#region Info Checking methods

		/// <summary>
		/// Check whether coliding object need to show info window. If there is need to show it shows it.
		/// </summary>
		/// <param name="colidingObject">
		/// Coliding object.
		/// </param>
		/// <param name="distance">
		/// Distance from the player.
		/// </param>
		public void CheckColision(GameObject colidingObject, float distance)
		{
			// The element lookup and window refresh run only when the looked-at object changes,
			// not every frame.
			if (_colidingObject != colidingObject)
			{
				_colidingObject = colidingObject;
				// Every element must have Object assigned, since Equals is called on it and a null
				// Object throws.
				_colidingObjectInfo = InfoElements.Find(i => i.Object.Equals(_colidingObject));
				SetDataInfoWindow();
			}

			// An object with no matching element hides the window instead of showing stale data.
			if (_colidingObjectInfo == null)
			{
				InfoWindowHide();
				return;
			}

			if (_colidingObjectInfo.IsInRange(distance))
			{
				InfoWindowShow();
				return;
			}

			InfoWindowHide();
		}

		/// <summary>
		/// Used when player isn't looking at any known object.
		/// </summary>
		public void NoColiding()
		{
			InfoWindowHide();
		}
		#endregion

		#region Information Window Methods

		/// <summary>
		/// Re-initialize information window.
		/// </summary>
		public void InitializeInfoWindow()
		{
			// Rebuilding keeps the previous InfoData so the new prefab shows the same object after
			// switching between full-screen and windowed.
			if (_infoWindowGameObject != null)
			{
				SceneInfoElement oldData = _infoWindowGameObject.GetComponent<InfoWindow>().InfoData;
				_infoWindowGameObject.SetActive(false);
				Destroy(_infoWindowGameObject);

				// Full-screen picks a tablet or phone variant by physical screen size; the
				// windowed prefab has one variant.
				_infoWindowGameObject = SinglePrefabInstance.GetPrefab(IsFullScreen
					? "InfoWindowFull" + GetDeviceScreenFormatInfoLabel()
					: "InfoWindow");

				_infoWindow = _infoWindowGameObject.GetComponent<InfoWindow>();
				_infoWindow.InfoData = oldData;
				_infoWindow.SetAllContent();
				SetDataInfoWindow();
			}
			else
			{
				_infoWindowGameObject = SinglePrefabInstance.GetPrefab(IsFullScreen
					? "InfoWindowFull" + GetDeviceScreenFormatInfoLabel()
					: "InfoWindow");

				_infoWindow = _infoWindowGameObject.GetComponent<InfoWindow>();
				SetDataInfoWindow();
			}
		}

		/// <summary>
		/// Return extension that define device screen type, only 'InfoWindow' and 'InfoWindowTablet' supported.
		/// </summary>
		/// <returns></returns>
		private string GetDeviceScreenFormatInfoLabel()
		{
			// Diagonal in inches from pixels and DPI; e.g. 1920x1200 at 300 dpi gives about
			// 2264/300 = 7.5.
			float diagonalPixels = Mathf.Sqrt(Screen.width*Screen.width + Screen.height*Screen.height);
			// Screen.dpi may be zero on some devices, which makes this division infinite; such a
			// device gets the phone layout.
			float screenSize = diagonalPixels/Screen.dpi;

			if (screenSize < 7.5f || Screen.dpi == 0)
				return string.Empty;

			return "Tablet";
		}

		/// <summary>
		/// Refresh information window data.
		/// </summary>
		private void SetDataInfoWindow()
		{
			if (_infoWindow == null || _colidingObjectInfo == null)
				return;

			_infoWindow.InfoData = _colidingObjectInfo;
			// Inactive windows are not refreshed here; they get the data through InfoData when
			// shown.
			if (_infoWindow.gameObject.activeSelf)
				_infoWindow.UpdateData();
		}

		/// <summary>
		/// Show information window.
		/// </summary>
		public void InfoWindowShow()
		{
			if (_infoWindow == null)
				InitializeInfoWindow();

			_infoWindow.Show();
		}

		/// <summary>
		/// Hide information window.
		/// </summary>
		public void InfoWindowHide()
		{
			if (_infoWindow == null)
				return;

			_infoWindow.Hide();
		}

		/// <summary>
		/// Hide information window after hide delay.
		/// </summary>
		/// <param name="hideDelay">
		/// Hide delay.
		/// </param>
		public void InfoWindowHide(float hideDelay)
		{
			if (_infoWindow == null)
				return;

			// Hiding with a delay always leaves full-screen and rebuilds the window as the
			// windowed prefab first.
			Instance.IsFullScreen = false;
			InitializeInfoWindow();
			_infoWindow.Hide(hideDelay);
		}
		#endregion
	}
}
