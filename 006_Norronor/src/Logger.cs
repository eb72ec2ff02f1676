/*
 * Routes log lines to a swappable sink: messages are dropped until Enable points it at Unity's
 * debug console.
 */
using System;

namespace Norronor
{
	public class Logger
	{
		private static void UnityLog( string line )
		{
			UnityEngine.Debug.Log( line );
		}

		private static void DummyLog( string line )
		{
		}

		protected static Action<string> logger = DummyLog;

		public static void Log( string line )
		{
			logger( line );
		}

		public static void Enable()
		{
			logger = UnityLog;
		}
	}
}
