/*
 * Asks Android's connectivity service, through Unity's Java bridge, whether the active network
 * reports being connected, and stores the answer in HasInternet. The static constructor runs check
 * once on first use; calling check again refreshes the value. If the service or the network info
 * can't be obtained, the failure is logged and HasInternet is set to false.
 */
using UnityEngine;

public class ConnectionMGR {

    public static bool HasInternet { get; private set; }

    private static void Log(string str) {
        Debug.Log("[ConnectionMGR] - " + str);
    }

    static ConnectionMGR() {
        check();
    }

    public static void check() {
        AndroidJavaObject connectivityManager = null;
        try {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            connectivityManager = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getSystemService", "connectivity");
        }catch {
            Log("no connectivityManager");
        }

        if(connectivityManager != null) {
            // The using block disposes the Java object reference once the query is done.
            using(connectivityManager) {
                AndroidJavaObject activeNetworkInfo = null;
                try {
                    activeNetworkInfo = connectivityManager.Call<AndroidJavaObject>("getActiveNetworkInfo");
                }catch {
                    Log("no activeNetworkInfo");
                }

                if(activeNetworkInfo != null) {
                    HasInternet = activeNetworkInfo.Call<bool>("isConnected");
                } else {
                    HasInternet = false;
                }
            }
        } else {
            HasInternet = false;
        }
    }
}
