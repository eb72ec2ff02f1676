/*
 * Describes the MoPub integration to the native traceback layer by overriding its metadata hooks:
 * a key, a display label, a version string, the iOS and Android plugin files it needs, and empty
 * native class names.
 */
using UnityEngine;

namespace Soomla.Traceback.Integrations {
    public class MoPubTracebackIntegration : NativeTracebackIntegration {

        private const string TAG = "SoomlaTraceback MoPubIntegration";

        private static MoPubTracebackIntegration instance;
        private MoPubTracebackIntegration() {
        }

        /// <summary>
        /// Builds the one instance lazily on first read; because the constructor is private, no
        /// other code can create a second one.
        /// </summary>
        private static MoPubTracebackIntegration Instance {
            get {
                if (instance == null) {
                    instance = new MoPubTracebackIntegration();
                }
                return instance;
            }
        }

        /// <summary>
        /// Lowercase key, separate from the display name below.
        /// </summary>
        public override string GetIntegrationName() {
            return "mopub";
        }

        public override string GetIntegrationDisplayName() {
            return "MoPub";
        }

        public override string GetIntegrationVersion() {
            return "4.0.3";
        }

        /// <summary>
        /// Lists one iOS static library and one Android jar, in that order.
        /// </summary>
        public override string[] GetDependencies() {
            return new string[] {
                "Plugins/iOS/SoomlaTraceback/libMoPubTracebackIntegration.a",
                "Plugins/Android/SoomlaTraceback/libs/MoPubTracebackIntegration.jar",
            };
        }

        public override string GetiOSClassName() {
            return "";
        }

        public override string GetAndroidClassName() {
            return "";
        }
    }
}
