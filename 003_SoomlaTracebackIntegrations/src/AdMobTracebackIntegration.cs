/*
 * Describes the AdMob integration to its base class by name, display name, version and native
 * library paths, and keeps one lazily created instance.
 */
namespace Soomla.Traceback.Integrations
{
	public class AdMobTracebackIntegration : NativeTracebackIntegration {
		public override string GetIntegrationName() { return "admob"; }
		public override string GetIntegrationDisplayName() { return "AdMob"; }
		public override string GetIntegrationVersion() { return "4.0.9"; }
		
		public override string[] GetDependencies() {
			// One iOS static library and one Android jar, given as relative paths.
			return new string[]{"Plugins/iOS/SoomlaTraceback/libAdMobTracebackIntegration.a",
				"Plugins/Android/SoomlaTraceback/libs/AdMobTracebackIntegration.jar"};
		}
		
		#region iOS
		public override string GetiOSClassName() { return ""; }
		#endregion
		
		#region Android
		public override string GetAndroidClassName() { return ""; }
		#endregion
		
		#region singleton
		private const string TAG = "SoomlaTraceback AdMobIntegration";
		
		private static AdMobTracebackIntegration instance = null;
		
		/// <summary>
		/// Being private, instances can only be made inside this class, through Instance.
		/// </summary>
		private AdMobTracebackIntegration() {
			
		}
		
		private static AdMobTracebackIntegration Instance {
			get {
				// Builds the instance on first read; every later read returns that same object.
				if(instance == null) {
					instance = new AdMobTracebackIntegration();
				}
				return instance;
			}
		}
		#endregion
	}
}
