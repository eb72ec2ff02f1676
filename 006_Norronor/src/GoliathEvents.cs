/*
 * Turns the server's JSON reply to an event upload into typed objects published to the app.
 * Goliath.Transmit passes the deserialized response to send, which walks its "content" list and
 * picks a handler by each item's "type" string. Each handler builds a ContentManagement, Libra or
 * Optimove object and hands its publishing, on a channel named like the type, to
 * UnityThreadDispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using Norronor.Core;

namespace Norronor
{
	public static class GoliathEvents
    {
		public class ContentManagement
		{
			public string Key { get; protected set; }
			public object Value { get; protected set; }

			public ContentManagement( string key, object value )
			{
				Key = key;
				Value = value;
			}
		}

		public class Libra
		{
			public string Trial { get; protected set; }
			public string Group { get; protected set; }

			public Libra( string trial, string group )
			{
				Trial = trial;
				Group = group;
			}
		}

		public class Optimove
		{
			public long TemplateId { get; protected set; }
			public DateTime EndDate { get; protected set; }

			public Optimove( long templateId, DateTime endDate )
			{
				TemplateId = templateId;
				EndDate = endDate;
			}
		}

		public static void send( object obj )
		{
			try
			{
				// A missing key or an unexpected shape, here or in a handler, throws and is caught
				// below, which also skips the rest of the list.
				IDictionary<string,object> dict = obj as IDictionary<string,object>;
				IList<object> list = dict["content"] as IList<object>;
				string type;

				foreach ( object content in list )
				{
					dict = content as IDictionary<string,object>;
					type = dict["type"] as string;

					if ( type == "cms" )
					{
						SendContentManagement( dict );
					}
					else if ( type == "libra" )
					{
						SendLibra( dict );
					}
					else if ( type == "optimove" )
					{
						SendOptimove( dict );
					}
					else
					{
						Logger.Log( string.Format( "[ERROR] Unknown event {0}: {1}", type, dict ) );
					}
				}
			}
			catch ( Exception e )
			{
				Logger.Log( string.Format( "[ERROR] {0}", e.ToString() ) );
			}
		}

		private static void SendContentManagement( IDictionary<string,object> dict )
		{
			/* model: CMS_1.2_default; segment: {"is_test_device":true,"lang":"*"}*/

			string key = dict["model"] as string;
			string str = dict["segment"] as string;
			object value2 = Json.Deserialize( str );

			// A null parse result counts as a JSON null only when the text is literally "null";
			// otherwise the segment string itself becomes the value.
			if ( value2 == null && str != "null" )
			{
				value2 = str;
			}

			ContentManagement evt = new ContentManagement( key, value2 );

			UnityThreadDispatcher.Invoke( delegate()
			{
				EventDispatcher.GlobalInstance.Publish( "cms", evt);
				Logger.Log( string.Format( "[INFO ] Sent event {0}", evt.GetType().ToString() ) );
				return;
			}, true );
		}

		private static void SendLibra( IDictionary<string,object> dict )
		{
			// Only the first pair whose key is not "type" is used: its key becomes Trial, its
			// value, if a string, becomes Group, and the method returns after publishing it. With
			// no such pair the error below is logged.
			foreach ( KeyValuePair<string,object> pair in dict )
			{
				if ( pair.Key == "type" )
				{
					continue;
				}

				string key = pair.Key;
				string value = pair.Value as string;
				Libra evt = new Libra( key, value );

				UnityThreadDispatcher.Invoke( delegate()
				{
					EventDispatcher.GlobalInstance.Publish( "libra", evt);
					Logger.Log( string.Format( "[INFO ] Sent event {0}", evt.GetType().ToString() ) );
					return;
				}, true );

				return;
			}

			Logger.Log( string.Format( "[ERROR] Failed to decode a Libra event from {0}", dict ) );
		}

		private static void SendOptimove( IDictionary<string,object> dict )
		{
			/* {"type":"optimove","content":[{"end_date_ts":1517498002,"start_date_ts":1516114182,"template_id":1000042}]} */

			// The template's fields are in the item's own content list.
			dict = ( dict["content"] as IList<object> )[0] as IDictionary<string,object>;
			// A value that is not a boxed long gives null here, and .Value then throws, which send
			// catches.
			long? templateId = dict["template_id"] as long?;
			long? endDate = dict["end_date_ts"] as long?;

			// end_date_ts is taken as seconds after the Unix epoch, and the resulting DateTime has
			// Unspecified kind.
			DateTime date = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified ).AddSeconds(endDate.Value);

			Optimove evt = new Optimove( templateId.Value, date );

			UnityThreadDispatcher.Invoke( delegate()
			{
				EventDispatcher.GlobalInstance.Publish( "optimove", evt );
				Logger.Log( string.Format( "[INFO ] Sent event {0}", evt.GetType().ToString() ) );
				return;
			}, true );
		}
    }
}
