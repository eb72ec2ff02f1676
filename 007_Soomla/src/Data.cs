/*
 * Holds the game's catalogue of characters, boards, tricks, locations and daily challenges, with
 * their unlock and upgrade state, and persists it through EncryptedPlayerPrefs. The constructor
 * builds the default catalogue with the Init methods. LoadData then overlays saved values, and
 * Save writes them back, but only once a load has happened. Save slots are keyed by list position,
 * while loads match entries by their id, so a slot is applied to whichever entry carries the saved
 * id. Store prices arrive later through InitLocalisedPrices. Challenge progress flows through
 * AddChallengeValue into CheckChallenges, which marks completions and notifies the UI.
 */
using UnityEngine;
using System.Collections.Generic;
using SA.Android.Vending.Billing;
using System;

public class Data 
{
	/// <summary>
	/// Set only at the end of LoadData. Save does nothing while it is false, so the defaults built
	/// in the constructor cannot overwrite stored progress before that progress has been read.
	/// </summary>
	private bool loaded;
	
	public List<Character> characters = new List<Character>();
	/// <summary>
	/// Persisted under "selectedCharacterId" and restored by LoadCharacters, which falls back to 0,
	/// the character that starts unlocked.
	/// </summary>
	public int selectedCharacterId;
	
	public List<Trick> tricks = new List<Trick>();
	
	public List<Board> boards = new List<Board>();
	public int selectedBoardId;
	
	public List<Location> locations = new List<Location>();
	public int selectedLocationId;

	/// <summary>
	/// Filled by InitLocalisedPrices and only ever appended to. Lookups take the first entry whose
	/// product id matches, so a product id added twice keeps its first price.
	/// </summary>
	public List<LocalizedPrice> localisedPrices = new List<LocalizedPrice>();

	/// <summary>
	/// Template catalogue built once by InitChallenges, with ids 0 to 14 in list order. Active
	/// challenges are copies of these entries, so the templates keep zero progress.
	/// </summary>
	public List<Challenge> challenges = new List<Challenge>();
	/// <summary>
	/// At most three copies taken from challenges, each carrying its own target, rule value and
	/// progress. Persisted in slots 0 to 2 under the "ach" keys.
	/// </summary>
	public List<Challenge> activeChallenges = new List<Challenge>();
	public class Challenge
	{
		public int id;
		public string title;
		public string description;
		public bool completed;
		public bool rewardClaimed;
		public bool skipped;
		/// <summary>
		/// Progress counts as complete once currentValue reaches targetValue (&gt;=). See
		/// CheckChallenges.
		/// </summary>
		public float targetValue;
		public float currentValue;
		/// <summary>
		/// A threshold that a single reported value must reach before progress counts. Only
		/// challenge 13 gets a non-zero value, from GetChallengeRuleValue.
		/// </summary>
		public float ruleValue;
		public bool isFloat;
		public bool isRuleFloat;
		public Challenge(int _id)
		{
			id = _id;
		}
		/// <summary>
		/// Builds a catalogue entry with no progress. The caller fills target and rule values later
		/// on the copy.
		/// </summary>
		public Challenge(int _id, string _title, string _description, bool _isFloat, bool _isRuleFloat)
		{
			id = _id;
			title = _title;
			description = _description;
			completed = false;
			rewardClaimed = false;
			skipped = false;
			targetValue = 0;
			currentValue = 0;
			ruleValue = 0;
			isFloat = _isFloat;
			isRuleFloat = _isRuleFloat;
		}
		/// <summary>
		/// Copies only id, title, description and isFloat. Every other field, including
		/// isRuleFloat, keeps its C# default of false or 0, so callers set targetValue,
		/// currentValue and ruleValue themselves afterwards.
		/// </summary>
		public Challenge(Challenge _challenge)
		{
			id = _challenge.id;
			title = _challenge.title;
			description = _challenge.description;
			isFloat = _challenge.isFloat;
		}
	}

	public class Character
	{
		public int id;
		public string name;
		public string prefab_name;
		public string iap_id;

		/// <summary>
		/// Both skill levels are used directly as array indices in GetScoreMultiplier and
		/// GetPickupDelay.
		/// </summary>
		public int technique;
		public int coincentration;

		public int exclusive_trick_id;
		public float rarity;
		public bool unlocked;

		/// <summary>
		/// Training fields are persisted by SaveCharacters. On load they are read without HasKey
		/// checks, so a missing key means training off, skill 0 and the current time.
		/// </summary>
		public bool trainingOn;
		public DateTime trainingTime;
		public int trainedSkill; // 0 = technique ; 1 = coincentration

		public string price;
		public int duplicates;
		public int upgrades;

		public bool female;
		public float menuOffset;

		public Character(int _id, string _name, string _prefab_name, string _iap_id, int _exclusive_trick_id, bool _unlocked, float _rarity, int _technique, int _coincentration, bool _female, float _menuOffset)
		{
			id = _id;
			name = _name;
			prefab_name = _prefab_name;
			iap_id = _iap_id;
			exclusive_trick_id = _exclusive_trick_id;
			unlocked = _unlocked;
			rarity = _rarity;
			technique = _technique;
			coincentration = _coincentration;
			trainingOn = false;
			// Starts at the current UTC time. LoadCharacters replaces it with the stored timestamp
			// when one exists.
			trainingTime = DateTime.UtcNow;
			trainedSkill = 0;
			price = "N/A";
			duplicates = 0;
			upgrades = 0;
			female = _female;
			menuOffset = _menuOffset;
		}
		/// <summary>
		/// Indexes the table by coincentration, plus 1 while GameState's performanceBoostTimer is
		/// positive. Example: coincentration 3 with the boost gives index 4, a 2.2 second delay.
		/// There is no clamping, so the sum must stay below 15.
		/// </summary>
		public float GetPickupDelay()
		{
			float[] delays = {3.0f, 2.8f, 2.6f, 2.4f, 2.2f, 2.0f, 1.8f, 1.6f, 1.4f, 1.2f, 1.0f, 0.8f, 0.6f, 0.4f, 0.2f};
			int coincentrationBoost = GameState.Instance.performanceBoostTimer > 0 ? 1 : 0;
			return delays[coincentration + coincentrationBoost];
		}
		/// <summary>
		/// Same lookup scheme as GetPickupDelay, indexed by technique plus the boost. Example:
		/// technique 4 with no boost gives 1.8. The sum must stay below 13.
		/// </summary>
		public float GetScoreMultiplier()
		{
			float[] multipliers = {1.0f, 1.2f, 1.4f, 1.6f, 1.8f, 2.0f, 2.2f, 2.3f, 2.4f, 2.6f, 2.8f, 3.0f, 3.2f};
			int techniqueBoost = GameState.Instance.performanceBoostTimer > 0 ? 1 : 0;
			return multipliers[technique + techniqueBoost];
		}
	}

	public class Trick
	{
		public int id;
		public string name;
		public string iap_id;
		public int type;
		public int difficulty; // 0 = easy; 1 = medium; 2 = hard
		public int points;
		public int character_id;
		public float rarity;
		public bool unlocked;
		public string icon_name;
		public int mecanim_id;
		/// <summary>
		/// Starts equal to unlocked. GetActiveTrickCount counts a trick only when it is both
		/// unlocked and activated.
		/// </summary>
		public bool activated;
		public Trick(int _id, string _name, string _iap_id, int _difficulty, int _type, int _points, int _character_id, bool _unlocked, float _rarity, string _icon_name, int _mecanim_id)
		{
			id = _id;
			name = _name;
			iap_id = _iap_id;
			character_id = _character_id;
			unlocked = _unlocked;
			rarity = _rarity;
			type = _type;
			difficulty = _difficulty;
			points = _points;
			icon_name = _icon_name;
			mecanim_id = _mecanim_id;
			activated = unlocked;
		}
		public string GetDifficultyString()
		{
			// Indexed by difficulty, so only the values 0, 1 and 2 are valid.
			string[] difficulties = {"Easy", "Medium", "Hard"};
			return difficulties[difficulty];
		}
		public string GetTypeString()
		{
			// Indexed by type, so only 0 and 1 are valid.
			string[] types = {"Common", "Special"};
			return types[type];
		}
	}

	public class Board
	{
		public int id;
		public string name;
		public string prefab_name;
		public string iap_id;

		public int height;
		public int acceleration;
		public bool trainingOn;
		public DateTime trainingTime;
		public int trainedSkill; // 0 = height ; 1 = acceleration

		public Spin spin; // 0 = very low; 1 = low; 2 = normal; 3 = high; 4 = very high
		public enum Spin
		{			
			VeryLow = 0,
			Low = 1,
			Normal = 2,
			High = 3,
			VeryHigh = 4
		}

		public Type type; // 0 = standard; 1 = pro; 2 = champion; 3 = legend
		public enum Type
		{		
			Standard = 0,
			Pro = 1,
			Champion = 2,
			Legend = 3
		}

		/// <summary>
		/// The location whose selection adds location_height_boost and location_acceleration_boost
		/// to this board. -1, as used by the first board, matches no location id, so that board
		/// never gets a boost.
		/// </summary>
		public int exclusive_location_id;
		public int location_height_boost;
		public int location_acceleration_boost;
		public float rarity;
		public bool unlocked;

		public string price;
		public int duplicates;
		public int upgrades;

		/// <summary>
		/// Taken from the pitches table in InitBoards at this board's id, not at its list position.
		/// </summary>
		public float basePitch;

		public Board(int _id, string _name, string _prefab_name, string _iap_id, int _exclusive_location_id, int _location_height_boost, int _location_acceleration_boost, bool _unlocked, float _rarity, Type _type, int _height, int _acceleration, Spin _spin, float _basePitch)
		{
			id = _id;
			name = _name;
			prefab_name = _prefab_name;
			iap_id = _iap_id;
			exclusive_location_id = _exclusive_location_id;
			location_height_boost = _location_height_boost;
			location_acceleration_boost = _location_acceleration_boost;
			unlocked = _unlocked;
			rarity = _rarity;
			spin = _spin;
			type = _type;
			height = _height;
			acceleration = _acceleration;
			trainingOn = false;
			trainingTime = DateTime.UtcNow;
			trainedSkill = 0;
			price = "N/A";
			duplicates = 0;
			upgrades = 0;
			basePitch = _basePitch;
		}
		public string GetSpinString()
		{
			string[] spins = {"Very Low", "Low", "Normal", "High", "Very High"};
			// The enum's underlying values 0 to 4 line up with the five labels.
			return spins[(int)spin];
		}
		public string GetLocationBoostString()
		{
			// Returns the exclusive location's name, or null when no location has that id (for
			// example -1).
			return (GameState.Instance.data.GetLocation(exclusive_location_id) != null) ? GameState.Instance.data.GetLocation(exclusive_location_id).name : null;
		}
		/// <summary>
		/// The index is height, plus 1 while the performance boost runs, plus location_height_boost
		/// when the selected location is this board's exclusive one. It is clamped to 0..14.
		/// Example: height 10, boost 1 at its location, and the performance boost give index 12, so
		/// 21.0.
		/// </summary>
		public float GetMaxSpeed()
		{
            float[] speeds = { 15.0f, 15.5f, 16.0f, 16.5f, 17.0f, 17.5f, 18.0f, 18.5f, 19.0f, 19.5f, 20.0f , 20.5f, 21.0f, 21.5f, 22.0f};
			int locationHeightBoost = 0;
			// The selected location id must resolve to a location, because .id is read on the
			// lookup's result.
			if(GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).id == exclusive_location_id) locationHeightBoost = location_height_boost;

			int performanceBoost = GameState.Instance.performanceBoostTimer > 0 ? 1 : 0;
			
			// The clamp keeps high-end boards from running past the last table entry once the
			// boosts are added.
			return speeds[Mathf.Clamp(height + performanceBoost + locationHeightBoost, 0, speeds.Length - 1)];
		}
		/// <summary>
		/// The same indexing as GetMaxSpeed, against a 16-entry table clamped to 0..15. Example:
		/// acceleration 8 plus a location acceleration boost of 2 at its location gives index 10,
		/// so 1.5.
		/// </summary>
		public float GetAcceleration()
		{
			float[] accelerations = {0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2.0f};
			int locationAccelerationBoost = 0;
			if(GameState.Instance.data.GetLocation(GameState.Instance.data.selectedLocationId).id == exclusive_location_id) locationAccelerationBoost = location_acceleration_boost;

			int performanceBoost = GameState.Instance.performanceBoostTimer > 0 ? 1 : 0;

			return accelerations[Mathf.Clamp(acceleration + performanceBoost + locationAccelerationBoost, 0, accelerations.Length - 1)];
		}
	}

	public class Location
	{
		public int id;
		public string name;
		public string prefab_name;
		public string iap_id;
		public float rarity;
		public bool unlocked;
		
		public string price;
		/// <summary>
		/// These stats are persisted per save slot by SaveLocations and restored by LoadLocations
		/// when their keys exist.
		/// </summary>
		public int highscore;
		public int flips;
		public float highestVert;

		public Location(int _id, string _name, string _prefab_name, string _iap_id, bool _unlocked, float _rarity)
		{
			id = _id;
			name = _name;
			prefab_name = _prefab_name;
			iap_id = _iap_id;
			unlocked = _unlocked;
			rarity = _rarity;
			price = "N/A";
			highscore = 0;
			flips = 0;
			highestVert = 0f;
		}
	}

	public class LocalizedPrice
	{
		public string inapp_id;
		public string price;
		/// <summary>
		/// Pairs a store product id with its price string, as received in InitLocalisedPrices.
		/// </summary>
		public LocalizedPrice(string _inapp_id, string _price)
		{
			inapp_id = _inapp_id;
			price = _price;
		}
	}

	/// <summary>
	/// Builds the default catalogue only. Nothing is read from storage until LoadData runs, and
	/// loaded stays false until then.
	/// </summary>
	public Data()
	{
		loaded = false;
		InitCharacters();
		InitLocations();
		InitBoards();
		InitTricks();
		InitChallenges();
	}
	
	/// <summary>
	/// Each loader overlays stored values onto the defaults built in the constructor, matching
	/// entries by id.
	/// </summary>
	public void LoadData()
	{
		LoadCharacters();
		LoadLocations();
		LoadBoards();
		LoadTricks();
		LoadActiveChallenges();
		// loaded is still false at this point, so this call skips its cloud branch. The cloud
		// loaders run only when LoadCloudData is called again after loading has finished.
		LoadCloudData();

		// From here on Save is allowed to write.
		loaded = true;
	}

	public void LoadCloudData()
	{
		// Needs both a finished LoadData and the syncProgress setting on GameState.
		if(loaded && GameState.Instance.syncProgress)
		{
			LoadCharactersCloud();
			LoadLocationsCloud();
			LoadBoardsCloud();
			LoadTricksCloud();
		}
	}
	
	/// <summary>
	/// Appends every product's id and price, then pushes the prices onto matching items through
	/// InitPrices. Calling it twice appends duplicates, but the first match still wins.
	/// </summary>
	public void InitLocalisedPrices(List<AN_Product> _result)
	{
		foreach(AN_Product product in _result)
		{
			localisedPrices.Add(new LocalizedPrice(product.ProductId, product.Price));
		}
		InitPrices();
	}

	/// <summary>
	/// For each location, character and board, finds the first localised price whose product id
	/// equals the item's iap_id and copies it in. Items with no matching product keep their "N/A"
	/// default.
	/// </summary>
	public void InitPrices()
	{
		for(int i = 0; i < locations.Count; i++)
		{
			foreach(LocalizedPrice lPrice in localisedPrices)
			{
				if(locations[i].iap_id.Equals(lPrice.inapp_id))
				{
					locations[i].price = lPrice.price;
					break;
				}
			}
		}
		for(int i = 0; i < characters.Count; i++)
		{
			foreach(LocalizedPrice lPrice in localisedPrices)
			{
				if(characters[i].iap_id.Equals(lPrice.inapp_id))
				{
					characters[i].price = lPrice.price;
					break;
				}
			}
		}
		for(int i = 0; i < boards.Count; i++)
		{
			foreach(LocalizedPrice lPrice in localisedPrices)
			{
				if(boards[i].iap_id.Equals(lPrice.inapp_id))
				{
					boards[i].price = lPrice.price;
					break;
				}
			}
		}
		
		// The store screen refreshes only when it is visible. The map and character screens below
		// are always updated.
		if(GameState.Instance.gameUI.UIStore.activeSelf)
		{
			GameState.Instance.gameUI.UIStore.GetComponent<UIStore>().RefreshPrices();
		}
		GameState.Instance.gameUI.UIMap.GetComponent<UIMap>().UpdateItemsInfo();
		GameState.Instance.gameUI.UICharacter.GetComponent<UICharacter>().UpdateItems(true);
	}

	/// <summary>
	/// Linear search by product id. When nothing matches it returns an empty string instead of
	/// null.
	/// </summary>
	public string GetLocalisedPrice(string _iap_id)
	{
		foreach(LocalizedPrice lPrice in localisedPrices)
		{
			if(_iap_id.Equals(lPrice.inapp_id))
			{
				return lPrice.price;
			}
		}
		return "";
	}
	
	/// <summary>
	/// Writes every category to EncryptedPlayerPrefs, keyed by list position. Nothing is written
	/// before LoadData has completed.
	/// </summary>
	public void Save()
	{
		if(!loaded) return;
		
		SaveCharacters();
		SaveLocations();
		SaveTricks();
		SaveBoards();
		SaveActiveChallenges();
	}

	/// <summary>
	/// Each Init method appends, so the lists are cleared first; otherwise every entry would appear
	/// twice. Challenges, selections and the loaded flag are left as they are.
	/// </summary>
	public void ResetAll()
	{
		characters.Clear();
		InitCharacters();
		
		locations.Clear();
		InitLocations();
		
		boards.Clear();
		InitBoards();
		
		tricks.Clear();
		InitTricks();
	}

	/// <summary>
	/// Unlocks every character, board, location and trick, and also activates every trick.
	/// </summary>
	public void UnlockAll()
	{
		for (int i = 0; i < characters.Count; i++)
		{
			characters[i].unlocked = true;
		}
		for (int i = 0; i < boards.Count; i++)
		{
			boards[i].unlocked = true;
		}
		for (int i = 0; i < locations.Count; i++)
		{
			locations[i].unlocked = true;
		}
		for (int i = 0; i < tricks.Count; i++)
		{
			tricks[i].unlocked = true;
			tricks[i].activated = true;
		}
	}

	/// <summary>
	/// Catalogue ids must equal their list positions (0 to 14), because GetNewChallenges and
	/// ReplaceChallenge pass list indices to GetChallenge, which searches by id.
	/// </summary>
	public void InitChallenges()
	{
		challenges.Add(new Challenge(0, "Scrooge McRad", "Catch coins in total", false, false));
		challenges.Add(new Challenge(1, "Make It Rain", "Catch coins in one run", false, false));
		challenges.Add(new Challenge(2, "Human Rocket", "Jump at least meters high", true, false));
		challenges.Add(new Challenge(3, "Leaps and Bounds", "Jump times in one run", false, false));
		challenges.Add(new Challenge(4, "Jumping Day", "Jump times in total", false, false));
		challenges.Add(new Challenge(5, "Master Piñater", "Catch Pinata times in total", false, false));
		challenges.Add(new Challenge(6, "Tornado Time", "Spin times in one jump", false, false));
		challenges.Add(new Challenge(7, "Tornado Life", "Spin times in total", false, false));
		challenges.Add(new Challenge(8, "Burning Rubber", "Trigger Rubber Trail times", false, false));
		challenges.Add(new Challenge(9, "No Inhaling", "Trigger Smoke Trail times", false, false));
		challenges.Add(new Challenge(10, "Sparkle & Shine", "Trigger Sparkle Trail times", false, false));
		challenges.Add(new Challenge(11, "Fire Starter", "Trigger Fire Trail times", false, false));
		challenges.Add(new Challenge(12, "Pipealf the Blue", "Trigger Blue Fire Trail times", false, false));
		challenges.Add(new Challenge(13, "Score Galore", "Complete game runs with more than Points", false, false));
		challenges.Add(new Challenge(14, "I'm a Survivor", "Do not crash for seconds", false, false));
	}

	/// <summary>
	/// Shorthand for challenges that have no rule value. It passes a rule value of 0.
	/// </summary>
	public void AddChallengeValue(int _id, float _value)
	{
		AddChallengeValue(_id, _value, 0);
	}

	/// <summary>
	/// Updates every active challenge with this id and then runs CheckChallenges. The three groups
	/// behave differently: "total" challenges accumulate, "one run" or "one jump" challenges
	/// overwrite with the latest value, and challenge 13 adds only when the reported rule value
	/// reaches the stored threshold.
	/// </summary>
	public void AddChallengeValue(int _id, float _value, float _ruleValue)
	{
		for(int i = 0; i < activeChallenges.Count; i++)
		{
			if(activeChallenges[i].id == _id)
			{
				switch(_id)
				{
				case 0://Scrooge McRad, Catch coins in total
				case 4://Jumping Day, Jump times in total
				case 5://Master Piñater, Catch Pinata times in total
				case 7://Tornado Life, Spin times in total
				case 8://Burning Rubber, Trigger Rubber Trail times
				case 9://No Inhaling, Trigger Smoke Trail times
				case 10://Sparkle & Shine, Trigger Sparkle Trail times
				case 11://Fire Starter, Trigger Fire Trail times
				case 12://Pipealf the Blue, Trigger Blue Fire Trail times
					// Accumulates across calls. Example: reports of 5 and 7 coins bring challenge
					// 0 to 12.
					activeChallenges[i].currentValue += _value;
					break;

				case 1://Make It Rain, Catch coins in one run
				case 2://Human Rocket, Jump at least meters high
				case 3://Leaps and Bounds, Jump times in one run
				case 6://Tornado Time, Spin times in one jump
				case 14://I'm a Survivor, Do not crash for seconds
					// Overwrites, so a lower report replaces a higher one. Because the completed
					// flag is never cleared, a challenge that has already completed stays
					// completed.
					activeChallenges[i].currentValue = _value;
					break;

				case 13://Score Galore, Complete game runs with more than Points
					// Example: with a ruleValue of 8500, a report with _ruleValue 9000 adds _value
					// (one run), and one with 8000 adds nothing.
					if(_ruleValue >= activeChallenges[i].ruleValue) activeChallenges[i].currentValue += _value;
					break;
				}
			}
		}

		CheckChallenges();
	}

	/// <summary>
	/// Draws a fresh random target for a challenge id, and returns 0 for an unknown id. The integer
	/// Random.Range excludes its upper bound, so Range(60, 81) yields 60 to 80.
	/// </summary>
	public float GetChallengeTargetValue(int _id)
	{
		switch(_id)
		{
		case 0://Scrooge McRad, Catch coins in total
			return UnityEngine.Random.Range(60, 81);
		case 1://Make It Rain, Catch coins in one run
			return UnityEngine.Random.Range(15, 21);
		case 2://Human Rocket, Jump at least meters high
			// Truncates a random float height to one decimal place. Example: 7.38 becomes 73.8,
			// which floors to 73 and divides to 7.3.
			return Mathf.FloorToInt(UnityEngine.Random.Range(6.0f, 10.0f) * 10.0f) / 10.0f;
		case 3://Leaps and Bounds, Jump times in one run
			return UnityEngine.Random.Range(15, 21);
		case 4://Jumping Day, Jump times in total
			return UnityEngine.Random.Range(40, 61);
		case 5://Master Piñater, Catch Pinata times in total
			// Yields 2 or 3, because the upper bound is excluded.
			return UnityEngine.Random.Range(2, 4);
		case 6://Tornado Time, Spin times in one jump
			return UnityEngine.Random.Range(3, 5);
		case 7://Tornado Life, Spin times in total
			return UnityEngine.Random.Range(80, 101);
		case 8://Burning Rubber, Trigger Rubber Trail times
		case 9://No Inhaling, Trigger Smoke Trail times
		case 10://Sparkle & Shine, Trigger Sparkle Trail times
		case 11://Fire Starter, Trigger Fire Trail times
		case 12://Pipealf the Blue, Trigger Blue Fire Trail times
			return UnityEngine.Random.Range(10, 16);
		case 13://Score Galore, Complete game runs with more than Points
			return UnityEngine.Random.Range(4, 7);
		case 14://I'm a Survivor, Do not crash for seconds
			return UnityEngine.Random.Range(20, 41);
		default:
			return 0;
		}
	}

	/// <summary>
	/// Only challenge 13 has a threshold. Range(75, 101) times 100 gives 7500 to 10000 in steps of
	/// 100.
	/// </summary>
	public float GetChallengeRuleValue(int _id)
	{
		switch(_id)
		{
		case 13://Score Galore, Complete game runs with more than Points
			return UnityEngine.Random.Range(75, 101) * 100;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Marks newly met challenges as completed and raises the badge, an in-game notification and a
	/// report for each one. Nothing happens until at least four games have been played.
	/// </summary>
	public void CheckChallenges()
	{
		if(GameState.Instance.gamesPlayed < 4) return;

		// Counts challenges that were already complete, so each new completion reports the running
		// total. Example: one done earlier and one finishing now reports 2.
		int completeCount = 0;
		for(int i = 0; i < activeChallenges.Count; i++)
		{
			if(activeChallenges[i].completed) completeCount++;
		}

		for(int i = 0; i < activeChallenges.Count; i++)
		{
			// The !completed test keeps a challenge from notifying twice when further values
			// arrive after completion.
			if(activeChallenges[i].currentValue >= activeChallenges[i].targetValue && !activeChallenges[i].completed)
			{
				activeChallenges[i].completed = true;
				completeCount++;
				activeChallenges[i].rewardClaimed = false;
				GameState.Instance.challengesBadgeOn = true;
				
				GameState.Instance.gameUI.ShowChallengeFinishedNotification("Daily challenge " + activeChallenges[i].title + " is complete.", activeChallenges[i].title);
                // The report passes the description, target, rule value, running count, a "coin"
                // reward label and the amount 50.
                SkaterGoliath.Instance.SendDailyMissionComplete(activeChallenges[i].description, activeChallenges[i].targetValue, activeChallenges[i].ruleValue, completeCount, "coin", 50);
			}
		}
	}

	/// <summary>
	/// Replaces the active set with three distinct random challenges, each with a fresh target and
	/// rule value and zero progress. It then sets the next refresh 24 hours ahead and resets the
	/// claim and badge flags on GameState.
	/// </summary>
	public void GetNewChallenges()
	{
		activeChallenges.Clear();

		int[] array = new int[challenges.Count];
		for(int i = 0; i < challenges.Count; i++)
		{
			array[i] = i;
		}
		// The shuffled indices are distinct, so the first three picks never repeat a challenge.
		array = GameState.Randomize(array);

		string challengeIdsString = "";
		for(int i = 0; i < array.Length; i++) challengeIdsString += (array[i]).ToString() + ",";
		Debug.Log("challengeIdsString: " + challengeIdsString);

		for(int i = 0; i < 3; i++)
		{
			// array holds list indices, which GetChallenge treats as ids. This works because the
			// catalogue ids match their positions.
			Challenge newChallenge = new Challenge(GetChallenge(array[i]));
			newChallenge.currentValue = 0.0f;
			newChallenge.targetValue = GetChallengeTargetValue(array[i]);
			newChallenge.ruleValue = GetChallengeRuleValue(array[i]);
			activeChallenges.Add(newChallenge);
		}

		// Stored through WriteTimestamp so that the refresh time survives a restart.
		GameState.Instance.challengesTime = DateTime.UtcNow.AddHours(24.0);
		GameState.Instance.WriteTimestamp("challengesTime", GameState.Instance.challengesTime);

		GameState.Instance.challengesClaimed = false;
		GameState.Instance.challengesBadgeOn = true;
		GameState.Instance.challengesWillArriveShown = false;
		// The notification is shown only once the base has loaded. The flags above are set either
		// way.
		if(GameState.Instance.baseLoaded) GameState.Instance.gameUI.ShowChallengeFinishedNotification("New challenges now available", "");

		//Local notifications
		GameState.Instance.SetUpNotification(4, 0);
	}

	/// <summary>
	/// Returns a new random challenge whose id is not currently active, with fresh target and rule
	/// values. It does not modify activeChallenges; the caller decides where the new challenge
	/// goes.
	/// </summary>
	public Challenge ReplaceChallenge(Challenge _challenge)
	{
		int challengeId = _challenge.id;
		// Sized for exactly three active challenges whose ids are all in the catalogue. With 15
		// challenges that leaves 12 candidates, and each one fills a slot.
		int[] array = new int[challenges.Count - 3];
		int arrayCount = 0;
		for(int i = 0; i < challenges.Count; i++)
		{
			bool isNotInActive = true;
			for(int j = 0; j < activeChallenges.Count; j++)
			{
				if(challenges[i].id == activeChallenges[j].id)
				{
					isNotInActive = false;
				}
			}
			if(isNotInActive)
			{
				array[arrayCount] = i;
				arrayCount++;
			}
		}

		array = GameState.Randomize(array);
		
		string challengeIdsString = "";
		for(int i = 0; i < array.Length; i++) challengeIdsString += (array[i]).ToString() + ",";
		Debug.Log("challengeIdsString: " + challengeIdsString);

		// After the shuffle, the first candidate is the random pick. It is again a list index used
		// as an id.
		int x = array[0];
		Challenge newChallenge = new Challenge(GetChallenge(x));
		newChallenge.currentValue = 0.0f;
		newChallenge.targetValue = GetChallengeTargetValue(x);
		newChallenge.ruleValue = GetChallengeRuleValue(x);

		return newChallenge;
	}

	/// <summary>
	/// Writes each active challenge to slot keys "ach0" to "ach2", field by field, including its
	/// drawn target and rule values so that the same goals are restored on load.
	/// </summary>
	public void SaveActiveChallenges()
	{
		EncryptedPlayerPrefs.SetInt("selectedCharacterId", selectedCharacterId);
		for(int i = 0; i < activeChallenges.Count; i++)
		{
			EncryptedPlayerPrefs.SetInt("ach" + i + "id", activeChallenges[i].id);
			EncryptedPlayerPrefs.SetInt("ach" + i + "completed", activeChallenges[i].completed ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("ach" + i + "rewardClaimed", activeChallenges[i].rewardClaimed ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("ach" + i + "skipped", activeChallenges[i].skipped ? 1 : 0);
			EncryptedPlayerPrefs.SetFloat("ach" + i + "targetValue", activeChallenges[i].targetValue);
			EncryptedPlayerPrefs.SetFloat("ach" + i + "currentValue", activeChallenges[i].currentValue);
			EncryptedPlayerPrefs.SetFloat("ach" + i + "ruleValue", activeChallenges[i].ruleValue);
		}
	}

	/// <summary>
	/// Rebuilds the active set from the stored slots 0 to 2. It starts from catalogue copies,
	/// overlays every saved field that exists, then re-checks completion.
	/// </summary>
	public void LoadActiveChallenges()
	{
		activeChallenges.Clear();

		// Below four games played the active set stays empty, matching the gate in
		// CheckChallenges.
		if(GameState.Instance.gamesPlayed < 4) return;

		int j = 0;
		for(int i = 0; i < 3; i++)
		{
			int challengeId = -1;
			if(EncryptedPlayerPrefs.HasKey("ach" + i + "id"))
			{
				challengeId = EncryptedPlayerPrefs.GetInt("ach" + i + "id", -1);
			}
			
			if(challengeId >= 0)
			{
				// The stored id must exist in the catalogue. GetChallenge returns null otherwise,
				// and the copy constructor would dereference it.
				Challenge challenge = new Challenge(GetChallenge(challengeId));

				if(EncryptedPlayerPrefs.HasKey("ach" + i + "completed")) challenge.completed = EncryptedPlayerPrefs.GetInt("ach" + i + "completed", 0) == 1;
				if(EncryptedPlayerPrefs.HasKey("ach" + i + "rewardClaimed")) challenge.rewardClaimed = EncryptedPlayerPrefs.GetInt("ach" + i + "rewardClaimed", 0) == 1;
				if(EncryptedPlayerPrefs.HasKey("ach" + i + "skipped")) challenge.skipped = EncryptedPlayerPrefs.GetInt("ach" + i + "skipped", 0) == 1;
				if(EncryptedPlayerPrefs.HasKey("ach" + i + "targetValue")) challenge.targetValue = EncryptedPlayerPrefs.GetFloat("ach" + i + "targetValue", 0);
				if(EncryptedPlayerPrefs.HasKey("ach" + i + "currentValue")) challenge.currentValue = EncryptedPlayerPrefs.GetFloat("ach" + i + "currentValue", 0);
				if(EncryptedPlayerPrefs.HasKey("ach" + i + "ruleValue")) challenge.ruleValue = EncryptedPlayerPrefs.GetFloat("ach" + i + "ruleValue", 0);

				activeChallenges.Add(challenge);
				j++;
			}
		}
		// Re-checks after loading. A challenge that was already stored as completed does not
		// notify again.
		CheckChallenges();
	}

	/// <summary>
	/// Linear search by id, returning the shared catalogue entry itself (not a copy), or null when
	/// no entry has that id.
	/// </summary>
	public Challenge GetChallenge(int _id)
	{
		for(int i = 0; i < challenges.Count; i++)
		{
			if(challenges[i].id == _id)
			{
				return challenges[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The arguments are id, name, prefab, iap id, exclusive trick id, unlocked, rarity, technique,
	/// coincentration, female and menu offset. Only id 0 starts unlocked. The list order differs
	/// from the ids (id 4 comes last), and save slots follow list order.
	/// </summary>
	public void InitCharacters()
	{
		characters.Add(new Character(0, "Ace", "CharAce", "flipskater.iap.character01", 0, true, 0.1f, 0, 0, false, 0.0f));
		
		characters.Add(new Character(1, "Will", "CharM02", "flipskater.iap.character02", 0, false, 0.1f, 2, 3, false, 0.0f));
		
		characters.Add(new Character(2, "Sana", "CF_05", "flipskater.iap.character03", 0, false, 0.1f, 3, 2, true, 0.0f));
		
		characters.Add(new Character(3, "Jessica", "Char_F00", "flipskater.iap.character05", 0, false, 0.1f, 4, 2, true, 0.0f));
		
		characters.Add(new Character(5, "Yuki", "CF02", "flipskater.iap.character07", 0, false, 0.1f, 5, 3, true, 0.0f));
		
		characters.Add(new Character(6, "Jake", "CM04", "flipskater.iap.character08", 0, false, 0.1f, 3, 4, false, 0.0f));
		
		characters.Add(new Character(7, "Han", "CM05", "flipskater.iap.character09", 0, false, 0.1f, 4, 4, false, 0.0f));
		
		characters.Add(new Character(4, "Mark", "Char_M03_HatFix", "flipskater.iap.character06", 0, false, 0.1f, 7, 7, false, 0.0f));
	}

	/// <summary>
	/// Slot i holds the id of characters[i] next to its state, so LoadCharacters can match by id
	/// even if the list order changes.
	/// </summary>
	public void SaveCharacters()
	{
		EncryptedPlayerPrefs.SetInt("selectedCharacterId", selectedCharacterId);
		for(int i = 0; i < characters.Count; i++)
		{
			EncryptedPlayerPrefs.SetInt("ch" + i + "id", characters[i].id);
			EncryptedPlayerPrefs.SetInt("ch" + i + "unlocked", characters[i].unlocked ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("ch" + i + "technique", characters[i].technique);
			EncryptedPlayerPrefs.SetInt("ch" + i + "coincentration", characters[i].coincentration);
			EncryptedPlayerPrefs.SetInt("ch" + i + "upgrades", characters[i].upgrades);
			EncryptedPlayerPrefs.SetInt("ch" + i + "duplicates", characters[i].duplicates);
			EncryptedPlayerPrefs.SetInt("ch" + i + "trainingOn", characters[i].trainingOn ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("ch" + i + "trainedSkill", characters[i].trainedSkill);
			GameState.Instance.WriteTimestamp("ch" + i + "trainingTime", characters[i].trainingTime);
		}
	}

	/// <summary>
	/// Reads slots 0 to Count-1 and applies each one to the character with the stored id. Slots
	/// with no stored id are skipped, so those characters keep their defaults.
	/// </summary>
	public void LoadCharacters()
	{
		selectedCharacterId = EncryptedPlayerPrefs.GetInt("selectedCharacterId", 0);
		for(int i = 0; i < characters.Count; i++)
		{
			int charId = -1;
			if(EncryptedPlayerPrefs.HasKey("ch" + i + "id"))
			{
				charId = EncryptedPlayerPrefs.GetInt("ch" + i + "id", -1);
			}

			if(charId >= 0)
			{
				for(int j = 0; j < characters.Count; j++)
				{
					if(characters[j].id == charId)
					{
						if(EncryptedPlayerPrefs.HasKey("ch" + i + "unlocked")) characters[j].unlocked = EncryptedPlayerPrefs.GetInt("ch" + i + "unlocked", 0) == 1;
						if(EncryptedPlayerPrefs.HasKey("ch" + i + "technique")) characters[j].technique = EncryptedPlayerPrefs.GetInt("ch" + i + "technique", 0);
						if(EncryptedPlayerPrefs.HasKey("ch" + i + "coincentration")) characters[j].coincentration = EncryptedPlayerPrefs.GetInt("ch" + i + "coincentration", 0);
						if(EncryptedPlayerPrefs.HasKey("ch" + i + "upgrades")) characters[j].upgrades = EncryptedPlayerPrefs.GetInt("ch" + i + "upgrades", 0);
						if(EncryptedPlayerPrefs.HasKey("ch" + i + "duplicates")) characters[j].duplicates = EncryptedPlayerPrefs.GetInt("ch" + i + "duplicates", 0);
						// Unlike the fields above, these three are read without a HasKey check, so
						// a missing key resets them to off, 0 and the current time.
						characters[j].trainingOn = EncryptedPlayerPrefs.GetInt("ch" + i + "trainingOn", 0) == 1;
						characters[j].trainedSkill = EncryptedPlayerPrefs.GetInt("ch" + i + "trainedSkill", 0);
						characters[j].trainingTime = GameState.Instance.ReadTimestamp("ch" + i + "trainingTime", DateTime.UtcNow);
						break;
					}
				}
			}
		}
	}

	public void LoadCharactersCloud()
	{
	}

	/// <summary>
	/// Linear search by store product id. Returns null when no character has that id.
	/// </summary>
	public Character GetCharacter(string _iap_id)
	{
		for(int i = 0; i < characters.Count; i++)
		{
			if(characters[i].iap_id.Equals(_iap_id))
			{
				return characters[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Searches by id, not by list position; it is used that way with random numbers in
	/// GetRandomCharacter.
	/// </summary>
	public Character GetCharacter(int _id)
	{
		for(int i = 0; i < characters.Count; i++)
		{
			if(characters[i].id == _id)
			{
				return characters[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Ids 0 to 7 map to the same layer number, and any other id falls back to layer 0.
	/// </summary>
	public int GetCharacterAnimLayer(int _id)
	{
		if(_id == 0) return 0;
		else if(_id == 1) return 1;
		else if(_id == 2) return 2;
		else if(_id == 3) return 3;
		else if(_id == 4) return 4;
		else if(_id == 5) return 5;
		else if(_id == 6) return 6;
		else if(_id == 7) return 7;
		else return 0;
	}

	public int GetLockedCharacterCount()
	{
		int count = 0;
		for(int i = 0; i < characters.Count; i++)
		{
			if(!characters[i].unlocked) count++;
		}
		return count;
	}

	/// <summary>
	/// Returns the character with iap id "character06" (id 4) with a 2% chance. Otherwise it
	/// rerolls uniformly over ids 0 to Count-1 until it gets a different character. This relies on
	/// those ids all existing, which they do for the eight characters defined.
	/// </summary>
	public string GetRandomCharacter()
	{
        if(UnityEngine.Random.value <= 0.02f)
        {
            return "flipskater.iap.character06";
        }
        else
        {
            int excluded_id = GetCharacter("flipskater.iap.character06").id;
            int number = UnityEngine.Random.Range(0, characters.Count);
            // The random number is looked up as an id, not a list index.
            while(GetCharacter(number).id == excluded_id)
            {
                number = UnityEngine.Random.Range(0, characters.Count);
            }
            return GetCharacter(number).iap_id;
        }
        
	}

    /// <summary>
    /// Rerolls until it hits an unlocked character other than id 4. At least one such character
    /// must exist, or the loop never ends.
    /// </summary>
    public string GetRandomUnlockedCharacter()
    {
        int excluded_id = GetCharacter("flipskater.iap.character06").id;
        int number = UnityEngine.Random.Range(0, characters.Count);
        while(GetCharacter(number).id == excluded_id || !GetCharacter(number).unlocked)
        {
            number = UnityEngine.Random.Range(0, characters.Count);
        }
        return GetCharacter(number).iap_id;
    }

	/// <summary>
	/// Board arguments are id, name, prefab, iap id, exclusive location id, location height boost,
	/// location acceleration boost, unlocked, rarity, type, height, acceleration, spin and pitch.
	/// Only board 0 starts unlocked.
	/// </summary>
	public void InitBoards()
	{
		// Indexed by board id, so every id used below must be smaller than the table length.
		float[] pitches = {1.02f, 0.95f, 1.07f, 1.01f, 0.93f, 1.04f, 0.99f, 1.06f, 0.90f, 0.94f, 1.07f, 1.00f, 0.91f, 1.06f, 0.92f, 1.01f, 0.97f, 1.04f, 0.95f, 1.08f, 0.92f, 1.08f, 0.91f, 1.04f, 0.93f, 1.01f, 0.97f, 1.00f, 0.95f, 1.05f, 0.99f, 1.03f, 0.98f};
		
		
		boards.Add(new Board(0, "Standard", "Board01", "flipskater.iap.board01", -1, 0, 0, true, 0.1f, Board.Type.Standard, 0, 1, Board.Spin.Normal, pitches[0]));
		
		boards.Add(new Board(1, "Tuxedo", "Board02", "flipskater.iap.board02", 0, 1, 0, false, 0.1f, Board.Type.Standard, 1, 1, Board.Spin.VeryLow, pitches[1]));
		
		boards.Add(new Board(2, "Tag", "Board03", "flipskater.iap.board03", 0, 0, 1, false, 0.1f, Board.Type.Standard, 2, 1, Board.Spin.VeryLow, pitches[2]));
		
		boards.Add(new Board(3, "Peace", "Board04", "flipskater.iap.board04", 1, 1, 0, false, 0.1f, Board.Type.Standard, 1, 2, Board.Spin.VeryLow, pitches[3]));
		
		boards.Add(new Board(4, "Zebra", "Board05", "flipskater.iap.board05", 1, 0, 1, false, 0.1f, Board.Type.Standard, 1, 0, Board.Spin.Low, pitches[4]));
		
		boards.Add(new Board(5, "Jade", "Board06", "flipskater.iap.board06", 2, 1, 0, false, 0.1f, Board.Type.Standard, 3, 0, Board.Spin.Low, pitches[5]));
		
		boards.Add(new Board(6, "Burger", "Board07", "flipskater.iap.board07", 2, 0, 1, false, 0.1f, Board.Type.Standard, 2, 1, Board.Spin.Low, pitches[6]));
		
		boards.Add(new Board(7, "Mystic", "Board08", "flipskater.iap.board08", 3, 1, 0, false, 0.1f, Board.Type.Standard, 3, 0, Board.Spin.Low, pitches[7]));
		
		boards.Add(new Board(8, "Rainbow", "Board09", "flipskater.iap.board09", 3, 0, 1, false, 0.1f, Board.Type.Standard, 2, 0, Board.Spin.Low, pitches[8]));
		
		boards.Add(new Board(9, "Sunset", "Board10", "flipskater.iap.board10", 4, 1, 0, false, 0.1f, Board.Type.Standard, 0, 2, Board.Spin.Normal, pitches[9]));
		
		boards.Add(new Board(10, "Atom", "Board11", "flipskater.iap.board11", 4, 0, 1, false, 0.1f, Board.Type.Standard, 1, 2, Board.Spin.Normal, pitches[10]));
		
		boards.Add(new Board(11, "Rudolph", "Board12", "flipskater.iap.board12", 5, 1, 0, false, 0.1f, Board.Type.Standard, 2, 0, Board.Spin.Normal, pitches[11]));

		// Ids 27, 29 and 26 sit among lower ids in the list. List position, not id, decides the
		// save slot and the order in which GetRandomBoard walks the list.
		boards.Add(new Board(27, "Alpaca", "Board28", "flipskater.iap.board28", 1, 0, 1, false, 0.1f, Board.Type.Standard, 2, 2, Board.Spin.High, pitches[27]));
		
		boards.Add(new Board(12, "Neo", "Board13", "flipskater.iap.board13", 5, 0, 1, false, 0.1f, Board.Type.Standard, 2, 1, Board.Spin.High, pitches[12]));
		
		boards.Add(new Board(13, "Aurora", "Board14", "flipskater.iap.board14", 6, 1, 1, false, 0.1f, Board.Type.Pro, 4, 3, Board.Spin.VeryLow, pitches[13]));
		
		boards.Add(new Board(14, "Wolf", "Board15", "flipskater.iap.board15", 5, 0, 2, false, 0.1f, Board.Type.Pro, 2, 5, Board.Spin.Low, pitches[14]));
		
		boards.Add(new Board(29, "Princess", "Board30", "flipskater.iap.board30", 2, 1, 1, false, 0.1f, Board.Type.Pro, 3, 4, Board.Spin.Low, pitches[29]));

		boards.Add(new Board(15, "Cosmos", "Board16", "flipskater.iap.board16", 1, 2, 0, false, 0.1f, Board.Type.Pro, 3, 3, Board.Spin.Normal, pitches[15]));
		
		boards.Add(new Board(16, "Fighter", "Board17", "flipskater.iap.board17", 4, 1, 1, false, 0.1f, Board.Type.Pro, 3, 2, Board.Spin.Normal, pitches[16]));

		boards.Add(new Board(17, "Pixel", "Board18", "flipskater.iap.board18", 3, 1, 1, false, 0.1f, Board.Type.Pro, 4, 2, Board.Spin.High, pitches[17]));

		boards.Add(new Board(26, "Skeleton", "Board27", "flipskater.iap.board27", 2, 1, 1, false, 0.1f, Board.Type.Pro, 3, 4, Board.Spin.High, pitches[26]));
		
		boards.Add(new Board(18, "Magma", "Board19", "flipskater.iap.board19", 7, 0, 0, false, 0.1f, Board.Type.Pro, 5, 2, Board.Spin.VeryHigh, pitches[18]));
		
		boards.Add(new Board(19, "Alien", "Board20", "flipskater.iap.board20", 0, 1, 2, false, 0.1f, Board.Type.Champion, 5, 4, Board.Spin.High, pitches[19]));
		
		boards.Add(new Board(20, "Neutron", "Board21", "flipskater.iap.board21", 2, 3, 0, false, 0.1f, Board.Type.Champion, 6, 5, Board.Spin.High, pitches[20]));
		
		boards.Add(new Board(21, "Diamond", "Board22", "flipskater.iap.board22", 4, 2, 1, false, 0.1f, Board.Type.Champion, 7, 3, Board.Spin.VeryHigh, pitches[21]));
		
		boards.Add(new Board(22, "Skull", "Board23", "flipskater.iap.board23", 7, 0, 3, false, 0.1f, Board.Type.Champion, 4, 6, Board.Spin.VeryHigh, pitches[22]));
		
		boards.Add(new Board(23, "Samurai", "Board24", "flipskater.iap.board24", 3, 2, 2, false, 0.1f, Board.Type.Legend, 7, 8, Board.Spin.VeryHigh, pitches[23]));
		
		boards.Add(new Board(24, "Hotdog", "Board25", "flipskater.iap.board25", 5, 1, 3, false, 0.1f, Board.Type.Legend, 10, 5, Board.Spin.VeryHigh, pitches[24]));
		
		boards.Add(new Board(25, "Droid", "Board26", "flipskater.iap.board26", 2, 1, 3, false, 0.1f, Board.Type.Legend, 9, 7, Board.Spin.VeryHigh, pitches[25]));

		boards.Add(new Board(28, "Cupcat", "Board29", "flipskater.iap.board29", 4, 2, 1, false, 0.1f, Board.Type.Legend, 8, 9, Board.Spin.VeryHigh, pitches[28]));
	}
	
	/// <summary>
	/// Same slot scheme as SaveCharacters, using "bo" keys.
	/// </summary>
	public void SaveBoards()
	{
		EncryptedPlayerPrefs.SetInt("selectedBoardId", selectedBoardId);
		for(int i = 0; i < boards.Count; i++)
		{
			EncryptedPlayerPrefs.SetInt("bo" + i + "id", boards[i].id);
			EncryptedPlayerPrefs.SetInt("bo" + i + "unlocked", boards[i].unlocked ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("bo" + i + "height", boards[i].height);
			EncryptedPlayerPrefs.SetInt("bo" + i + "acceleration", boards[i].acceleration);
			EncryptedPlayerPrefs.SetInt("bo" + i + "upgrades", boards[i].upgrades);
			EncryptedPlayerPrefs.SetInt("bo" + i + "duplicates", boards[i].duplicates);
			EncryptedPlayerPrefs.SetInt("bo" + i + "trainingOn", boards[i].trainingOn ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("bo" + i + "trainedSkill", boards[i].trainedSkill);
			GameState.Instance.WriteTimestamp("bo" + i + "trainingTime", boards[i].trainingTime);
		}
	}
	
	public void LoadBoards()
	{
		selectedBoardId = EncryptedPlayerPrefs.GetInt("selectedBoardId", 0);
		// Scans eight slot indices past the current board count. Any such slot that holds an id
		// present in the list is applied to that board, the same way as the lower slots.
		for(int i = 0; i < boards.Count + 8; i++)
		{
			int boardId = -1;
			if(EncryptedPlayerPrefs.HasKey("bo" + i + "id"))
			{
				boardId = EncryptedPlayerPrefs.GetInt("bo" + i + "id", -1);
			}
			
			if(boardId >= 0)
			{
				for(int j = 0; j < boards.Count; j++)
				{
					if(boards[j].id == boardId)
					{
						if(EncryptedPlayerPrefs.HasKey("bo" + i + "unlocked")) boards[j].unlocked = EncryptedPlayerPrefs.GetInt("bo" + i + "unlocked", 0) == 1;
						if(EncryptedPlayerPrefs.HasKey("bo" + i + "height")) boards[j].height = EncryptedPlayerPrefs.GetInt("bo" + i + "height", 0);
						if(EncryptedPlayerPrefs.HasKey("bo" + i + "acceleration")) boards[j].acceleration = EncryptedPlayerPrefs.GetInt("bo" + i + "acceleration", 0);
						if(EncryptedPlayerPrefs.HasKey("bo" + i + "upgrades")) boards[j].upgrades = EncryptedPlayerPrefs.GetInt("bo" + i + "upgrades", 0);
						if(EncryptedPlayerPrefs.HasKey("bo" + i + "duplicates")) boards[j].duplicates = EncryptedPlayerPrefs.GetInt("bo" + i + "duplicates", 0);
						boards[j].trainingOn = EncryptedPlayerPrefs.GetInt("bo" + i + "trainingOn", 0) == 1;
						boards[j].trainedSkill = EncryptedPlayerPrefs.GetInt("bo" + i + "trainedSkill", 0);
						boards[j].trainingTime = GameState.Instance.ReadTimestamp("bo" + i + "trainingTime", DateTime.UtcNow);
						break;
					}
				}
			}
		}
	}
	
	public void LoadBoardsCloud()
	{
	}

	/// <summary>
	/// Returns null when no board has that iap id.
	/// </summary>
	public Board GetBoard(string _iap_id)
	{
		for(int i = 0; i < boards.Count; i++)
		{
			if(boards[i].iap_id.Equals(_iap_id))
			{
				return boards[i];
			}
		}
		return null;
	}

	public Board GetBoard(int _id)
	{
		for(int i = 0; i < boards.Count; i++)
		{
			if(boards[i].id == _id)
			{
				return boards[i];
			}
		}
		return null;
	}
	
	public int GetLockedBoardCount()
	{
		int count = 0;
		for(int i = 0; i < boards.Count; i++)
		{
			if(!boards[i].unlocked) count++;
		}
		return count;
	}
	
	/// <summary>
	/// Counts only locked boards of the given type.
	/// </summary>
	public int GetLockedBoardCount(Board.Type _type)
	{
		int count = 0;
		for(int i = 0; i < boards.Count; i++)
		{
			if(!boards[i].unlocked && boards[i].type == _type) count++;
		}
		return count;
	}

	public int GetBoardTypeCount(Board.Type _type)
	{
		int count = 0;
		for(int i = 0; i < boards.Count; i++)
		{
			if(boards[i].type == _type) count++;
		}
		return count;
	}

	/// <summary>
	/// Picks a board of a random tier and returns its iap id. Below a spin cost of 300 it is always
	/// Standard. Otherwise the tiers are 82% Standard, 11% Pro, 5% Champion and 2% Legend.
	/// </summary>
	public string GetRandomBoard()
	{
		int coinValue = GameState.Instance.GetSpinCost();

		Board.Type randomType = Board.Type.Standard; // 0 = standard; 1 = pro; 2 = champion; 3 = legend [0,82 = standard; 0,11 = pro; 0,05 = champion, 0,02 = legend]
		// The spin cost comes from GameState.GetSpinCost.
		if(coinValue < 300)
		{
			randomType = Board.Type.Standard;
		}
		else
		{
			// Example: a roll of 0.95 falls in (0.93, 0.98], so Champion. Random.value can return
			// exactly 1.0, which the last branch still covers.
			float random = UnityEngine.Random.value;
			if(random <= 0.82f)
			{
				randomType = Board.Type.Standard;
			}
			else if(random > 0.82f && random <= 0.93f)
			{
				randomType = Board.Type.Pro;
			}
			else if(random > 0.93f && random <= 0.98f)
			{
				randomType = Board.Type.Champion;
			}
			else if(random > 0.98f && random <= 1.00f)
			{
				randomType = Board.Type.Legend;
			}
		}

		// Picks the n-th board of the chosen type in list order. Example: with four Champion
		// boards, n = 2 returns the third one, id 21. It returns null if the type has no boards.
		int randomNumber = UnityEngine.Random.Range(0, GetBoardTypeCount(randomType));
		int typeCount = 0;
		for(int i = 0; i < boards.Count; i++)
		{
			if(boards[i].type == randomType)
			{
				if(typeCount == randomNumber)
				{
					return boards[i].iap_id;
				}
				typeCount++;
			}
		}
		return null;
	}

    /// <summary>
    /// Same list-order selection as GetRandomBoard, but with the tier given by the caller and no
    /// odds.
    /// </summary>
    public string GetRandomBoard(Board.Type boardType)
    {
        int randomNumber = UnityEngine.Random.Range(0, GetBoardTypeCount(boardType));
        int typeCount = 0;
        for(int i = 0; i < boards.Count; i++)
        {
            if(boards[i].type == boardType)
            {
                if(typeCount == randomNumber)
                {
                    return boards[i].iap_id;
                }
                typeCount++;
            }
        }
        return null;
    }
	
	/// <summary>
	/// Trick arguments are id, name, iap id, difficulty, type, points, character id, unlocked,
	/// rarity, icon and mecanim id. Id 11 sits between ids 3 and 4 in the list, and only id 0
	/// starts unlocked.
	/// </summary>
	public void InitTricks()
	{
		tricks.Add(new Trick(0, "Frontside Air", "flipskater.iap.trick01", 0, 0, 100, 0, true, 0.1f, "FrontsideAir", 0));
		tricks.Add(new Trick(1, "Method Air", "flipskater.iap.trick02", 0, 0, 100, 0, false, 0.1f, "MethodAir", 1));
		tricks.Add(new Trick(2, "Tail Grab", "flipskater.iap.trick03", 0, 0, 100, 0, false, 0.1f, "TailGrab", 2));
		tricks.Add(new Trick(3, "Nose Grab Front", "flipskater.iap.trick04", 1, 0, 150, 0, false, 0.1f, "NoseGrabFront", 3));
		tricks.Add(new Trick(11, "Nose Grab Back", "flipskater.iap.trick12", 1, 0, 150, 0, false, 0.1f, "NoseGrabBack", 11));
		tricks.Add(new Trick(4, "Rocket Air", "flipskater.iap.trick05", 1, 0, 150, 0, false, 0.1f, "RocketAir", 4));
		tricks.Add(new Trick(5, "Christ Air", "flipskater.iap.trick06", 2, 0, 200, 0, false, 0.1f, "ChristAir", 5));
		tricks.Add(new Trick(10, "Candy Flip", "flipskater.iap.trick11", 2, 0, 200, 0, false, 0.1f, "CandyFlip", 10));
	}
	
	/// <summary>
	/// Slot keys "tr" + position hold the id and flags. Activation is stored separately from
	/// unlock.
	/// </summary>
	public void SaveTricks()
	{
		for(int i = 0; i < tricks.Count; i++)
		{
			EncryptedPlayerPrefs.SetInt("tr" + i + "id", tricks[i].id);
			EncryptedPlayerPrefs.SetInt("tr" + i + "unlocked", tricks[i].unlocked ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("tr" + i + "activated", tricks[i].activated ? 1 : 0);
		}
	}
	
	/// <summary>
	/// Same id-matching load as characters. Slots with no stored id leave the trick at its
	/// defaults.
	/// </summary>
	public void LoadTricks()
	{
		for(int i = 0; i < tricks.Count; i++)
		{
			int trickId = -1;
			if(EncryptedPlayerPrefs.HasKey("tr" + i + "id"))
			{
				trickId = EncryptedPlayerPrefs.GetInt("tr" + i + "id", -1);
			}
			
			if(trickId >= 0)
			{
				for(int j = 0; j < tricks.Count; j++)
				{
					if(tricks[j].id == trickId)
					{
						if(EncryptedPlayerPrefs.HasKey("tr" + i + "unlocked")) tricks[j].unlocked = EncryptedPlayerPrefs.GetInt("tr" + i + "unlocked", 0) == 1;
						if(EncryptedPlayerPrefs.HasKey("tr" + i + "activated")) tricks[j].activated = EncryptedPlayerPrefs.GetInt("tr" + i + "activated", 0) == 1;
						break;
					}
				}
			}
		}
	}

	public void LoadTricksCloud()
	{
	}
	
	public Trick GetTrick(string _iap_id)
	{
		for(int i = 0; i < tricks.Count; i++)
		{
			if(tricks[i].iap_id.Equals(_iap_id))
			{
				return tricks[i];
			}
		}
		return null;
	}
	
	public Trick GetTrick(int _id)
	{
		for(int i = 0; i < tricks.Count; i++)
		{
			if(tricks[i].id == _id)
			{
				return tricks[i];
			}
		}
		return null;
	}
	
	public int GetLockedTrickCount()
	{
		int count = 0;
		for(int i = 0; i < tricks.Count; i++)
		{
			if(!tricks[i].unlocked) count++;
		}
		return count;
	}

	public int GetUnlockedTrickCount()
	{
		int count = 0;
		for(int i = 0; i < tricks.Count; i++)
		{
			if(tricks[i].unlocked) count++;
		}
		return count;
	}

	/// <summary>
	/// A trick counts only when it is both unlocked and activated.
	/// </summary>
	public int GetActiveTrickCount()
	{
		int count = 0;
		for(int i = 0; i < tricks.Count; i++)
		{
			if(tricks[i].unlocked && tricks[i].activated) count++;
		}
		return count;
	}

	/// <summary>
	/// Returns the iap id of a uniformly chosen locked trick. When nothing is locked, the loop
	/// finds no match and the method returns null.
	/// </summary>
	public string GetRandomLockedTrick()
	{
		int lockCount = GetLockedTrickCount();
		
		int randomNumber = UnityEngine.Random.Range(0, lockCount);
		
		int lockedCount = 0;
		for(int i = 0; i < tricks.Count; i++)
		{
			if(!tricks[i].unlocked)
			{
				if(lockedCount == randomNumber)
				{
					return tricks[i].iap_id;
				}
				lockedCount++;
			}
		}
		return null;
	}

	/// <summary>
	/// Locations take id, name, prefab, iap id, unlocked and rarity. Only id 0 starts unlocked, and
	/// the list order differs from the ids.
	/// </summary>
	public void InitLocations()
	{
		locations.Add(new Location(0, "Miami", "MiamiHolder", "flipskater.iap.location01", true, 0.1f));
		
		locations.Add(new Location(5, "New York", "NewYorkHolder", "flipskater.iap.location06", false, 0.1f));

		locations.Add(new Location(2, "Copacabana", "RioDeJaneiroHolder", "flipskater.iap.location03", false, 0.1f));
		
		locations.Add(new Location(3, "Lisbon", "LisbonHolder", "flipskater.iap.location04", false, 0.1f));
		
		locations.Add(new Location(1, "Lake Baikal", "LakeBaikalHolder", "flipskater.iap.location02", false, 0.1f));

		locations.Add(new Location(9, "Nanning", "NanningHolder", "flipskater.iap.location10", false, 0.1f));
		
		locations.Add(new Location(6, "Mount Fuji", "JapanHolder", "flipskater.iap.location07", false, 0.1f));
		
		locations.Add(new Location(8, "Sydney", "SydneyHolder", "flipskater.iap.location09", false, 0.1f));
		
		locations.Add(new Location(7, "Venice Beach", "VeniceBeachHolder", "flipskater.iap.location08", false, 0.1f));
		
		locations.Add(new Location(4, "Grand Canyon", "GCanyonHolder", "flipskater.iap.location05", false, 0.1f));

		
	}
	
	/// <summary>
	/// Same slot scheme using "lo" keys, plus per-location best values.
	/// </summary>
	public void SaveLocations()
	{
		EncryptedPlayerPrefs.SetInt("selectedLocationId", selectedLocationId);
		for(int i = 0; i < locations.Count; i++)
		{
			EncryptedPlayerPrefs.SetInt("lo" + i + "id", locations[i].id);
			EncryptedPlayerPrefs.SetInt("lo" + i + "unlocked", locations[i].unlocked ? 1 : 0);
			EncryptedPlayerPrefs.SetInt("lo" + i + "highscore", locations[i].highscore);
			EncryptedPlayerPrefs.SetInt("lo" + i + "flips", locations[i].flips);
			EncryptedPlayerPrefs.SetFloat("lo" + i + "highestVert", locations[i].highestVert);
		}
	}
	
	/// <summary>
	/// Same id-matching load as the other categories, restoring the selected location id with a
	/// fallback of 0.
	/// </summary>
	public void LoadLocations()
	{
		selectedLocationId = EncryptedPlayerPrefs.GetInt("selectedLocationId", 0);
		for(int i = 0; i < locations.Count; i++)
		{
			int locationId = -1;
			if(EncryptedPlayerPrefs.HasKey("lo" + i + "id"))
			{
				locationId = EncryptedPlayerPrefs.GetInt("lo" + i + "id", -1);
			}
			
			if(locationId >= 0)
			{
				for(int j = 0; j < locations.Count; j++)
				{
					if(locations[j].id == locationId)
					{
						// Combined with OR, so a stored "locked" value cannot re-lock a location
						// that is unlocked by default, such as id 0.
						if(EncryptedPlayerPrefs.HasKey("lo" + i + "unlocked")) locations[j].unlocked = locations[j].unlocked || (EncryptedPlayerPrefs.GetInt("lo" + i + "unlocked", 0) == 1);
						if(EncryptedPlayerPrefs.HasKey("lo" + i + "highscore")) locations[j].highscore = EncryptedPlayerPrefs.GetInt("lo" + i + "highscore", 0);
						if(EncryptedPlayerPrefs.HasKey("lo" + i + "flips")) locations[j].flips = EncryptedPlayerPrefs.GetInt("lo" + i + "flips", 0);
						if(EncryptedPlayerPrefs.HasKey("lo" + i + "highestVert")) locations[j].highestVert = EncryptedPlayerPrefs.GetFloat("lo" + i + "highestVert", 0);
						break;
					}
				}
			}
		}
	}

	public void LoadLocationsCloud()
	{
	}
	
	public Location GetLocation(string _iap_id)
	{
		for(int i = 0; i < locations.Count; i++)
		{
			if(locations[i].iap_id.Equals(_iap_id))
			{
				return locations[i];
			}
		}
		return null;
	}
	
	public Location GetLocation(int _id)
	{
		for(int i = 0; i < locations.Count; i++)
		{
			if(locations[i].id == _id)
			{
				return locations[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Counts locations still locked.
	/// </summary>
	public int GetLockedLocationCount()
	{
		int count = 0;
		for(int i = 0; i < locations.Count; i++)
		{
			if(!locations[i].unlocked) count++;
		}
		return count;
	}
	
	/// <summary>
	/// Returns the iap id of a locked location. Below a spin cost of 300 it first tries location
	/// ids 1, 2 and 4 in shuffled order. Otherwise, or if all three are unlocked, it picks
	/// uniformly among all locked locations in list order, and returns null when none are locked.
	/// </summary>
	public string GetRandomLockedLocation()
	{
		int coinValue = GameState.Instance.GetSpinCost();
		int lockCount = GetLockedLocationCount();
		int randomNumber = UnityEngine.Random.Range(0, lockCount);
		
		if(coinValue < 300)
		{
			string prizesDefault = "124";
			// The shuffle changes which of the three candidates is offered first. Each must exist,
			// because .name and .unlocked are read directly on the lookup result.
			prizesDefault = new string(GameState.Randomize(prizesDefault.ToCharArray()));
			Debug.Log("prizesDefault: " + prizesDefault);
			for(int i = 0; i < prizesDefault.Length; i++)
			{
				// Each digit of the shuffled prizesDefault is parsed as a location id.
				int prize = int.Parse(prizesDefault.Substring(i,1));
				Debug.Log(GameState.Instance.data.GetLocation(prize).name + " is unlocked:" + GameState.Instance.data.GetLocation(prize).unlocked.ToString());
				if(!GameState.Instance.data.GetLocation(prize).unlocked)
				{
					return GameState.Instance.data.GetLocation(prize).iap_id;
				}
			}
		}
		
		// Falls back to randomNumber, which was drawn up front over the locked count and is used
		// only here.
		int lockedCount = 0;
		for(int i = 0; i < locations.Count; i++)
		{
			if(!locations[i].unlocked)
			{
				if(lockedCount == randomNumber)
				{
					Debug.Log("random location found: " + locations[i].name);
					return locations[i].iap_id;
				}
				lockedCount++;
			}
		}
		return null;
	}

	/// <summary>
	/// The level is an index from 0 to 9. Example: level 3 costs 500.
	/// </summary>
	public int GetCharacterUpgradeCost(int _level)
	{
		int[] upgradeCost = {	50,
			100,
			250,
			500,
			750,
			1000,
			1250,
			1500,
			1750,
			2000	};

		return upgradeCost[_level];
	}

	/// <summary>
	/// Uses the same cost table as characters: level 0 costs 50 and level 9 costs 2000.
	/// </summary>
	public int GetBoardUpgradeCost(int _level)
	{
		int[] upgradeCost = {	50,
			100,
			250,
			500,
			750,
			1000,
			1250,
			1500,
			1750,
			2000	};
		
		return upgradeCost[_level];
	}
}
