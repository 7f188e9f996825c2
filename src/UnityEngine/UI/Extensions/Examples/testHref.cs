/*
 * Example that logs the name of each link clicked in the TextPic on the same GameObject.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
	public class testHref : MonoBehaviour
	{
		public TextPic textPic;

		void Awake()
		{
			textPic = GetComponent<TextPic>();
		}
		/// <summary>
		/// The listener is added on enable and removed on disable, so toggling the object never
		/// subscribes it twice.
		/// </summary>
		void OnEnable()
		{
			textPic.onHrefClick.AddListener(OnHrefClick);
		}

		void OnDisable()
		{
			textPic.onHrefClick.RemoveListener(OnHrefClick);
		}
		void OnHrefClick(string hrefName)
		{
			Debug.Log("Click on the " + hrefName);
		}
	}
}
