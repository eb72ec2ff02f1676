using System;
using System.Collections.Generic;

namespace Norronor.Core
{
	/// <summary>
	/// Publish/subscribe by event type. Subscribing and publishing may happen on any thread; the
	/// handlers run on the publisher's thread.
	/// </summary>
	public class EventDispatcher
	{
		private class Subscriber
		{
			public object owner;
			public Action<string, object[]> handler;
			public string[] eventTypes;
		}

		private static readonly EventDispatcher globalInstance = new EventDispatcher();

		private readonly List<Subscriber> subscribers = new List<Subscriber>();

		public static EventDispatcher GlobalInstance
		{
			get { return globalInstance; }
		}

		public void AddSubscriber( object owner, Action<string, object[]> handler, params string[] eventTypes )
		{
			lock ( subscribers )
			{
				subscribers.Add( new Subscriber { owner = owner, handler = handler, eventTypes = eventTypes } );
			}
		}

		public void Publish( string eventType, params object[] args )
		{
			Subscriber[] current;

			// Handlers run outside the lock so that one may subscribe or publish in turn.
			lock ( subscribers )
			{
				current = subscribers.ToArray();
			}

			foreach ( Subscriber subscriber in current )
			{
				if ( Array.IndexOf( subscriber.eventTypes, eventType ) != -1 )
				{
					subscriber.handler( eventType, args );
				}
			}
		}
	}
}
