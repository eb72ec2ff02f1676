// Stands in for the remote analytics server that receives the game's event packages, and for the
// IP-to-country look-up service the game asks for the player's country. Listens on loopback
// (127.0.0.1) only, on a free port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Stubs
{
	public class AnalyticsServer : IDisposable
	{
		/// <summary>One event from an accepted package; Json is the event object as received.</summary>
		public class ReceivedEvent
		{
			public string Type { get; }
			public string UserId { get; }
			public string SessionId { get; }
			public string Json { get; }

			public ReceivedEvent( string type, string userId, string sessionId, string json )
			{
				Type = type;
				UserId = userId;
				SessionId = sessionId;
				Json = json;
			}
		}

		private readonly string apiKey;
		private readonly byte[] hmacKey;
		private readonly List<ReceivedEvent> events = new List<ReceivedEvent>();
		private HttpListener listener;
		private Thread loop;
		private int accepted, refused;

		public string EventsUrl { get; private set; }
		public string CountryUrl { get; private set; }
		public int PackagesAccepted => Volatile.Read( ref accepted );
		public int PackagesRefused => Volatile.Read( ref refused );

		/// <summary>A copy of every event received so far, in arrival order.</summary>
		public List<ReceivedEvent> Events
		{
			get { lock ( events ) return new List<ReceivedEvent>( events ); }
		}

		public AnalyticsServer( string apiKey, string hmacKey )
		{
			this.apiKey = apiKey;
			this.hmacKey = Encoding.UTF8.GetBytes( hmacKey );
		}

		public void Start()
		{
			if ( listener != null )
				throw new InvalidOperationException( "already started" );

			// The port found free can be taken before HttpListener binds it, so try again then.
			for ( int attempt = 0; ; attempt++ )
			{
				TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
				probe.Start();
				int port = ( (IPEndPoint) probe.LocalEndpoint ).Port;
				probe.Stop();

				string prefix = "http://127.0.0.1:" + port + "/";
				HttpListener l = new HttpListener();
				l.Prefixes.Add( prefix );
				try
				{
					l.Start();
				}
				catch ( HttpListenerException ) when ( attempt < 9 )
				{
					l.Close();
					continue;
				}

				listener = l;
				EventsUrl = prefix + "events";
				CountryUrl = prefix + "country";
				break;
			}

			loop = new Thread( Loop ) { IsBackground = true, Name = "AnalyticsServer" };
			loop.Start( listener );
		}

		public void Stop()
		{
			HttpListener l = Interlocked.Exchange( ref listener, null );
			if ( l == null )
				return;
			// Closing ends the loop's wait; the background loop is not waited for.
			l.Close();
		}

		public void Dispose()
		{
			Stop();
		}

		private void Loop( object state )
		{
			HttpListener l = (HttpListener) state;
			while ( true )
			{
				HttpListenerContext ctx;
				try
				{
					ctx = l.GetContext();
				}
				catch ( Exception ) when ( ! l.IsListening )
				{
					return;	// Stop closed the listener.
				}
				catch ( HttpListenerException )
				{
					continue;
				}
				ThreadPool.QueueUserWorkItem( _ => Handle( ctx ) );
			}
		}

		private void Handle( HttpListenerContext ctx )
		{
			int status;
			string reply;
			try
			{
				string path = ctx.Request.Url.AbsolutePath;
				string method = ctx.Request.HttpMethod;

				if ( path == "/events" )
				{
					if ( method == "POST" )
						status = Package( ctx.Request, out reply );
					else
						status = Error( 405, "method not allowed", out reply );
				}
				else if ( path == "/country" )
				{
					if ( method == "GET" )
					{
						// Only loopback can reach this listener, and a real look-up service has
						// no country for loopback or private addresses.
						status = 200;
						reply = "{\"country\":{\"code\":null}}";
					}
					else
						status = Error( 405, "method not allowed", out reply );
				}
				else
					status = Error( 404, "not found", out reply );
			}
			catch ( Exception )
			{
				status = Error( 500, "internal error", out reply );
			}

			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes( reply );
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write( bytes, 0, bytes.Length );
				ctx.Response.Close();
			}
			catch ( Exception )
			{
				ctx.Response.Abort();	// The client went away.
			}
		}

		private int Package( HttpListenerRequest req, out string reply )
		{
			byte[] body;
			using ( MemoryStream ms = new MemoryStream() )
			{
				req.InputStream.CopyTo( ms );
				body = ms.ToArray();
			}

			if ( req.Headers["apikey"] != apiKey )
				return Refuse( 401, "unknown api key", out reply );

			// The checksum is the Base64 HMAC-SHA1 of the body bytes exactly as sent.
			byte[] expected;
			using ( HMACSHA1 hmac = new HMACSHA1( hmacKey ) )
				expected = Encoding.ASCII.GetBytes( Convert.ToBase64String( hmac.ComputeHash( body ) ) );
			byte[] given = Encoding.ASCII.GetBytes( req.Headers["checksum"] ?? "" );
			if ( ! CryptographicOperations.FixedTimeEquals( expected, given ) )
				return Refuse( 403, "bad checksum", out reply );

			string userId;
			List<ReceivedEvent> received = new List<ReceivedEvent>();
			try
			{
				using ( JsonDocument doc = JsonDocument.Parse( body ) )
				{
					JsonElement global = doc.RootElement.GetProperty( "global_parameters" );
					userId = global.GetProperty( "user_id" ).GetString();
					string sessionId = global.GetProperty( "session_id" ).GetString();
					global.GetProperty( "timestamp" ).GetInt64();

					foreach ( JsonProperty type in doc.RootElement.GetProperty( "events" ).EnumerateObject() )
					{
						foreach ( JsonElement evt in type.Value.EnumerateArray() )
						{
							evt.GetProperty( "timestamp" ).GetInt64();
							evt.GetProperty( "event_age" ).GetInt64();
							received.Add( new ReceivedEvent( type.Name, userId, sessionId, evt.GetRawText() ) );
						}
					}
					if ( userId == null || sessionId == null )
						throw new FormatException();
				}
			}
			catch ( Exception e ) when ( e is JsonException || e is InvalidOperationException ||
			                             e is KeyNotFoundException || e is FormatException )
			{
				return Refuse( 400, "malformed package", out reply );
			}

			lock ( events )
				events.AddRange( received );
			Interlocked.Increment( ref accepted );

			// The user's trial group: a stable sum of the id's UTF-8 bytes, mod 3.
			int sum = 0;
			foreach ( byte b in Encoding.UTF8.GetBytes( userId ) )
				sum += b;
			reply = "{\"content\":[{\"type\":\"libra\",\"gravity\":\"" + "ABC"[sum % 3] + "\"}]}";
			return 200;
		}

		private int Refuse( int status, string message, out string reply )
		{
			Interlocked.Increment( ref refused );
			return Error( status, message, out reply );
		}

		private static int Error( int status, string message, out string reply )
		{
			reply = "{\"error\":\"" + message + "\"}";
			return status;
		}
	}
}
