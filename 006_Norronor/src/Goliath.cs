using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Net.Http;
using System.Security.Cryptography;
using Norronor.Core;

namespace Norronor
{
	/// <summary>
	/// This class contains a singleton implementation of Goliath. Events are queued, saved to
	/// disk and transmitted in packages by a timer.
	/// </summary>
	public class Goliath
    {
        /// <summary>
        /// One queued event. brace marks where its JSON object opens, so BuildBody can splice extra
        /// fields in front of the caller's fields.
        /// </summary>
        protected class Event: IComparable
        {
            public string userId;
            public string sessionId;
            public string type;
            public string json;
            /* Index of the opening curly bracket of the JSON object. */
            public int brace;
            public long timeCreated;

            /* Comparison for sorting: group events of the same type. */
            public int CompareTo( object obj )
            {
                // Used only by Array.Sort, which is not stable, so events of one type may change
                // order within a package.
                return type.CompareTo( (obj as Goliath.Event).type );
            }

            public Event()
            {
            }
        }

		/// <summary>
		/// Holder of the singleton instance.
		/// </summary>
		private class Singleton
		{
			internal static readonly Goliath instance;

			/// <summary>
			/// A static constructor to ensure it's initialized only once.
			/// </summary>
			static Singleton()
			{
				instance = new Goliath();
			}
		}

		protected int eventsPerPackage;
		protected int transmissionInterval;

		protected string apiKey;
		protected string hmacKey;
		protected string userId;
		protected string sessionId;

		protected List<Event> events;

		protected string savePath;
		protected string uri;

		/// <summary>
		/// Timer object to do scheduled upload of events.
		/// </summary>
		protected Timer timer;
		protected bool started;

		public string UserId
		{
			get { return userId; }
			set { userId = value; Logger.Log( string.Format( "[DEBUG] userId set to {0}", userId ) ); }
		}

		public string SessionId
		{
			get { return sessionId; }
			set { sessionId = value; Logger.Log( string.Format( "[DEBUG] sessionId set to {0}", sessionId ) ); }
		}

		public static Goliath Instance
		{
			get { return Singleton.instance; }
		}

		private Goliath()
		{
			eventsPerPackage = 20;
			transmissionInterval = 5000;

			/* Force reset in singleton semantics. */
			apiKey = null;
			hmacKey = null;
			userId = null;
			sessionId = null;
			events = null;
			savePath = null;
			uri = null;

			/* Timer object to do scheduled upload of events. */
			timer = null;
			started = false;

			Logger.Log( string.Format( "[INFO ] Goliath singleton created" ) );
		}

		~Goliath()
		{
			Stop();
		}

		/// <summary>
		/// Must run before Queue and Start, because events and timer stay null until here.
		/// </summary>
		public void Init( string apiKey,
		                  string hmacKey )
		{
			this.apiKey = apiKey;
			this.hmacKey = hmacKey;

			events = new List<Event>();

			savePath = Path.Combine( UnityEngine.Application.persistentDataPath, "Goliath.data" );
			// GOLIATH_SERVER_URL, if set, wins; otherwise the API key is the first host label.
			uri = Environment.GetEnvironmentVariable( "GOLIATH_SERVER_URL" ) ?? "https://" + apiKey + ".goliath.example";

			TimerCallback callback = new TimerCallback( TimerExpired );
			// The timer is created disarmed; Start arms it.
			timer = new Timer( callback, this, Timeout.Infinite, Timeout.Infinite );

			Logger.Log( string.Format( "[INFO ] Goliath initialized" ) );
			Logger.Log( string.Format( "[DEBUG] Goliath initialized with apiKey={0}", apiKey ) );
			Logger.Log( string.Format( "[DEBUG] Server URI is ({0})", uri ) );
		}

		public void Start()
		{
			Logger.Log( string.Format( "[INFO ] Goliath starting" ) );

			if ( started )
			{
				Logger.Log( string.Format( "[WARN ] Goliath was already started, exiting" ) );
				return;
			}

			if ( uri == null )
			{
				Logger.Log( string.Format( "[ERROR] Goliath not initialized, cannot start" ) );
				return;
			}

			Deserialize();
			// The first upload comes transmissionInterval ms (5000) after Start.
			timer.Change( transmissionInterval, Timeout.Infinite );
			started = true;

			Logger.Log( string.Format( "[INFO ] Goliath started" ) );
		}

		public void Stop()
		{
			Logger.Log( string.Format( "[INFO ] Goliath stopping" ) );

			if ( ! started )
			{
				Logger.Log( string.Format( "[WARN ] Goliath was already stopped, exiting" ) );
				return;
			}

			timer.Change( Timeout.Infinite, Timeout.Infinite );
			started = false;
			Serialize();

			/* The saved file holds the queue now; Start loads it back. */
			lock ( events )
			{
				events.Clear();
			}

			Logger.Log( string.Format( "[INFO ] Goliath stopped" ) );
		}

		// json must have the form: ws*{...}ws* (ws stands for whitespace; * for zero or more repetitions)
		public bool Queue( string eventType, string json )
		{
			Logger.Log( string.Format( "[INFO ] Posting event {0} to the queue", eventType ) );
			Logger.Log( string.Format( "[DEBUG] Posting event {0} {1} to the queue", eventType, json ) );

			do
			{
				if ( userId == null || sessionId == null )
				{
					Logger.Log( string.Format( "[ERROR] userId and/or sessionId were not set, cannot post the event" ) );
					break;
				}

				// Only the first '{' is located. Text before it is dropped when the body is built.
				int brace = json.IndexOf( '{' );

				if ( brace == -1 )
				{
					Logger.Log( string.Format( "[ERROR] The event does not contain a JSON object" ) );
					break;
				}

				Event evt = new Event();

				evt.userId = userId;
				evt.sessionId = sessionId;
				evt.type = eventType;
				evt.json = json;
				evt.brace = brace;

				// Local time in 100 ns ticks; BuildBody divides by 10000 to get milliseconds.
				evt.timeCreated = DateTime.Now.Ticks;

				lock ( events )
				{
					events.Add( evt );
				}

				// Each queued event reschedules the timer to 1 ms, replacing the pending 5 s wait.
				// Before Start or after Stop it only waits in the queue.
				Logger.Log( string.Format( "[INFO ] Event queued" ) );

				/* Send ASAP. */
				if ( started )
				{
					timer.Change( 1, Timeout.Infinite );
				}

				return true;
			}
			while ( false );

			return false;
		}

		/* Timer callback. */
		public void TimerExpired( object state )
		{
			Logger.Log( string.Format( "[INFO ] Timer expired, trasmitting and serializing the state" ) );

			Goliath goliath = state as Goliath;

			try
			{
				goliath.Transmit();

				// After Stop the file holds Stop's save, and what Transmit put back waits in
				// memory for Start.
				if ( started )
				{
					goliath.Serialize();
				}
			}
			catch ( Exception e )
			{
				Logger.Log( string.Format( "[ERROR] Error transmitting or serializing: {0}",
				                           e.ToString() ) );
			}
			finally
			{
				// The timer is one-shot, so rearming it here keeps the cycle going, even after an
				// error, until Stop.
				if ( started )
				{
					timer.Change( transmissionInterval, Timeout.Infinite );
				}
			}

			return;
		}

        protected string BuildBody( out Event[] package )
        {
            int size;
            string currType;
			StringBuilder builder;
            long now;

            lock (events)
            {
                // At most eventsPerPackage (20) per tick; 45 queued events go out as 20, 20 and 5.
                int pkgSize = Math.Min(events.Count, eventsPerPackage);

                if (pkgSize == 0)
                {
                    package = null;
                    return null;
                }

                // A package carries one user and session: it ends before an event of another.
                for (int n = 1; n < pkgSize; n++)
                {
                    if (events[n].userId != events[0].userId || events[n].sessionId != events[0].sessionId)
                    {
                        pkgSize = n;
                        break;
                    }
                }

                package = new Event[pkgSize];
                events.CopyTo(0, package, 0, pkgSize);
                // Events leave the queue before sending; Transmit puts them back if the upload
                // throws.
                events.RemoveRange(0, pkgSize);

                Logger.Log( string.Format( "[DEBUG] Added {0} events to the package for transmission", pkgSize ) );
            }

            /* Sort the events by type. */
            Array.Sort(package);

            /* Estimate the size of the StringBuilder allocation needed to prevent dynamic resizing.
               128: adding constant stuff, first timestamp and separators + more.
               128 + (128 + content): per type and per event */
            size = 128 + package[0].userId.Length + package[0].sessionId.Length;
            currType = null;

            for (int i = 0; i < package.Length; i++)
            {
                Event evt = package[i];

                if (currType != evt.type)
                {
                    currType = evt.type;
                    size += 128;
                }

                size += 128;
                size += evt.json.Length;
            }

            // The estimate only sets the initial capacity; a low guess just makes the builder
            // grow.
            builder = new StringBuilder(size);
            now = DateTime.Now.Ticks;

            builder.Append("{\"global_parameters\":{\"timestamp\":")
                   .Append(now)
                   .Append(",\"user_id\":\"")
                   .Append(package[0].userId)
                   .Append("\",\"session_id\":\"")
                   .Append(package[0].sessionId)
                   .Append("\"},\"events\":{");

            currType = null;

            for (int i = 0; i < package.Length; i++)
            {
                Event evt = package[i];

                if (evt.type != currType)
                {
                    if (currType != null)
                    {
                        builder.Append("],");
                    }

                    currType = evt.type;
                    builder.Append('\"')
                           .Append(currType)
                           .Append("\":[");
                }
                else
                {
                    builder.Append(',');
                }

                // The timestamp is ticks / 10000, counted from DateTime.MinValue, not the Unix
                // epoch; 25,000,000 ticks give 2500.
                builder.Append("{\"timestamp\":")
                       .Append(evt.timeCreated / 10000);

                builder.Append(",\"event_age\":")
                       .Append((now - evt.timeCreated) / 10000);

                bool isEmptyObj = true;

                // There is no bound check. This relies on the JSON holding a non-whitespace
                // character after the brace, which a well-formed object always does.
                for (int j = evt.brace + 1; ; j++)
                {
                    if (!char.IsWhiteSpace(evt.json, j))
                    {
                        /* Check if the object is empty so as not to add a comma. */
                        isEmptyObj = evt.json[j] == '}';

                        break;
                    }
                }

                if (!isEmptyObj)
                {
                    builder.Append(',');
                    // Copies everything after the opening brace, closing brace included: {"a":1}
                    // becomes {"timestamp":T,"event_age":A,"a":1}.
                    builder.Append(evt.json, evt.brace + 1, evt.json.Length - evt.brace - 1);
                }
                else
                {
                    builder.Append('}');
                }
            }

            // Closes the last type array, the events object and the root.
            return builder.Append("]}}").ToString();
        }

		protected void Transmit()
		{
			Logger.Log( string.Format( "[INFO ] Transmitting events" ) );

			Event[] package;
			string body = BuildBody(out package);

			if ( body == null )
			{
				Logger.Log( string.Format( "[INFO ] There are no events to transmit" ) );
				return;
			}

			Logger.Log( string.Format( "[DEBUG] Event package is {0}", body ) );

			try
			{
				using ( HttpClient http = new HttpClient() )
				{
					// The checksum covers the exact body string; any change to the body after this
					// point would break the signature.
					string checksum = Checksum( body );
					http.DefaultRequestHeaders.Clear();
					http.DefaultRequestHeaders.Add( "Accept", "application/json" );
					http.DefaultRequestHeaders.Add( "apikey", apiKey );
					http.DefaultRequestHeaders.Add( "checksum", checksum );

					Logger.Log( string.Format( "[DEBUG] Added headers to the request apiKey: {0} and checksum: {1}", apiKey, checksum ) );
					Logger.Log( string.Format( "[DEBUG] Making HTTP request" ) );

					// StringContent encodes the body as UTF-8 by default, matching the bytes
					// Checksum hashes.
					var task = http.PostAsync( uri,  new StringContent( body ) );
					/* Block until the request is complete. */
					task.Wait();
					task.Result.EnsureSuccessStatusCode();

					Logger.Log( string.Format( "[DEBUG] Reading server response" ) );

					var task2 = task.Result.Content.ReadAsStringAsync();
					task2.Wait();
					string response = task2.Result;

					Logger.Log( string.Format( "[DEBUG] Received response {0}", response ) );

					// Only a success status counts as delivered; an error status throws and
					// requeues, as any other exception does.
					GoliathEvents.send( Json.Deserialize( response ) );
				}
			}
			catch ( Exception e )
			{
				Logger.Log( string.Format( "[ERROR] Error transmitting events: {0}",
				                           e.ToString() ) );
				Logger.Log( string.Format( "[INFO ] Requeuing events" ) );
				lock ( events )
				{
					// Failed events go back to the front, sorted by type, so they are sent first
					// next time.
					events.InsertRange( 0, package );
				}
			}
		}

		protected string Checksum( string data )
		{
			// A Base64 HMAC-SHA1 of the UTF-8 body: a 20-byte digest gives 28 characters.
			using ( HMACSHA1 hmac = new HMACSHA1( Encoding.UTF8.GetBytes( hmacKey ) ) )
			{
				byte[] digest = Encoding.UTF8.GetBytes( data );
				return Convert.ToBase64String( hmac.ComputeHash( digest ) );
			}
		}

		protected void Serialize()
		{
			Logger.Log( string.Format( "[INFO ] Serializing events to {0}", savePath ) );

			Event[] package;

			// The queue is copied under the lock so the file is written without holding it.
			lock ( events )
			{
				int cnt = events.Count;
				package = new Event[cnt];
				events.CopyTo( 0, package, 0, cnt );
			}

			// The file is overwritten with the whole queue each time. brace is not stored;
			// Deserialize recomputes it.
			using ( StreamWriter file = File.CreateText( savePath ) )
			{
				for ( int i = 0; i < package.Length; i++ )
				{
					Event evt = package[i];
					/* One "key value" pair per line, each event closed by "end". */
					file.Write( "userId " );
					file.WriteLine( evt.userId );
					file.Write( "sessionId " );
					file.WriteLine( evt.sessionId );
					file.Write( "type " );
					file.WriteLine( evt.type );
					file.Write( "json " );
					// ids and type must not contain line breaks, or the reader splits them into
					// separate keys. In json they can only stand between tokens, so they are
					// written as spaces, which keeps brace in place.
					file.WriteLine( evt.json.Replace( '\r', ' ' ).Replace( '\n', ' ' ) );
					file.Write( "timeCreated " );
					file.WriteLine( evt.timeCreated );
					file.WriteLine( "end" );
				}

				file.Close();
			}

			Logger.Log( string.Format( "[INFO ] {0} events serialized", package.Length ) );
		}

		/// <summary>
		/// Hashes the bytes before the first space with FNV-1a and returns the rest as content.
		/// "type level_up" gives the hash of "type" and the content "level_up".
		/// </summary>
		protected uint Hash( string str,
		                     out string content )
		{
			uint fnv32 = 2166136261u;

			/* Please use only ASCII keys obviously. */
			byte[] utf8 = Encoding.UTF8.GetBytes( str );
			int i;

			for ( i = 0; i < utf8.Length; i++)
			{
				byte c = utf8[i];

				if ( c == ' ' )
				{
					break;
				}

				/* Standard FNV-1a algorithm. */
				fnv32 ^= c;
				fnv32 *= 0x01000193;
			}

			/* Skip the space, if any. */
			if ( ++i < str.Length )
			{
				content = str.Substring( i );
			}
			else
			{
				content = "";
			}

			return fnv32;
		}

		protected void Deserialize()
		{
			Logger.Log( string.Format( "[INFO ] Deserializing events from {0}", savePath ) );

			try
			{
				Event evt = new Event();
				int i = 0;
				uint key;
				string str;

				// A missing file throws and is logged. Loaded events are appended to whatever is
				// already queued, and lines with unknown keys are ignored.
				foreach ( string line in File.ReadAllLines( savePath ) )
				{
					key = Hash( line, out str );

					switch( key )
					{
						case 1787721130: /* "end" */
						{
							lock ( events )
							{
								events.Add( evt );
							}

							// i counts only events closed by "end"; fields after the last "end"
							// are dropped.
							++i;
							evt = new Event();

							break;
						}

						case 301557727: /* "userId" */
						{
							evt.userId = str;
							break;
						}

						case 3190137690: /* "sessionId" */
						{
							evt.sessionId = str;
							break;
						}

						case 1361572173: /* "type" */
						{
							evt.type = str;
							break;
						}

						case 916562499: /* "json" */
						{
							evt.json = str;

							/* Precompute the "brace" offset. */
							evt.brace = evt.json.IndexOf( '{' );

							break;
						}

						case 300428508: /* "timeCreated" */
						{
							// A value that fails to parse leaves timeCreated at 0.
							long.TryParse( str, out evt.timeCreated );

							break;
						}
					}
				} /* for each line in savePath */

				Logger.Log( string.Format( "[INFO ] {0} events deserialized", i ) );

			} /* try */
			catch ( Exception e )
			{
				Logger.Log( string.Format( "[ERROR] Error deserializing events: {0}",
				                           e.ToString() ) );
			}
		} /* method */

	} /* class */
} /* namespace */
