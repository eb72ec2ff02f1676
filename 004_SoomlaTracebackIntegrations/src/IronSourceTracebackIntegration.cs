/*
 * Supplies the NativeTracebackIntegration base with this integration's fixed details through
 * overridden getters: its key, display name, version, native library paths and empty native class
 * names.
 */
namespace Soomla.Traceback.Integrations {
    public class IronSourceTracebackIntegration : NativeTracebackIntegration {

        private const string TAG = "SoomlaTraceback IronSourceIntegration";

		private static IronSourceTracebackIntegration instance = null;

		private IronSourceTracebackIntegration(){
		}

		/// <summary>
		/// Builds the single instance on its first read, then returns that same object on every
		/// later read.
		/// </summary>
		static private IronSourceTracebackIntegration Instance {
			get {
				if(instance == null){
					instance = new IronSourceTracebackIntegration();
				}
				return instance;
			}
		}

		public override string GetIntegrationName() {
			return "supersonic";
		}

		public override string GetIntegrationDisplayName() {
			return "IronSource";
		}

		public override string GetIntegrationVersion() {
			return "5.0.3";
		}

		/// <summary>
		/// Returns two native files: the iOS static library first, then the Android jar.
		/// </summary>
		public override string[] GetDependencies() {
			return new[] {
				"Plugins/iOS/SoomlaTraceback/libIronSourceTracebackIntegration.a",
				"Plugins/Android/SoomlaTraceback/libs/IronSourceTracebackIntegration.jar"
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
