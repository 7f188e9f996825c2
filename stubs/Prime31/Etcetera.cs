// Stand-in for Prime31's EtceteraAndroid plug-in (native alerts and progress dialogs): an alert
// is printed and stays open until the host answers it with one of its button labels.
using System;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		/// <summary>The labels of the open alert's buttons; null when none is open.</summary>
		public static string[] OpenAlert;

		public static void showAlert(string title, string message, string positiveButton)
		{
			showAlert(title, message, positiveButton, null);
		}

		public static void showAlert(string title, string message, string positiveButton, string negativeButton)
		{
			OpenAlert = negativeButton == null ? new[] { positiveButton } : new[] { positiveButton, negativeButton };
			Console.WriteLine("alert: " + title + " | " + message + " [" + string.Join("/", OpenAlert) + "]");
		}

		/// <summary>The host answers the open alert: a button label clicks it, anything else cancels it.</summary>
		public static void Answer(string label)
		{
			string[] buttons = OpenAlert;
			if (buttons == null)
				return;
			OpenAlert = null;
			if (Array.IndexOf(buttons, label) >= 0)
				EtceteraAndroidManager.alertButtonClicked(label);
			else
				EtceteraAndroidManager.alertCancelled();
		}

		public static void showProgressDialog(string title, string message)
		{
			Console.WriteLine("progress: " + message);
		}

		public static void hideProgressDialog()
		{
		}
	}

	public static class EtceteraAndroidManager
	{
		public static event Action<string> alertButtonClickedEvent;
		public static event Action alertCancelledEvent;

		internal static void alertButtonClicked(string label)
		{
			alertButtonClickedEvent?.Invoke(label);
		}

		internal static void alertCancelled()
		{
			alertCancelledEvent?.Invoke();
		}
	}
}
