using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Norronor.Core;

namespace Norronor
{
	/// <summary>
	/// This class provides a minimal implementation to fill some of the fields of the event
	/// structures that were not set by the caller.
	///
	/// The fill functions use a callback to return the event so that some fields can be filled
	/// asynchronously. These may rely on platform-dependent operations.
	/// </summary>
	public class GoliathFill
	{
		/// <summary>
		/// Value to fill the "session_length" field of the session event. It's the difference
		/// between the current date and the start of the session.
		/// </summary>
		private static long sessionBegin;

		/// <summary>
		/// This method fills the init event asynchronously because the country may be obtained
		/// from a webservice.
		/// </summary>
		/// <param name="evt">An instance of the GoliathCustom.Init class</param>
		/// <param name="cb">A callback to call when the event is filled</param>
		public static void RequestFillInit( GoliathCustom.Init evt, Action cb )
		{
			try
			{
				// Filling Init restarts the clock that RequestFillSession reads, so session
				// lengths count from the last Init or Session fill.
				sessionBegin = DateTime.Now.Ticks;

				// Each field is filled only when the caller left it unset, so values set by the
				// caller are kept.
				if ( ! evt.IsLoginTypeSet )
				{
					evt.LoginType = "guest";
				}

				if ( ! evt.IsPlatformSet )
				{
					evt.Platform = GetPlatform();
				}

				// When the country has to be looked up, cb runs later on a thread-pool thread; on
				// the other paths it runs before this method returns.
				if ( ! evt.IsCountrySet )
				{
					// The country is cached in the persistent data folder so it survives restarts
					// and later launches skip the lookup.
					string countryPath = Path.Combine( UnityEngine.Application.persistentDataPath,
					                                   "Country.data" );

					/* To avoid fetching it again and again. */
					GetSavedCountry( countryPath, delegate( string country )
					{
						// Null means no saved file, an unreadable file or an empty one; only then
						// is the webservice asked.
						if ( country != null )
						{
							evt.Country = country;
							Logger.Log( "[INFO ] Used saved country" );
							cb();
							return;
						}

						GetCountryFromWebservice( delegate( string country2 )
						{
							if ( country2 != null )
							{
								Logger.Log( "[INFO ] Used country from webservice" );
								// Only a webservice answer is saved, so a launch that fell back to
								// the locale tries the webservice again next time.
								SaveCountry( countryPath, country2 );
							}
							else
							{
								Logger.Log( "[INFO ] Used country from locale" );
								// This fallback is a language code such as "en", or "--" or "??",
								// not a country code.
								country2 = GetSystemLanguage();
							}

							evt.Country = country2;
							cb();
							return;
						});
						return;
					});
				}
				else
				{
					cb();
				}
			}
			catch ( Exception e )
			{
				Logger.Log( string.Format( "[ERROR] Error filling the Init event: {0}",
				                           e.ToString() ) );
				// The callback also runs on failure, so the caller carries on with whatever fields
				// were filled before the exception.
				cb();
			}
		}

		/// <summary>
		/// This method fills the client init event asynchronously because the advertisng ID is
		/// filled asynchronously in some platforms, e.g. iOS.
		/// </summary>
		/// <param name="evt">An instance of the GoliathCustom.ClientInit class</param>
		/// <param name="cb">A callback to call when the event is filled</param>
		public static void RequestFillClientInit( GoliathCustom.ClientInit evt, Action cb )
		{
			try
			{
				if ( ! evt.IsBundleIdSet )
				{
					evt.BundleId = UnityEngine.Application.identifier;
				}

				if ( ! evt.IsTimezoneSet )
				{
					evt.Timezone = GetTimezoneOffset();
				}

				if ( ! evt.IsVendorIdSet )
				{
					/* This is the same as the BundleId. */
					evt.VendorId = UnityEngine.Application.identifier;
				}

				if ( ! evt.IsDeviceNameSet )
				{
					evt.DeviceName = UnityEngine.SystemInfo.deviceName;
				}

				if ( ! evt.IsDeviceTypeSet )
				{
					evt.DeviceType = GetDeviceType();
				}

				if ( ! evt.IsDeviceArchitectureSet )
				{
					evt.DeviceArchitecture = UnityEngine.SystemInfo.processorType;
				}

				if ( ! evt.IsOsVersionSet )
				{
					evt.OsVersion = UnityEngine.SystemInfo.operatingSystem;
				}

				if ( ! evt.IsDeviceLanguageSet )
				{
					evt.DeviceLanguage = GetSystemLanguage();
				}

				if ( ! evt.IsClientGameVersionSet )
				{
					evt.ClientGameVersion = UnityEngine.Application.version;
				}

				if ( ! evt.IsDeviceDisplayHeightSet )
				{
					evt.DeviceDisplayHeight = UnityEngine.Screen.height;
				}

				if ( ! evt.IsDeviceDisplayWidthSet )
				{
					evt.DeviceDisplayWidth = UnityEngine.Screen.width;
				}

				if ( ! evt.IsDeviceNrCoresSet )
				{
					evt.DeviceNrCores = UnityEngine.SystemInfo.processorCount;
				}

				if ( ! evt.IsDeviceRamSet )
				{
					evt.DeviceRam = UnityEngine.SystemInfo.systemMemorySize;
				}

				if ( ! evt.IsUserVarSet )
				{
					// True only where Unity can check genuineness and the check failed; false on
					// platforms without the check.
					evt.UserVar = UnityEngine.Application.genuineCheckAvailable &&
					              ! UnityEngine.Application.genuine;
				}

				if ( ! evt.IsClientModuleVersionSet )
				{
					evt.ClientModuleVersion = typeof(Goliath).Assembly.GetName().Version + "-unity";
				}

				// One request supplies both values, so it is made if either is unset, but only the
				// unset ones are overwritten.
				if ( ! evt.IsDeviceIdSet || ! evt.IsAdvertisingTrackingEnabledSet )
				{
					// A false return means the platform does not support the request and its
					// delegate will not run, so cb has to be called here.
					if ( ! UnityEngine.Application.RequestAdvertisingIdentifierAsync(
						delegate( string advertisingId,
                                  bool trackingEnabled,
                                  string error )
					{
						if ( ! evt.IsDeviceIdSet )
						{
							evt.DeviceId = advertisingId;
						}

						if (  ! evt.IsAdvertisingTrackingEnabledSet )
						{
							evt.AdvertisingTrackingEnabled = trackingEnabled;
						}

						// This may run after RequestFillClientInit has returned.
						cb();
						return;
					}) )
					{
						Logger.Log( "[WARN ] Unsupported call to Application.RequestAdvertisingIdentifierAsync" );
						// Without the platform call, an unset DeviceId becomes an empty string and
						// AdvertisingTrackingEnabled is left as it was.
						if ( ! evt.IsDeviceIdSet )
						{
							evt.DeviceId = "";
						}
						cb();
					}
				}
				else
				{
					cb();
				}
			}
			catch ( Exception e )
			{
				Logger.Log( string.Format( "[ERROR] Error filling the ClientInit event: {0}",
				                           e.ToString() ) );
				cb();
			}
		}

		/// <summary>
		/// This method fills the session event synchronously.
		/// </summary>
		/// <param name="evt">An instance of the GoliathCustom.Session class</param>
		/// <param name="cb">A callback to call when the event is filled</param>
		public static void RequestFillSession( GoliathCustom.Session evt, Action cb )
		{
			try
			{
				if ( ! evt.IsSessionLengthSet )
				{
					long x = DateTime.Now.Ticks;
					// Ticks are 100 ns, so there are 10,000,000 per second; 1,800,000,000 ticks
					// apart gives 180 seconds. The division truncates.
					evt.SessionLength = ( x - sessionBegin ) / 10000000L;
					// Moving the start forward makes each Session event report only the time since
					// the previous fill.
					sessionBegin = x;
				}

				cb();
			}
			catch ( Exception e )
			{
				Logger.Log( string.Format( "[ERROR] Error filling the Session event: {0}",
				                           e.ToString() ) );
				cb();
			}
		}

		/// <summary>
		/// Reports on the current platform.
		/// </summary>
		/// <returns>A string</returns>
		protected static string GetPlatform()
		{
			// GetDeviceType compares against "ios" and "android", so those two strings must stay
			// in step with it. Unlisted platforms give "?".
			switch ( UnityEngine.Application.platform )
			{
				case UnityEngine.RuntimePlatform.OSXEditor:      return "osx_editor";
				case UnityEngine.RuntimePlatform.OSXPlayer:      return "osx";
				case UnityEngine.RuntimePlatform.WindowsPlayer:  return "windows";
				case UnityEngine.RuntimePlatform.WindowsEditor:  return "windows_editor";
				case UnityEngine.RuntimePlatform.IPhonePlayer:   return "ios";
				case UnityEngine.RuntimePlatform.Android:        return "android";
				case UnityEngine.RuntimePlatform.LinuxPlayer:    return "linux";
				case UnityEngine.RuntimePlatform.WebGLPlayer:    return "webgl";
				case UnityEngine.RuntimePlatform.MetroPlayerX86: return "win32";
				case UnityEngine.RuntimePlatform.MetroPlayerX64: return "win64";
				case UnityEngine.RuntimePlatform.MetroPlayerARM: return "win_arm";
				case UnityEngine.RuntimePlatform.PS4:            return "ps4";
				case UnityEngine.RuntimePlatform.XboxOne:        return "xbox_one";
				case UnityEngine.RuntimePlatform.tvOS:           return "tvos";
			}

			return "?";
		}

		/// <summary>
		/// Gets an previously saved country string.
		/// </summary>
		/// <param name="countryPath">Where the string is saved</param>
		/// <param name="cb">A callback to call when the country is obtained</param>
		protected static void GetSavedCountry( string countryPath,
		                                       Action<string> cb )
		{
			try
			{
				Logger.Log( string.Format( "[INFO ] Getting saved country from {0}", countryPath ) );

				// The read runs on a Task to keep file IO off the caller's thread, so cb runs on a
				// thread-pool thread.
				Task task = new Task( delegate()
				{
					string country = null;

					try
					{
						// Only the first line is used; an empty file throws here and is reported
						// as null.
						country = File.ReadAllLines( countryPath )[0];
						Logger.Log( string.Format( "[INFO ] Got saved country {0}", country ) );
					}
					catch ( Exception e )
					{
						Logger.Log( string.Format( "[ERROR] Error getting saved country: {0}",
						                           e.ToString() ) );
					}

					// Outside the try, so an exception thrown by cb is not taken for a failed
					// read and cb runs once.
					cb( country );
					return;
				});

				task.Start();
			}
			catch ( Exception e )
			{
				Logger.Log( string.Format( "[ERROR] Error getting saved country: {0}",
				                           e.ToString() ) );
				cb( null );
			}
		}

		/// <summary>
		/// Saves a country string.
		/// </summary>
		/// <param name="countryPath">Where to save the string</param>
		/// <param name="country">The country string</param>
		protected static void SaveCountry( string countryPath,
		                                   string country )
		{
			try
			{
				Logger.Log( string.Format( "[INFO ] Saving country {0} to {1}",
				                           country,
				                           countryPath ) );

				// Nobody waits for this write; RequestFillInit continues at once and a failed
				// write is only logged.
				Task task = new Task( delegate()
				{
					try
					{
						// CreateText replaces any earlier file, so the file holds just the latest
						// country.
						using ( StreamWriter writer = File.CreateText( countryPath ) )
						{
							writer.WriteLine( country );
							writer.Close();
						}
					}
					catch ( Exception e )
					{
						Logger.Log( string.Format( "[ERROR] Error saving country: {0}",
						                           e.ToString() ) );
					}
					return;
				});

				task.Start();
			}
			catch ( Exception e )
			{
				Logger.Log( string.Format( "[ERROR] Error saving country: {0}",
				                           e.ToString() ) );
			}
		}

		/// <summary>
		/// Fetches the country string from a webservice.
		/// </summary>
		/// <param name="cb">A callback to call when the country string is obtained</param>
		protected static void GetCountryFromWebservice( Action<string> cb )
		{
			try
			{
				Logger.Log( string.Format( "[INFO ] Getting country from webservice" ) );

				/* Disposed when the request completes, disposing earlier cancels the request. */
				HttpClient http = new HttpClient();
				String uri = Environment.GetEnvironmentVariable( "GOLIATH_COUNTRY_URL" ) ?? "https://ip2c.example/";

				// The continuation runs on a thread-pool thread; if the request failed,
				// task.Result throws and null is reported.
				http.GetAsync( uri ).ContinueWith( delegate( Task<HttpResponseMessage> task )
				{
					String country = null;

					try
					{
						var task2 = task.Result.Content.ReadAsStringAsync();
						task2.Wait();
						string response = task2.Result;

						Logger.Log( string.Format( "[DEBUG] Received response {0}", response ) );

						// The reply must have the shape {"country":{"code":...}}. A missing key, a
						// non-object or a null code throws, and the caller gets null.
						var dict = Json.Deserialize( response ) as IDictionary<string,object>;
						var country2 = dict["country"] as IDictionary<string,object>;
						country = country2["code"] as string;

						/* We only use lower case so let's enforce it. */
						country = country.ToLower();

						Logger.Log( string.Format( "[INFO ] Got country {0} from webservice",
						                           country ) );
					}
					catch ( Exception e )
					{
						Logger.Log( string.Format( "[ERROR] Error getting country from webservice: {0}",
					                           e.ToString() ) );
					}
					finally
					{
						http.Dispose();
					}

					// Outside the try, as in GetSavedCountry: cb runs once, with null on failure.
					cb( country );
					return;
				});
			}
			catch ( Exception e )
			{
				Logger.Log( string.Format( "[ERROR] Error getting country from webservice: {0}",
				                           e.ToString() ) );
				// Null is also reported when the request cannot even be started.
				cb( null );
			}
		}

		/// <summary>
		/// Guesses the language and country based on the current system language.
		/// </summary>
		/// <returns>A string</returns>
		protected static string GetSystemLanguage()
		{
			/* We use all ISO 639-1 lower case two letter codes while Unity uses capitalized full
			   english names. */

			switch ( UnityEngine.Application.systemLanguage )
			{
				case UnityEngine.SystemLanguage.Afrikaans:              return "af";
				case UnityEngine.SystemLanguage.Arabic:                 return "ar";
				case UnityEngine.SystemLanguage.Basque:                 return "eu";
				case UnityEngine.SystemLanguage.Belarusian:             return "be";
				case UnityEngine.SystemLanguage.Bulgarian:              return "bg";
				case UnityEngine.SystemLanguage.Catalan:                return "ca";
				// All Chinese variants collapse to "zh".
				case UnityEngine.SystemLanguage.Chinese:                return "zh";
				case UnityEngine.SystemLanguage.ChineseSimplified:      return "zh";
				case UnityEngine.SystemLanguage.ChineseTraditional:     return "zh";
				case UnityEngine.SystemLanguage.Czech:                  return "cs";
				case UnityEngine.SystemLanguage.Danish:                 return "da";
				case UnityEngine.SystemLanguage.Dutch:                  return "nl";
				case UnityEngine.SystemLanguage.English:                return "en";
				case UnityEngine.SystemLanguage.Estonian:               return "et";
				case UnityEngine.SystemLanguage.Faroese:                return "fo";
				case UnityEngine.SystemLanguage.Finnish:                return "fi";
				case UnityEngine.SystemLanguage.French:                 return "fr";
				case UnityEngine.SystemLanguage.German:                 return "de";
				case UnityEngine.SystemLanguage.Greek:                  return "el";
				case UnityEngine.SystemLanguage.Hebrew:                 return "he";
				case UnityEngine.SystemLanguage.Hungarian:              return "hu";
				case UnityEngine.SystemLanguage.Icelandic:              return "is";
				case UnityEngine.SystemLanguage.Indonesian:             return "id";
				case UnityEngine.SystemLanguage.Italian:                return "it";
				case UnityEngine.SystemLanguage.Japanese:               return "ja";
				case UnityEngine.SystemLanguage.Korean:                 return "ko";
				case UnityEngine.SystemLanguage.Latvian:                return "lv";
				case UnityEngine.SystemLanguage.Lithuanian:             return "lt";
				case UnityEngine.SystemLanguage.Norwegian:              return "no";
				case UnityEngine.SystemLanguage.Polish:                 return "pl";
				case UnityEngine.SystemLanguage.Portuguese:             return "pt";
				case UnityEngine.SystemLanguage.Romanian:               return "ro";
				case UnityEngine.SystemLanguage.Russian:                return "ru";
				case UnityEngine.SystemLanguage.SerboCroatian:          return "sr";
				case UnityEngine.SystemLanguage.Slovak:                 return "sk";
				case UnityEngine.SystemLanguage.Slovenian:              return "sl";
				case UnityEngine.SystemLanguage.Spanish:                return "es";
				case UnityEngine.SystemLanguage.Swedish:                return "sv";
				case UnityEngine.SystemLanguage.Thai:                   return "th";
				case UnityEngine.SystemLanguage.Turkish:                return "tr";
				case UnityEngine.SystemLanguage.Ukrainian:              return "uk";
				case UnityEngine.SystemLanguage.Vietnamese:             return "vi";
				// "--" marks a language Unity could not detect, and "??" marks one missing from
				// this table, so the two cases stay apart.
				case UnityEngine.SystemLanguage.Unknown:                return "--";
			}

			return "??";
		}

		protected static string GetDeviceType()
		{
			string platform = GetPlatform();

			if ( platform == "ios" )
			{
				// The model is matched by substring, so "iPhone10,3" counts as Phone.
				string model = UnityEngine.SystemInfo.deviceModel;

				if ( model.IndexOf( "iPhone" ) != -1 || model.IndexOf( "iPod" ) != -1 )
				{
					return "Phone";
				}

				if ( model.IndexOf( "iPad" ) != -1 )
				{
					return "Tablet";
				}

				return "Unknown (model=\"" + model + "\")";
			}

			if ( platform == "android" )
			{
				// Pixels divided by dpi give inches. For 1080 x 1920 at 420 dpi, that is 2.57 x
				// 4.57 in, a diagonal of about 5.24, so Phone. Orientation does not matter.
				float diagonal = (float) UnityEngine.Screen.width / (float) UnityEngine.Screen.dpi;
				float tmp = (float) UnityEngine.Screen.height / (float) UnityEngine.Screen.dpi;

				diagonal = UnityEngine.Mathf.Sqrt( diagonal * diagonal + tmp * tmp );

				// Written as "not less than" so that NaN or infinity counts as Tablet. That
				// happens when Screen.dpi is 0.
				if ( ! ( diagonal < 7.0f ) )
				{
					return "Tablet";
				}

				return "Phone";
			}

			return "Unknown (platform=\"" + platform + "\")";
		}

		protected static string GetTimezoneOffset()
		{
			// The offset is taken for the current moment, so daylight saving in effect now is
			// included.
			var offset = TimeZoneInfo.Local.GetUtcOffset( DateTime.Now );
			var prefix = "+";

			// The sign is split off so that Hours and Minutes are non-negative for D2. -3:30 gives
			// "GMT-03:30" and +5:45 gives "GMT+05:45".
			if ( offset < TimeSpan.Zero )
			{
				offset = -offset;
				prefix = "-";
			}

			return string.Format( "GMT{0}{1:D2}:{2:D2}",
			                      prefix,
			                      offset.Hours,
			                      offset.Minutes );
		}
	}
}
