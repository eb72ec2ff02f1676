// Stand-in for the Android native plugin's WhatsApp sharing (SA.Android.Social; outside service, not
// rebuilt): the phone has WhatsApp installed, and a share is logged as sent.
using UnityEngine;

namespace SA.Android.Social
{
    public class AN_WhatsappSharing
    {
        string text = "";

        public static bool IsAppInstalled { get { return true; } }

        public void SetText(string text) { this.text = text; }

        public void Share() { Debug.Log("WhatsApp share sent: " + text); }
    }
}
