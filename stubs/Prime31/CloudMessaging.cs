// Stand-in for Prime31's Google Cloud Messaging plug-in: registration hands out a made-up device id;
// the host delivers notifications.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class GoogleCloudMessaging
	{
		public static void checkForNotifications()
		{
			Debug.Log("push: check for notifications");
			GoogleCloudMessagingManager.DeliverPending();
		}

		/// <summary>
		/// Here registration succeeds at once with a random id, whatever the sender id; the plug-in
		/// reports registration later and can fire registrationFailedEvent.
		/// </summary>
		public static void register(string gcmSenderId)
		{
			Debug.Log("push: register " + gcmSenderId);
			GoogleCloudMessagingManager.registrationSucceeded("APA91" + Guid.NewGuid().ToString("N"));
		}
	}

	public static class GoogleCloudMessagingManager
	{
		public static event Action<string> registrationSucceededEvent;
		public static event Action<string> registrationFailedEvent;
		public static event Action<Dictionary<string, object>> notificationReceivedEvent;

		static readonly List<Dictionary<string, object>> pending = new List<Dictionary<string, object>>();

		/// <summary>The host delivers a notification; with no listener it waits for checkForNotifications.</summary>
		public static void Deliver(Dictionary<string, object> data)
		{
			if (notificationReceivedEvent == null)
				pending.Add(data);
			else
				notificationReceivedEvent(data);
		}

		internal static void DeliverPending()
		{
			if (notificationReceivedEvent == null)
				return;
			Dictionary<string, object>[] waiting = pending.ToArray();
			pending.Clear();
			foreach (Dictionary<string, object> data in waiting)
				notificationReceivedEvent(data);
		}

		internal static void registrationSucceeded(string registrationId)
		{
			registrationSucceededEvent?.Invoke(registrationId);
		}
	}
}
