// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject): it answers the
// connectivity calls from Application.internetReachability, as the device would.
using System;

namespace UnityEngine {
	public class AndroidJavaObject : IDisposable {
		readonly string className;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public T GetStatic<T>(string fieldName) { return (T)Answer("." + fieldName, null); }
		public T Call<T>(string methodName, params object[] args) { return (T)Answer(methodName, args); }

		/// <summary>
		/// Only the four connectivity lookups are answered and anything else throws. Unity's bridge
		/// instead calls the named Java member through JNI.
		/// </summary>
		object Answer(string member, object[] args) {
			switch (className + " " + member) {
				case "com.unity3d.player.UnityPlayer .currentActivity":
					return new AndroidJavaObject("android.app.Activity");
				case "android.app.Activity getSystemService":
					if ((string)args[0] == "connectivity") return new AndroidJavaObject("android.net.ConnectivityManager");
					break;
				case "android.net.ConnectivityManager getActiveNetworkInfo":
					return Application.internetReachability == NetworkReachability.NotReachable ? null : new AndroidJavaObject("android.net.NetworkInfo");
				case "android.net.NetworkInfo isConnected":
					return true;
			}
			throw new Exception("java.lang.NoSuchMethodError: " + className + " " + member);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}
