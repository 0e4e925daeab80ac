// Stand-ins for the phone: the Android bridge to the maker's helper (the device's country from the system
// region; Flurry does nothing), the share sheet (NativeShare) and local notifications (LocalPush).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public T GetStatic<T>(string fieldName) where T : class => new AndroidJavaObject() as T;
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			// Only GetCountryZipCode gives a value, the system region's two-letter code; any other
			// method gives default here instead of calling into Java as Unity's class does.
			return (methodName == "GetCountryZipCode") ? (T)(object)RegionInfo.CurrentRegion.TwoLetterISORegionName : default(T);
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}
	}
}

namespace NativeShareNamespace
{
	public class NativeShare
	{
		public static NativeShare lastShared;
		public string subject;
		public string text;

		public NativeShare SetSubject(string subject)
		{
			this.subject = subject;
			return this;
		}

		public NativeShare SetText(string text)
		{
			this.text = text;
			return this;
		}

		public void Share() => lastShared = this;
	}
}

namespace LocalPush
{
	public static class LocalNotification
	{
		public static List<(int id, long delayMs, string title, string message)> scheduled = new List<(int, long, string, string)>();

		public static void ClearNotifications() => scheduled.Clear();

		public static void SendNotification(int id, long delayMs, string title, string message, UnityEngine.Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
		{
			scheduled.Add((id, delayMs, title, message));
		}
	}
}
