using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Norronor.Core
{
	/// <summary>
	/// JSON text to and from plain objects: objects are IDictionary&lt;string,object&gt;, arrays
	/// IList&lt;object&gt;, whole numbers long, other numbers double. The parsing is System.Text.Json's.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Returns null for null or malformed input instead of throwing.
		/// </summary>
		public static object Deserialize( string json )
		{
			if ( json == null )
			{
				return null;
			}

			try
			{
				using ( JsonDocument doc = JsonDocument.Parse( json ) )
				{
					return Convert( doc.RootElement );
				}
			}
			catch ( JsonException )
			{
				return null;
			}
		}

		/// <summary>
		/// One line of JSON for a dictionary, list, string, number, bool, DateTime or null.
		/// </summary>
		public static string Serialize( object obj )
		{
			return JsonSerializer.Serialize( obj );
		}

		private static object Convert( JsonElement element )
		{
			switch ( element.ValueKind )
			{
				case JsonValueKind.Object:
				{
					var dict = new Dictionary<string,object>();

					foreach ( JsonProperty property in element.EnumerateObject() )
					{
						dict[property.Name] = Convert( property.Value );
					}

					return dict;
				}

				case JsonValueKind.Array:
				{
					var list = new List<object>();

					foreach ( JsonElement item in element.EnumerateArray() )
					{
						list.Add( Convert( item ) );
					}

					return list;
				}

				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number:
				{
					long whole;
					return element.TryGetInt64( out whole ) ? (object) whole : element.GetDouble();
				}

				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
			}

			return null;
		}
	}
}
