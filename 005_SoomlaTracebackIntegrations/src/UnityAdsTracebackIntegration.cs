using System;
using UnityEngine;

namespace Soomla.Traceback.Integrations {
	/// <summary>
	/// This serves as a proxy class for connecting traceback library with UnityAds library
	/// </summary>
	public class UnityAdsTracebackIntegration : NativeTracebackIntegration {
	
		private const string TAG = "SoomlaTraceback UnityAdsIntegration";

		/** Private static instance */
		private static UnityAdsTracebackIntegration instance;
		
		/** Singleton */
		
		private UnityAdsTracebackIntegration() {}
		
		/// <summary>
		/// Created on first access; the private constructor keeps this the only instance.
		/// </summary>
		private static UnityAdsTracebackIntegration Instance {
			get {
				if(instance == null) {
					instance = new UnityAdsTracebackIntegration();
				}
				return instance;
			}
		}
		
		/// <summary>
		/// Get the name for this traceback integration package
		/// </summary>
		/// <returns>The name for this traceback integration package</returns>
		public override string GetIntegrationName() {
			// Short lowercase name, kept separate from the display name below.
			return "unityads";
		}

		/// <summary>
		/// Gets a human friendly name for this traceback integration package.
		/// </summary>
		/// <returns>The display name for this traceback integration package.</returns>
		public override string GetIntegrationDisplayName() {
			return "UnityAds";
		}
		
		/// <summary>
		/// Version of the <c>UnityAds</c> package to which this adapter belongs.
		/// </summary>
		/// <returns> the version of the native package</returns>
		public override string GetIntegrationVersion() {
			// Fixed string that changes only by editing this line; it is not read from the
			// installed package.
			return "5.1.1";
		}

		/// <summary>
		/// These are the libs that are required for this integration
		/// </summary>
		/// <returns>the dependencies for this integration</returns>
		public override string[] GetDependencies() {
			// Both native libraries are listed together, iOS static archive first and Android jar
			// second, and a new array is built on each call, so a caller that changes the result
			// does not affect later calls.
			return new string[] {
				"Plugins/iOS/SoomlaTraceback/libUnityAdsTracebackIntegration.a",
				"Plugins/Android/SoomlaTraceback/libs/UnityAdsTracebackIntegration.jar"
			};
		}


		/// <summary>
		/// ClassName for the iOS counterpart of this Class
		/// </summary>
		/// <returns>a ClassName for the iOS counterpart of this Class</returns>
		public override string GetiOSClassName() {
			return "";
		}
		

		/// <summary>
		/// ClassName for the Android counterpart of this Class
		/// </summary>
		/// <returns>a ClassName for the Android counterpart of this Class</returns>
		public override string GetAndroidClassName() {
			return "";
		}
	}
}
