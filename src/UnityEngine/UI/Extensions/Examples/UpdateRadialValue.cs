/*
 * Example controls that parse an InputField's text and write it to a RadialSlider as its value or
 * its angle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions.Examples
{
	public class UpdateRadialValue : MonoBehaviour
	{
		public InputField input;
		public RadialSlider slider;

		void Start()
		{

		}

		public void UpdateSliderValue()
		{
			float val;
			// On a failed parse TryParse leaves val at 0, so text such as "abc" sets the value to
			// 0.
			float.TryParse(input.text, out val);
			slider.Value = val;
		}

		public void UpdateSliderAndle()
		{
			int val;
			// Parses as an integer, so "12.5" fails and sets the angle to 0.
			int.TryParse(input.text, out val);
			slider.Angle = val;
		}
	}
}
