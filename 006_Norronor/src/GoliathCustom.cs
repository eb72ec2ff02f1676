/*
 * Typed event objects for the Goliath analytics client, each a thin wrapper over a dictionary
 * keyed by JSON field names. GoliathEvent keeps that store and does the sending, while subclasses
 * name their type and expose one property plus one IsXSet flag per field, all going through Get,
 * Set and IsSet. Queue serializes the store with Json.Serialize and hands type and text to
 * Goliath.Instance.Queue. Init, ClientInit and Session first pass themselves to a GoliathFill
 * request and send from its callback, while the other events send at once.
 */
using System;
using System.Collections.Generic;
using Norronor.Core;

namespace Norronor.GoliathCustom
{
	/// <summary>
	/// A Goliath event: the fields set so far, in the order they were set, sent as one line of JSON
	/// under the event's type. Only set fields are sent.
	/// </summary>
	public abstract class GoliathEvent
	{
		/// <summary>
		/// Keyed by the snake_case JSON names. A field is absent until its setter runs, and setting
		/// it again overwrites the value under the same key, so each name appears at most once in
		/// the JSON.
		/// </summary>
		private readonly Dictionary<string,object> fields = new Dictionary<string,object>();

		/// <summary>
		/// The event name handed to Goliath beside the JSON, such as "init" or "match".
		/// </summary>
		protected abstract string Type { get; }

		protected T Get<T>( string field )
		{
			object value;
			// Unset fields read as default(T), so an unset DeviceRam reads 0 just like one set to
			// 0, and the IsXSet properties tell the two apart. The cast unboxes, so a field must
			// be read with the same type its setter stored; each property here uses one type for
			// both.
			return fields.TryGetValue( field, out value ) ? (T) value : default( T );
		}

		/// <summary>
		/// Null is stored like any other value, so setting a string property to null marks it set
		/// and sends it as JSON null.
		/// </summary>
		protected void Set( string field, object value )
		{
			fields[field] = value;
		}

		protected bool IsSet( string field )
		{
			return fields.ContainsKey( field );
		}

		/// <summary>
		/// Hands the event to Goliath; false when Goliath refuses it.
		/// </summary>
		public virtual bool Queue()
		{
			// For a Session with only WalletCoin 120 and LastMenu set, the text holds just the
			// keys wallet_coin and last_menu, and session_length and wallet_gem are left out. The
			// bool returned is Goliath's own answer.
			return Goliath.Instance.Queue( Type, Json.Serialize( fields ) );
		}
	}

	public class Init : GoliathEvent
	{
		protected override string Type { get { return "init"; } }

		/// <summary>
		/// Each field is a property pair: the value, read and written through the store, and
		/// IsXSet, which turns true once the setter has run even if it stored a default.
		/// </summary>
		public string LoginType { get { return Get<string>( "login_type" ); } set { Set( "login_type", value ); } }
		public bool IsLoginTypeSet { get { return IsSet( "login_type" ); } }

		public string Platform { get { return Get<string>( "platform" ); } set { Set( "platform", value ); } }
		public bool IsPlatformSet { get { return IsSet( "platform" ); } }

		public string Country { get { return Get<string>( "country" ); } set { Set( "country", value ); } }
		public bool IsCountrySet { get { return IsSet( "country" ); } }

		/// <summary>
		/// The fields left unset are filled first, possibly later on another thread; the event is
		/// queued then.
		/// </summary>
		public override bool Queue()
		{
			// base.Queue() in the lambda calls GoliathEvent.Queue directly, not this override;
			// calling Queue() there would hand the event to RequestFillInit again instead of
			// sending it.
			GoliathFill.RequestFillInit( this, () => base.Queue() );
			// True only means the request was handed to GoliathFill. The callback may run after
			// this returns, and the answer from base.Queue is dropped.
			return true;
		}
	}

	public class ClientInit : GoliathEvent
	{
		protected override string Type { get { return "client_init"; } }

		public string BundleId { get { return Get<string>( "bundle_id" ); } set { Set( "bundle_id", value ); } }
		public bool IsBundleIdSet { get { return IsSet( "bundle_id" ); } }

		public string Timezone { get { return Get<string>( "timezone" ); } set { Set( "timezone", value ); } }
		public bool IsTimezoneSet { get { return IsSet( "timezone" ); } }

		public string VendorId { get { return Get<string>( "vendor_id" ); } set { Set( "vendor_id", value ); } }
		public bool IsVendorIdSet { get { return IsSet( "vendor_id" ); } }

		public string DeviceName { get { return Get<string>( "device_name" ); } set { Set( "device_name", value ); } }
		public bool IsDeviceNameSet { get { return IsSet( "device_name" ); } }

		public string DeviceType { get { return Get<string>( "device_type" ); } set { Set( "device_type", value ); } }
		public bool IsDeviceTypeSet { get { return IsSet( "device_type" ); } }

		public string DeviceArchitecture { get { return Get<string>( "device_architecture" ); } set { Set( "device_architecture", value ); } }
		public bool IsDeviceArchitectureSet { get { return IsSet( "device_architecture" ); } }

		public string OsVersion { get { return Get<string>( "os_version" ); } set { Set( "os_version", value ); } }
		public bool IsOsVersionSet { get { return IsSet( "os_version" ); } }

		public string DeviceLanguage { get { return Get<string>( "device_language" ); } set { Set( "device_language", value ); } }
		public bool IsDeviceLanguageSet { get { return IsSet( "device_language" ); } }

		public string ClientGameVersion { get { return Get<string>( "client_game_version" ); } set { Set( "client_game_version", value ); } }
		public bool IsClientGameVersionSet { get { return IsSet( "client_game_version" ); } }

		public string ClientModuleVersion { get { return Get<string>( "client_module_version" ); } set { Set( "client_module_version", value ); } }
		public bool IsClientModuleVersionSet { get { return IsSet( "client_module_version" ); } }

		public string DeviceId { get { return Get<string>( "device_id" ); } set { Set( "device_id", value ); } }
		public bool IsDeviceIdSet { get { return IsSet( "device_id" ); } }

		public int DeviceDisplayHeight { get { return Get<int>( "device_display_height" ); } set { Set( "device_display_height", value ); } }
		public bool IsDeviceDisplayHeightSet { get { return IsSet( "device_display_height" ); } }

		public int DeviceDisplayWidth { get { return Get<int>( "device_display_width" ); } set { Set( "device_display_width", value ); } }
		public bool IsDeviceDisplayWidthSet { get { return IsSet( "device_display_width" ); } }

		public int DeviceNrCores { get { return Get<int>( "device_nr_cores" ); } set { Set( "device_nr_cores", value ); } }
		public bool IsDeviceNrCoresSet { get { return IsSet( "device_nr_cores" ); } }

		public int DeviceRam { get { return Get<int>( "device_ram" ); } set { Set( "device_ram", value ); } }
		public bool IsDeviceRamSet { get { return IsSet( "device_ram" ); } }

		/// <summary>
		/// An unset bool is left out of the JSON rather than sent as false; only assigning false
		/// sends false.
		/// </summary>
		public bool UserVar { get { return Get<bool>( "user_var" ); } set { Set( "user_var", value ); } }
		public bool IsUserVarSet { get { return IsSet( "user_var" ); } }

		public bool AdvertisingTrackingEnabled { get { return Get<bool>( "advertising_tracking_enabled" ); } set { Set( "advertising_tracking_enabled", value ); } }
		public bool IsAdvertisingTrackingEnabledSet { get { return IsSet( "advertising_tracking_enabled" ); } }

		public bool NotificationsEnabled { get { return Get<bool>( "notifications_enabled" ); } set { Set( "notifications_enabled", value ); } }
		public bool IsNotificationsEnabledSet { get { return IsSet( "notifications_enabled" ); } }

		public string PushToken { get { return Get<string>( "push_token" ); } set { Set( "push_token", value ); } }
		public bool IsPushTokenSet { get { return IsSet( "push_token" ); } }

		public string FacebookId { get { return Get<string>( "facebook_id" ); } set { Set( "facebook_id", value ); } }
		public bool IsFacebookIdSet { get { return IsSet( "facebook_id" ); } }

		public string FacebookIdForBusiness { get { return Get<string>( "facebook_id_for_business" ); } set { Set( "facebook_id_for_business", value ); } }
		public bool IsFacebookIdForBusinessSet { get { return IsSet( "facebook_id_for_business" ); } }

		public string GoogleGamerId { get { return Get<string>( "google_gamer_id" ); } set { Set( "google_gamer_id", value ); } }
		public bool IsGoogleGamerIdSet { get { return IsSet( "google_gamer_id" ); } }

		public string GooglePlusId { get { return Get<string>( "google_plus_id" ); } set { Set( "google_plus_id", value ); } }
		public bool IsGooglePlusIdSet { get { return IsSet( "google_plus_id" ); } }

		public string NorronorId { get { return Get<string>( "norronor_id" ); } set { Set( "norronor_id", value ); } }
		public bool IsNorronorIdSet { get { return IsSet( "norronor_id" ); } }

		public string Gender { get { return Get<string>( "gender" ); } set { Set( "gender", value ); } }
		public bool IsGenderSet { get { return IsSet( "gender" ); } }

		public string Email { get { return Get<string>( "email" ); } set { Set( "email", value ); } }
		public bool IsEmailSet { get { return IsSet( "email" ); } }

		public string DisplayName { get { return Get<string>( "display_name" ); } set { Set( "display_name", value ); } }
		public bool IsDisplayNameSet { get { return IsSet( "display_name" ); } }

		public string NotificationId { get { return Get<string>( "notification_id" ); } set { Set( "notification_id", value ); } }
		public bool IsNotificationIdSet { get { return IsSet( "notification_id" ); } }

		/// <summary>
		/// System.Text.Json writes a DateTime as an ISO 8601 string. An unset Dob reads as
		/// DateTime.MinValue and is not sent.
		/// </summary>
		public DateTime Dob { get { return Get<DateTime>( "dob" ); } set { Set( "dob", value ); } }
		public bool IsDobSet { get { return IsSet( "dob" ); } }

		/// <summary>
		/// The fields left unset are filled first, possibly later on another thread; the event is
		/// queued then.
		/// </summary>
		public override bool Queue()
		{
			// Same pattern as Init.Queue, with RequestFillClientInit; the true result again says
			// nothing of whether Goliath accepted the event.
			GoliathFill.RequestFillClientInit( this, () => base.Queue() );
			return true;
		}
	}

	/// <summary>
	/// SkaterGoliath.NewSession builds these at the start and end of a session and sets the wallets
	/// and LastMenu, but not SessionLength.
	/// </summary>
	public class Session : GoliathEvent
	{
		protected override string Type { get { return "session"; } }

		/// <summary>
		/// The setters take long, so an int passed in, such as (int)gs.coinsCount, is widened and
		/// stored as a boxed long, which Get&lt;long&gt; can unbox.
		/// </summary>
		public long SessionLength { get { return Get<long>( "session_length" ); } set { Set( "session_length", value ); } }
		public bool IsSessionLengthSet { get { return IsSet( "session_length" ); } }

		public long WalletGem { get { return Get<long>( "wallet_gem" ); } set { Set( "wallet_gem", value ); } }
		public bool IsWalletGemSet { get { return IsSet( "wallet_gem" ); } }

		public long WalletCoin { get { return Get<long>( "wallet_coin" ); } set { Set( "wallet_coin", value ); } }
		public bool IsWalletCoinSet { get { return IsSet( "wallet_coin" ); } }

		public string LastMenu { get { return Get<string>( "last_menu" ); } set { Set( "last_menu", value ); } }
		public bool IsLastMenuSet { get { return IsSet( "last_menu" ); } }

		/// <summary>
		/// The fields left unset are filled first, possibly later on another thread; the event is
		/// queued then.
		/// </summary>
		public override bool Queue()
		{
			// Sent from the RequestFillSession callback through base.Queue, as in Init.
			GoliathFill.RequestFillSession( this, () => base.Queue() );
			return true;
		}
	}

	/// <summary>
	/// No Queue override, so the event goes to Goliath as soon as Queue is called and carries only
	/// the fields the caller set.
	/// </summary>
	public class InAppPurchase : GoliathEvent
	{
		protected override string Type { get { return "in_app_purchase"; } }

		/// <summary>
		/// Goes out as a JSON number, while local_price below is a string and is sent quoted.
		/// </summary>
		public double PurchaseValue { get { return Get<double>( "purchase_value" ); } set { Set( "purchase_value", value ); } }
		public bool IsPurchaseValueSet { get { return IsSet( "purchase_value" ); } }

		public string ProductId { get { return Get<string>( "product_id" ); } set { Set( "product_id", value ); } }
		public bool IsProductIdSet { get { return IsSet( "product_id" ); } }

		public string ProductFamily { get { return Get<string>( "product_family" ); } set { Set( "product_family", value ); } }
		public bool IsProductFamilySet { get { return IsSet( "product_family" ); } }

		public string LocalCurrency { get { return Get<string>( "local_currency" ); } set { Set( "local_currency", value ); } }
		public bool IsLocalCurrencySet { get { return IsSet( "local_currency" ); } }

		public string LocalPrice { get { return Get<string>( "local_price" ); } set { Set( "local_price", value ); } }
		public bool IsLocalPriceSet { get { return IsSet( "local_price" ); } }

		public string Receipt { get { return Get<string>( "receipt" ); } set { Set( "receipt", value ); } }
		public bool IsReceiptSet { get { return IsSet( "receipt" ); } }
	}

	/// <summary>
	/// Also sent without a fill. product_id and product_family use the same keys as in
	/// InAppPurchase.
	/// </summary>
	public class VirtualCurrencyPurchase : GoliathEvent
	{
		protected override string Type { get { return "virtual_currency_purchase"; } }

		public string CurrencyName { get { return Get<string>( "currency_name" ); } set { Set( "currency_name", value ); } }
		public bool IsCurrencyNameSet { get { return IsSet( "currency_name" ); } }

		/// <summary>
		/// SkaterGoliath passes an int amount here. It is stored as a double, so Get&lt;double&gt;
		/// reads it back.
		/// </summary>
		public double CurrencyAmount { get { return Get<double>( "currency_amount" ); } set { Set( "currency_amount", value ); } }
		public bool IsCurrencyAmountSet { get { return IsSet( "currency_amount" ); } }

		public string ProductId { get { return Get<string>( "product_id" ); } set { Set( "product_id", value ); } }
		public bool IsProductIdSet { get { return IsSet( "product_id" ); } }

		public string ProductFamily { get { return Get<string>( "product_family" ); } set { Set( "product_family", value ); } }
		public bool IsProductFamilySet { get { return IsSet( "product_family" ); } }
	}

	/// <summary>
	/// Only Duration is declared here; subclasses add more keys through the protected Set, as
	/// SkaterGoliath's MatchEvent does for score and jumps.
	/// </summary>
	public class Match : GoliathEvent
	{
		protected override string Type { get { return "match"; } }

		public double Duration { get { return Get<double>( "duration" ); } set { Set( "duration", value ); } }
		public bool IsDurationSet { get { return IsSet( "duration" ); } }
	}
}
