/*
 * Implements IPushNotificationPlugin with an empty constructor and an Init that ignores its
 * descriptor.
 */
using UnityEngine;

namespace Reign.Plugin {
	public class PushNotificationPlugin_WinRT : IPushNotificationPlugin {

		public PushNotificationPlugin_WinRT () {

		}

		public void Init (PushNotificationsDesc desc) {
		}
	}
}
