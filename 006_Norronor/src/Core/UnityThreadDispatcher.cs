using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Norronor.Core
{
	/// <summary>
	/// Runs actions handed over from any thread on the Unity main thread. The scene holds one of these;
	/// its Update runs what was queued since the previous frame.
	/// </summary>
	public class UnityThreadDispatcher : MonoBehaviour
	{
		private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

		/// <summary>
		/// Never blocks the caller: the action is queued whether or not async is set.
		/// </summary>
		public static void Invoke( Action action, bool async )
		{
			queue.Enqueue( action );
		}

		void Update()
		{
			Action action;

			while ( queue.TryDequeue( out action ) )
			{
				action();
			}
		}
	}
}
