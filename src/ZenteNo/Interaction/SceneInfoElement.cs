using ZenteNo.Localization;
using System;
using UnityEngine;

namespace ZenteNo.Interaction
{
	/// <summary>
	/// Element that contains information about particular object.
	/// </summary>
	[Serializable]
	public class SceneInfoElement
	{
		#region Object detection settings.

		/// <summary>
		/// Object that needs to be triggered for information to show up. To detect an object it must 
		/// contains collider.
		/// </summary>
		public GameObject Object;

		/// <summary>
		/// Maximum distance that the information window will stop showing.
		/// </summary>			
		public float ViewMaxDistance;

		/// <summary>
		/// Minimum distance that the information window will start showing.
		/// </summary>				
		public float ViewMinDistance;

		#endregion
		#region Information window data.

		/// <summary>
		/// Object's image. If there is no image filed is null.
		/// </summary>
		public Sprite Image;

		/// <summary>
		/// Object's informatoin window footer icon. If there is no footer icon filed is null.
		/// </summary>			
		public Sprite FooterIcon;

		/// <summary>
		/// Object's information title.
		/// </summary>				
		public LanguageElement Title;

		/// <summary>
		/// Object's information window description.
		/// </summary>
		public LanguageElement Description;

		/// <summary>
		/// Information window footer information. If there is no footer icon filed is null.
		/// </summary>
		public LanguageElement FooterText;

		#endregion

		#region Social feed

		/// <summary>
		/// Facebook account link that related to this particular object.
		/// </summary>
		public string Facebook;

		/// <summary>
		/// Google+ account link that related to this particular object.
		/// </summary>							
		public string GooglePlus;

		/// <summary>
		/// Twitter account link that related to this particular object.
		/// </summary>								
		public string Twitter;

		#endregion

		#region Methods

		/// <summary>
		/// Each getter goes through the current translation set, so the text follows the active
		/// language and falls back to the element's own Text.
		/// </summary>
		public string GetTitle()
		{
			return TranslationManager.Instance.GetTranslation(Title);
		}

		public string GetDescription()
		{
			return TranslationManager.Instance.GetTranslation(Description);
		}

		public string GetFooterText()
		{
			return TranslationManager.Instance.GetTranslation(FooterText);
		}

		/// <summary>
		/// Both bounds are inclusive; with ViewMinDistance above ViewMaxDistance no distance is
		/// ever in range.
		/// </summary>
		public bool IsInRange(float distance)
		{
			if (ViewMinDistance <= distance && distance <= ViewMaxDistance)
				return true;

			return false;
		}

		#endregion
	}
}
