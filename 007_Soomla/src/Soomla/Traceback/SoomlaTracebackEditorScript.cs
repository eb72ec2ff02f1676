/*
 * Keeps Traceback settings in a ScriptableObject whose ObjectDictionary serializes its entries as
 * a list of ObjectKvp and converts them to the base class's UnityKeyValuePair form on each access.
 * Config values use the full key "Soomla.Traceback." + prefix + "." + key and are mirrored between
 * PlayerPrefs and that dictionary. Writes go to both stores. Reads try the dictionary first, then
 * fall back to PlayerPrefs and copy the result back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Soomla.Traceback;

namespace Soomla.Traceback {

	[Serializable]
	public sealed class ObjectKvp : UnityNameValuePair<string> {

		public string value;

		public override string Value {
			get {
				return value;
			}
			set {
				this.value = value;
			}
		}

		public ObjectKvp(string key, string value)
			: base(key, value) {
		}
	}

	[Serializable]
	public class ObjectDictionary : UnityDictionary<string> {

		/// <summary>
		/// Serialized backing store; the getter below creates it if it is null.
		/// </summary>
		public List<ObjectKvp> values;

		protected override List<UnityKeyValuePair<string,string>> KeyValuePairs {
			get {
				if (values == null)
				{
					values = new List<ObjectKvp>();
				}
				 
				// A new list of new pairs is built on every read, so changes to the returned list
				// or its items do not reach values.
				List<UnityKeyValuePair<string,string>> ret = new List<UnityKeyValuePair<string,string>>();
				foreach(ObjectKvp okvp in values){
					ret.Add(ConvertOkvp(okvp));
				}
				return ret;
			}
			
			set {
				// Null resets the store to an empty list; otherwise the converted pairs are
				// appended to the current entries rather than replacing them.
				if (value == null) {
					values = new List<ObjectKvp>();
				} else {
					foreach(UnityKeyValuePair<string,string> ukvp in value){
						values.Add(ConvertUkvp(ukvp));
					}
				}
			}
		}

		public ObjectKvp ConvertUkvp(UnityKeyValuePair<string,string> ukvp){
			return new ObjectKvp(ukvp.Key, ukvp.Value);
		}

		public UnityKeyValuePair<string,string> ConvertOkvp(ObjectKvp okvp){
			return new UnityKeyValuePair<string, string> (okvp.Key, okvp.Value);
		}

		/// <summary>
		/// Matches the first entry whose key is equal to k; a null v removes that entry, and an
		/// unknown key is appended whatever v is.
		/// </summary>
		protected override void SetKeyValuePair (string k, string v)
		{
			// first we look it up
			int idx = values.FindIndex(x => x.Key == k);
			if (idx != -1) {
				// if exists, then we can remove it
				if (v == null) {
					values.RemoveAt(idx);
				} else {
					values[idx] = new ObjectKvp (k, v);
				}
				return;
			} else {
				// if it doesn't exist then we'll just add it
				values.Add(new ObjectKvp (k, v));
			}
		}
	}
	
	public class SoomlaTracebackEditorScript : ScriptableObject {

		private const string soomlaTracebackSettingsAssetName = "SoomlaTracebackEditorScript";
		private const string soomSettingsPath = "SoomlaTraceback/Resources";
		private const string soomSettingsAssetExtension = ".asset";

        [SerializeField]
        public ObjectDictionary TracebackSettings;

		public static JSONObject versionJson;
		public static WWW www;


#region Consts


		public static GUILayoutOption FieldHeight = GUILayout.Height (16);
		public static GUILayoutOption FieldWidth = GUILayout.Width (120);
		public static GUILayoutOption SpaceWidth = GUILayout.Width (24);
		
		public static GUIContent EmptyContent = new GUIContent ("");
		
#endregion	

		private static SoomlaTracebackEditorScript instance = null;
		/// <summary>
		/// Loads the asset named above from Resources once. If there is none, it creates an
		/// instance in memory, so the property does not return null.
		/// </summary>
		public static SoomlaTracebackEditorScript Instance {
			get {
				if (instance == null) {
					instance = Resources.Load(soomlaTracebackSettingsAssetName) as SoomlaTracebackEditorScript;
					if (instance == null)
					{
						instance = CreateInstance<SoomlaTracebackEditorScript>();
					}
				}

				return instance;
			}
		}

		public static void DirtyEditor() {
			return;
		}		
		
		/// <summary>
		/// For example, prefix "Net" and key "Url" store under "Soomla.Traceback.Net.Url" in both
		/// PlayerPrefs and the dictionary.
		/// </summary>
		public static void SetConfigValue(string prefix, string key, string value) {
			PlayerPrefs.SetString("Soomla.Traceback." + prefix + "." + key, value);
            Instance.TracebackSettings["Soomla.Traceback." + prefix + "." + key] = value;
			PlayerPrefs.Save();
		}
		public static string GetConfigValue(string prefix, string key) {
			string ret;
            // An empty string stored in the dictionary counts as missing and falls through to
            // PlayerPrefs.
            if (Instance.TracebackSettings.TryGetValue("Soomla.Traceback." + prefix + "." + key, out ret)) {
				if (ret.Length > 0) {
					return ret;
				}
			}

			// PlayerPrefs.GetString gives an empty string for an absent key. That value is written
			// back through SetConfigValue, which also saves PlayerPrefs, and then empty is
			// returned as null.
			ret = PlayerPrefs.GetString("Soomla.Traceback." + prefix + "." + key);
			SetConfigValue(prefix, key, ret);
			return (ret.Length <= 0 ? null : ret);		
		}
	}
}
