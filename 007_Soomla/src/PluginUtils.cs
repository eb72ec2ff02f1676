using UnityEngine;

public class PluginUtils {

	#region public methods

	public static bool IsAppInstalled(string appId) {
#if (UNITY_EDITOR || UNITY_WEBGL)
        return false;
#else
        return SA.Android.Social.AN_WhatsappSharing.IsAppInstalled;
#endif
	}

	#endregion

}
