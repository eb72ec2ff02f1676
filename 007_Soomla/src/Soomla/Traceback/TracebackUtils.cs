/*
 * Static logging helpers that prefix each message with its tag and a space. Debug messages print
 * only in debug builds, and the build flag is read once on the first LogDebug call, then cached.
 */
using System;
using UnityEngine;

namespace Soomla.Traceback { 
	/// <summary>
	/// This is a utility class for quick stuff like Debug logging.
	/// </summary>
	public static class TracebackUtils {
		
		/// <summary>
		/// Once true, later LogDebug calls reuse isDebugBuild instead of querying Unity again.
		/// </summary>
		private static bool isDebugBuildSet = false;
		
		private static bool isDebugBuild = false;

		public static void LogDebug(string tag, string message){
			if (!isDebugBuildSet) {
				try {
					isDebugBuild = UnityEngine.Debug.isDebugBuild;
				} catch (Exception ex) {
					isDebugBuild = true;
					UnityEngine.Debug.Log(string.Format("{0} {1}", tag, ex.Message));
				}
				isDebugBuildSet = true;
			}

			if (isDebugBuild) {
				UnityEngine.Debug.Log(string.Format("{0} {1}", tag, message));
			}
		}

		public static void LogError(string tag, string message){
			UnityEngine.Debug.LogError(string.Format("{0} {1}", tag, message));
		}

		public static void LogWarning(string tag, string message){
			UnityEngine.Debug.LogWarning(string.Format("{0} {1}", tag, message));
		}

		/// <summary>
		/// Returns the runtime type's short name without namespace, e.g. "String" for a string
		/// argument.
		/// </summary>
		public static string GetClassName(object target) {
			return target.GetType ().Name;
		}
	}
	
}
