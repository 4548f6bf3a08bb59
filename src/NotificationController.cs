/*
 * Static wrappers that call a Java notification class through Unity's Android bridge, passing the
 * current activity as context; one schedules a notification with a title, message and delay, and
 * the other cancels all of them.
 */
using UnityEngine;

public class NotificationController
{
	
	public static void Notificate(string title, string message, long delay)
	{
		AndroidJavaClass clazz = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject context = clazz.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaClass clazzNotification = new AndroidJavaClass("com.example.NotificationController");
		// The delay is passed as a Java long, and its unit is decided by the Java method.
		clazzNotification.CallStatic("showNotification", context, title, message, delay);
		if (Debug.isDebugBuild)
		{
			Debug.Log(string.Format("Scheduled notification {0}, {1}, delay {2}", title, message, delay));
		}
	}
	
	public static void CancelAll()
	{
		AndroidJavaClass clazz = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject context = clazz.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaClass clazzNotification = new AndroidJavaClass("com.example.NotificationController");
		clazzNotification.CallStatic("cancelAllNotifications", context);
		
		if (Debug.isDebugBuild)
		{
			Debug.Log("Cancel all notifications");
		}
	}
	
}
