using Soomla.Traceback;

namespace Soomla.Traceback.Integrations { 
    /// <summary>
    /// This is the entry-point of the SoomlaTracebackVungle/C# integration. (VungleTracebackIntegration.cs)
    /// Aside from the other supplier's integration properties, we need to define 2 native classes in the:
    /// <see cref="GetiOSClassName"/>
    /// <see cref="GetAndroidClassName"/>
    /// </summary>
    public class VungleTracebackIntegration : NativeTracebackIntegration {

        private const string TAG = "SoomlaTraceback VungleIntegration";		// used for Log messages

        private static VungleTracebackIntegration instance = null;

        /// <summary>
        /// The private constructor leaves the Instance getter as the only way to create this class.
        /// </summary>
        private VungleTracebackIntegration() {

        }

        private static VungleTracebackIntegration Instance {
            get {
                // The instance is created on first access and reused afterwards, so at most one
                // exists once it has been made.
                if (instance == null) {
                    instance = new VungleTracebackIntegration();
                }
                return instance;
            }
        }
        
        /// <summary>
        /// Used as the integration's identifying name.
        /// </summary>
        /// <returns>The integration name.</returns>
        public override string GetIntegrationName() {
            // This lowercase key is the integration's identifying name; changing it changes how
            // the integration is identified, unlike the display name below.
            return "vungle";
        }

        /// <summary>
        /// Used as the display name for the integration. This is the name that shows up when rejections happen.
        /// </summary>
        /// <returns>The integration display name.</returns>
        public override string GetIntegrationDisplayName() {
            // This is the name shown when rejections happen, kept separate from the "vungle" key
            // so its wording can change on its own.
            return "Vungle";
        }

        /// <summary>
        /// Returns the integration's version.
        /// </summary>
        /// <returns>The version string.</returns>
        public override string GetIntegrationVersion() {
            // Returned as a plain string with nothing parsing it here, so any format is accepted.
            return "5.0.2";
        }

        /// <summary>
        /// Gets a list of dependencies.
        /// Dependencies are any platform specific libraries that this integration depends on, such as:
        /// <para>
        /// - Android<br/>
        /// - ".jar" files<br/>
        /// - ".so" files<br/>
        /// - Other native libraries<br/>
        /// <para>- iOS<br/></para>
        /// <para>- ".a" file (If you are not sure, open the legacy Integration.cs file, or Traceback_ios_plugin in XCode)</para>
        /// <para>- frameworks</para>
        /// The paths to the dependencies listed in the output array should be relative to the "Assets" folder in the project,
        /// and the order of dependencies does not matter <br/>
        /// </para>
        /// </summary>
        /// <returns>A list of dependencies in string form.</returns>
        public override string[] GetDependencies() { 
            // Paths are relative to the Assets folder, so both entries resolve under
            // Assets/Plugins; order does not matter, and each platform's build picks up its own
            // file by extension.
            return new string[] { "Plugins/iOS/SoomlaTraceback/libVungleTracebackIntegration.a", 
                                    "Plugins/Android/SoomlaTraceback/libs/VungleTracebackIntegration.jar" 
            };
        }

        /// <summary>
        /// The iOS integration class' name.
        /// Traceback makes use of this class to perform the methods declared in <see cref="NativeTracebackIntegration"/> on iOS.
        /// <para>Accepted Formats</para>
        /// "CLASSPATH.CLASS"<br/>
        ///  - "" (empty string) Should only be used if this integration will only run on the Android platform.<br/>
        /// </summary>
        /// <returns>iOS class name.</returns>
        /// <example>
        /// <code>
        /// return "SoomlaTracebackVungle.VungleTracebackIntegration";
        /// </code> 
        /// </example>
        public override string GetiOSClassName() { 
            // An empty string names no iOS native class, so this integration gives Traceback no
            // class to call on iOS.
            return ""; 
        }
        
	/// <summary>
        /// The Android integration class' name.
        /// Traceback makes use of this class to perform the methods declared in <see cref="NativeTracebackIntegration"/> on Android.
        /// <para>Accepted Formats</para>
        /// "CLASSPATH.CLASS"<br/>
        ///  - "" (empty string) Should only be used if this integration will only run on the iOS platform.<br/>
        /// </summary>
        /// <returns>Android class name.</returns>
        /// <example>
        /// <code>
        /// return "com.soomla.traceback.integrations.TrackVunge";
        /// </code> 
        /// </example>
        public override string GetAndroidClassName() {
            // An empty string names no Android native class, so this integration gives Traceback
            // no class to call on Android.
            return "";
        }
    }
}
