// Stand-in for the Android native plugin's WhatsApp sharing (SA.Android.Social; outside service, not
// rebuilt): WhatsApp is not installed here, and a share is only logged.
using UnityEngine;

namespace SA.Android.Social
{
    public class AN_WhatsappSharing
    {
        string text = "";

        public static bool IsAppInstalled { get { return false; } }

        public void SetText(string text) { this.text = text; }

        public void Share() { Debug.Log("WhatsApp share (not sent, app not installed): " + text); }
    }
}
