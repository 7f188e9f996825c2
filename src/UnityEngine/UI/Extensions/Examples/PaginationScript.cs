/*
 * Example click handler that moves an assigned HorizontalScrollSnap to the screen index stored in
 * Page.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions.Examples
{
	public class PaginationScript : MonoBehaviour, IPointerClickHandler
	{
		public int Page = 0;

		public HorizontalScrollSnap hss;

		public void OnPointerClick(PointerEventData eventData)
		{
			// With no scroll snap assigned, the click does nothing.
			if (hss != null)
			{
				hss.GoToScreen(Page);
			}
		}
	}
}
