/*
 * Runs the life cycle of a single pond treasure, carried as a pipe-separated string whose third
 * field is the treasure type. The UnclaimedTreasure setter or SetStartingTreasure stores a pending
 * string, and MaybeGiveItemToFlower hands it to one visible flower. DisplayTreasure then spawns a
 * boost, pearl or gem visual at that flower and moves the string into _treasureData. FrameUpdate
 * calls OpenTreasure once the player fish comes close; that grants the reward and records it in
 * the session. RemoveItemFromFlower and GemPortalCraftedHandler cancel a pending or shown
 * treasure, and Obj holds the most recently constructed instance.
 */
using UnityEngine;
using lib.utils;
using System;

public class TreasureManagerClass
{
	/// <summary>
	/// Set by the constructor, so other code reaches the manager through this static field.
	/// </summary>
	public static TreasureManagerClass Obj;
	
	public const int TREASURE_EGG = 1;
	public const int TREASURE_SPEED = 2;
	public const int TREASURE_AGILITY = 3;
	public const int TREASURE_PEARL = 4;
	/// <summary>
	/// Treasure types 100 through 299 are gems; GemIdFromTreasureId subtracts TREASURE_GEM_MIN, so
	/// type 105 gives gem 5.
	/// </summary>
	public const int TREASURE_GEM_MIN = 100;
	public const int TREASURE_GEM_MAX = 299;
	
	/// <summary>
	/// Pickup radius in the same x/y units as fish and flower positions; FrameUpdate compares
	/// squared distances against 50 * 50 = 2500.
	/// </summary>
	public const int TREASURE_MAX_OPEN_DISTANCE = 50;
	
	/// <summary>
	/// Pending treasure string accepted by the setter but not yet displayed; DisplayTreasure or
	/// GemPortalCraftedHandler clears it.
	/// </summary>
	private string _unclaimedTreasure;
	private FlowerTreasureClass _treasureBearingFlower;
	/// <summary>
	/// The visual currently shown at the flower: either _dragonBonesArmature for boosts and pearls,
	/// or an OrbClass for gems. FrameUpdate only checks distance while this is set.
	/// </summary>
	private UnityEngine.Object _treasure;
	/// <summary>
	/// Treasure string of the displayed visual, kept for OpenTreasure to parse; while it is
	/// non-null, new treasures are refused.
	/// </summary>
	private string _treasureData;
	private EasyMonoBehaviour _dragonBonesArmature;
	/// <summary>
	/// Second field of the last accepted string, so a repeat of the same value is ignored; -1 means
	/// none and is restored when a treasure is removed or cancelled.
	/// </summary>
	private int _lastTreasureSeed = -1;
	
	public TreasureManagerClass()
	{
		Obj = this;
		if (!GameClass.Obj.UsingLiveServer) {
			Common.OutputAppendText("\n Game.as::UnclaimedTreasure: created along with the TreasureManager", 0x00080000);
		}
	}

	public void FrameUpdate(float inElapsedSeconds, int inCurrentTick)
	{
		if (_treasure != null)
		{
			PlayerFishClass playerFishClass = PondClass.Obj.Fish;

			float dx;
			float dy;
			
			// Armatures and orbs are separate types, so the position is read from whichever one
			// _treasure is.
			if (_treasure == _dragonBonesArmature) {
				dx = playerFishClass.x - _dragonBonesArmature.x;
				dy = playerFishClass.y - _dragonBonesArmature.y;
			} else {
				dx = playerFishClass.x - ((OrbClass)_treasure).x;
				dy = playerFishClass.y - ((OrbClass)_treasure).y;
			}
			
			float distSq = TREASURE_MAX_OPEN_DISTANCE * TREASURE_MAX_OPEN_DISTANCE;
			
			// Example: dx = 30 and dy = 30 give 1800, which is below 2500, so the treasure opens;
			// squaring avoids a square root.
			if (dx * dx + dy * dy < distSq)
			{
				OpenTreasure();
				// OpenTreasure reads _treasureBearingFlower for pearls, so the flower is cleared
				// only after it returns.
				_treasureBearingFlower.Item = string.Empty;
				_treasureBearingFlower = null;
				_treasure = null;
			}
		}
	}
	
	/// <summary>
	/// Needs both a pending string and a flower from MaybeGiveItemToFlower; spawns the visual for
	/// the type in the third field and sets _treasure through the Display helpers.
	/// </summary>
	public void DisplayTreasure()
	{
		if (_treasureBearingFlower != null && _unclaimedTreasure != null)
		{
			string[] clipInfo = _unclaimedTreasure.Split(new char[]{'|'});
			int type = int.Parse(clipInfo[2]);
			
			if (!GameClass.Obj.UsingLiveServer) {
				Common.OutputAppendText("\n Game.as::DisplayTreasure(): called", 0x1000000);
			}
			
			PlayerFishClass fish = PondClass.Obj.Fish;
			
			// Type 2 shows the speed visual and type 3 the agility one; the int passed to
			// DisplayBoost matches the first argument Boost later gets in OpenTreasure.
			if (type == 2 || type == 3)
			{
				if (ScreenPondClass.Obj != null && fish != null)
				{
					if (type == 2) {
						DisplayBoost(1);
					} else if (type == 3) {
						DisplayBoost(0);
					}
				}
			}
			else if (type == 4)
			{
				DisplayPearl();
			}
			else if (type >= TREASURE_GEM_MIN && type <= TREASURE_GEM_MAX)
			{
				if (fish != null && fish.Genetics != null && fish.Genetics.Gems != null)
				{
					int gemID = GemIdFromTreasureId(type);
					DisplayBonusGem(gemID);
				}
			}
			
			// When no visual was created, for example for type 1 or a missing fish, the flower is
			// emptied and the treasure is dropped instead of waiting to be opened.
			if (_treasure != null) {
				_treasureData = _unclaimedTreasure;
			} else {
				_treasureBearingFlower.Item = string.Empty;
				_treasureBearingFlower = null;
			}
			_unclaimedTreasure = null;

			if (!GameClass.Obj.UsingLiveServer) {
				Common.OutputAppendText("\n Game.as::UnclaimedTreasure(): set to " + (_unclaimedTreasure == null ? "null" : _unclaimedTreasure), 0x1000000);
			}
		}
	}

	private void OpenTreasure()
	{
		// The starter string carries a fourth field that marks it for the first-boost analytics
		// event, timed from account creation.
		if (_treasureData.IndexOf("startingTreasure") >= 0) {
			GameClass.Obj.AnalyticsTrackFTUE("fid0_get_first_boost", null, GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
		}
		
		// Fields are key, food type and treasure type; all three are sent to the session after the
		// reward is applied.
		string[] clipInfo = _treasureData.Split(new char[]{'|'});
		int key = int.Parse(clipInfo[0]);
        int foodType = int.Parse(clipInfo[1]);
		int type = int.Parse(clipInfo[2]);
        _treasureData = null;

		PlayerFishClass fish = PondClass.Obj.Fish;
		
		// Type 1 grants nothing here beyond the session report below.
		if (type == 1)
		{
		}
		else if (type == 2 || type == 3)
		{
			SimpleJSON.JSONNode settings = GameClass.Obj.ItemData;
			
			if (ScreenPondClass.Obj != null && fish != null)
			{
				if (type == 2)
				{
					// Boost length is the item setting capped at 30: a setting of 45 gives 30,
					// while 10 gives 10.
					int durationInSeconds = Mathf.Min(30, settings["freeBSP_duration"].AsInt);
					PondClass.Obj.Fish.Boost(1, durationInSeconds);
				}
				else if (type == 3)
				{
					int durationInSeconds = Mathf.Min(30, settings["freeBAG_duration"].AsInt);
					PondClass.Obj.Fish.Boost(0, durationInSeconds);
				}
			}
			
			GameObject.Destroy(_dragonBonesArmature.gameObject);
			_dragonBonesArmature = null;
			_treasure = null;
		}
		else if (type == 4)
		{
			GameObject.Destroy(_dragonBonesArmature.gameObject);
			_dragonBonesArmature = null;
			_treasure = null;
			
			if (fish != null && fish.Genetics != null)
			{
				AudioClass.Play(GameClass.CraftingSounds[0]);
				
				// The pearl sparkle is replaced by a new orb at the flower, moved under the camera
				// with z set to 0, and flown to the header pearl icon with ClientsideCreditPearl
				// passed as its callback.
				OrbClass orb = new GameObject().AddComponent<OrbClass>();
				orb.transform.SetParent(PondClass.Obj.GetHolder(PondClass.eHolder.Treasure).transform);
				orb.Initialise("pearl", 0, _treasureBearingFlower.gameObject, 0, null);
				orb.SetXY(_treasureBearingFlower.x, _treasureBearingFlower.y);
				
				HeaderPremiumCurrencyClass destinationPoint = GameController.Obj.screenNavigator.GetScreenReferenceByName ("Pond").PearlBox;
				
				orb.transform.SetParent (Camera.main.transform);
				Vector3 position = orb.transform.localPosition;
				position.z = 0;
				orb.transform.position = position;
				
				GameObject icon = destinationPoint.transform.Find("Image").gameObject;
				Vector2 iconScreenPos = icon.GetComponent<RectTransform> ().rect.center;
				
				orb.AccelerateToDestinationFromFlower(icon.transform.gameObject, iconScreenPos.x, iconScreenPos.y, 0, ClientsideCreditPearl);
				ChangeLayerWithinChildren(orb.transform, 5);
			}
		}
		else if (type >= TREASURE_GEM_MIN && type <= TREASURE_GEM_MAX)
		{
			if (fish != null && fish.Genetics != null && fish.Genetics.Gems != null)
			{
				int gemID = GemIdFromTreasureId(type);
				int gemColourIndex = GemDataClass.GemColourIndexFromID(gemID);
				// Colour indexes 0 and 1 both use sound 0, while index 3 uses sound 2.
				int craftingSoundType = gemColourIndex > 0 ? gemColourIndex - 1 : 0;
				
				AudioClass.Play(GameClass.CraftingSounds[craftingSoundType]);
				fish.Genetics.Gems.AwardBonusGem(gemID);
				PondClass.Obj.Header.ChoosePreyHint();
				
				// Reuses the orb made by DisplayBonusGem and flies it to the gem crafting button
				// instead of creating a new one.
				OrbClass orb = _treasure as OrbClass;
				
				UnityEngine.UI.Button gemButton = PondClass.Obj.GemCraftingButtonController.GemCraftingButton;
				
				orb.transform.SetParent (Camera.main.transform);
				Vector3 position = orb.transform.localPosition;
				position.z = 0;
				orb.transform.position = position;
				orb.AccelerateToDestinationFromFlower(gemButton.transform.parent.gameObject, gemButton.transform.localPosition.x, gemButton.transform.localPosition.y, 0, null);
				ChangeLayerWithinChildren(orb.transform, 5);
			}
		}
		
		GameClass.Obj.GameData.CurrentSession.OpenTreasure(key, foodType, type);
		
		// Only pearls trigger an immediate communications tick after the session report.
		if (type == 4)
		{
			GameClass.Obj.CommunicationsTickHandler();
		}
	}
	
	/// <summary>
	/// Sets the layer on the root and its direct children only, so grandchildren keep theirs. Child
	/// sprites whose name contains "Orb" get sorting order 2 and others get 1, which draws the orb
	/// sprite above its siblings.
	/// </summary>
	private void ChangeLayerWithinChildren(Transform trans, int layer)
	{
		trans.gameObject.layer = layer;
		
		foreach (Transform t in trans) {
			t.gameObject.layer = layer;
			if ( t.GetComponent<SpriteRenderer> () != null) {
				if (!t.name.Contains ("Orb")) {
					t.GetComponent<SpriteRenderer> ().sortingOrder = 1;
				} else {
					t.GetComponent<SpriteRenderer> ().sortingOrder = 2;
				}
			}
		}
	}

	
	/// <summary>
	/// Adds one premium currency unit locally when the pearl orb's callback fires.
	/// </summary>
	private void ClientsideCreditPearl() {
		GameClass.Obj.GameData.PremiumCurrency++;
	}
	
	/// <summary>
	/// The setter accepts a string only when nothing is pending or displayed, its second field
	/// differs from _lastTreasureSeed and its first field equals the player fish's Fid; any other
	/// value is ignored.
	/// </summary>
	public string UnclaimedTreasure
	{
		get
		{
			return _unclaimedTreasure;
		}
		set
		{
			if (!GameClass.Obj.UsingLiveServer) {
				Common.OutputAppendText ("\n Game.as::UnclaimedTreasure(): called", 0x1000000);
			}
			
			string[] clipInfo = value.Split(new char[]{'|'});
			int fid = int.Parse(clipInfo[0]);
			int seed = int.Parse(clipInfo[1]);
			
			// Without a pond or a fish, the value is rejected.
			PlayerFishClass playerFish = PondClass.Obj == null ? null : PondClass.Obj.Fish;

			if (_treasureData == null
				&& _unclaimedTreasure == null
				&& seed != _lastTreasureSeed
				&& playerFish != null
				&& fid == playerFish.Genetics.Fid
			) {
				_unclaimedTreasure = value;
				
				if (!GameClass.Obj.UsingLiveServer) {
					Common.OutputAppendText("\n Game.as::UnclaimedTreasure(): set to " + (_unclaimedTreasure == null ? "null" : _unclaimedTreasure), 0x1000000);
				}
				
				_lastTreasureSeed = seed;
			}
		}
	}

	public void SetStartingTreasure()
	{
		// Fields are 1, seed 1 and type 2 (speed boost), plus the starter marker; unlike the
		// setter, this path skips the Fid check.
		string value = "1|1|2|startingTreasure";
		
		if (!GameClass.Obj.UsingLiveServer) {
			Common.OutputAppendText ("\n Game.as::UnclaimedTreasure(): called", 0x1000000);
		}
		
		string[] clipInfo = value.Split(new char[]{'|'});
		int seed = int.Parse(clipInfo[1]);
		
		if (_treasureData == null
			&& _unclaimedTreasure == null
			&& seed != _lastTreasureSeed
		) {
			_unclaimedTreasure = value;
			
			if (!GameClass.Obj.UsingLiveServer) {
				Common.OutputAppendText("\n Game.as::UnclaimedTreasure(): set to " + (_unclaimedTreasure == null ? "null" : _unclaimedTreasure), 0x1000000);
			}
			
			_lastTreasureSeed = seed;
		}
	}
	
	/// <summary>
	/// Called per flower; the first active, fully opaque flower seen while a treasure is pending
	/// becomes the bearer.
	/// </summary>
	public void MaybeGiveItemToFlower(FlowerTreasureClass inFlower)
	{
		if (!GameClass.Obj.UsingLiveServer) {
			Common.OutputAppendText("\n Game.as::MaybeGiveItemToFlower(): called. _unclaimedTreasure = " + (_unclaimedTreasure == null ? "null" : _unclaimedTreasure) + ",_treasureBearingFlower == null: " + (_treasureBearingFlower == null) + ",inFlower.isActiveAndEnabled = " + inFlower.isActiveAndEnabled + ",inFlower.alpha = " + inFlower.alpha + ".",0x1000000);
		}
		
		if (_unclaimedTreasure != null && _treasureBearingFlower == null && inFlower.gameObject.activeSelf && inFlower.alpha >= 1.0f)
		{
			// if it's the starting treasure and it's too early
			bool treasureIsStarter = _unclaimedTreasure.IndexOf("startingTreasure") >= 0;
			// A starter treasure waits until pond time reaches 30000 before it can be placed.
			bool tooEarlyToGiveStarterTreasure = PondClass.Obj.GetCurrentTime() < 30000;
			
			if (!treasureIsStarter || !tooEarlyToGiveStarterTreasure)
			{
				inFlower.Item = _unclaimedTreasure;
				
				if (!GameClass.Obj.UsingLiveServer) {
					Common.OutputAppendText("\n Game.as::MaybeGiveItemToFlower(): set.", 0x1000000);
				}
				
				_treasureBearingFlower = inFlower;
			}
		}
	}

	/// <summary>
	/// The item is cleared on any flower passed in, but the visual and state are reset only when it
	/// is the bearer and something is displayed.
	/// </summary>
	public void RemoveItemFromFlower(FlowerTreasureClass inFlower)
	{
		inFlower.Item = null;

		if (inFlower == _treasureBearingFlower)
		{
			_treasureBearingFlower = null;
			
			if (_treasure != null)
			{
				if (_treasure is OrbClass)
				{
					OrbClass orbObj = _treasure as OrbClass;

					orbObj.dispose();
				}
				else if (_treasure == _dragonBonesArmature)
				{
					GameObject.Destroy(_dragonBonesArmature.gameObject);
					_dragonBonesArmature = null;
				}
				
				_treasure = null;
				_treasureData = null;
				// Resetting the seed lets the same treasure be accepted again later.
				_lastTreasureSeed = -1;
				
				if (!GameClass.Obj.UsingLiveServer) {
					Common.OutputAppendText("\n Game.as::RemoveItemFromFlower(): complete", 0x1000000);
				}
			}
		}
	}
	
	public static int GemIdFromTreasureId(int inTreasureId)
	{
		return inTreasureId - TREASURE_GEM_MIN;
	}

	private void DisplayBoost(int inType)
	{
		// Only one armature exists at a time, so the old one is destroyed before a new one is
		// made.
		if (_dragonBonesArmature != null)
		{
			GameObject.Destroy(_dragonBonesArmature.gameObject);
		}
		
		if (inType == 1)
		{
			_dragonBonesArmature = PrefabInstantiator.Obj.MakeSpeedEnergy().AddComponent<EasyMonoBehaviour>();
			_dragonBonesArmature.gameObject.name = "SpeedEnergy";
			_dragonBonesArmature.GetComponent<UnityEngine.Animation>().Play();
		}
		else
		{
			_dragonBonesArmature = PrefabInstantiator.Obj.MakeAgilityEnergy().AddComponent<EasyMonoBehaviour>();
			_dragonBonesArmature.gameObject.name = "AgilityEnergy";
			_dragonBonesArmature.GetComponent<UnityEngine.Animation>().Play();
		}

		_dragonBonesArmature.transform.SetParent(PondClass.Obj.GetHolder(PondClass.eHolder.Treasure).transform);
		_dragonBonesArmature.SetXY(_treasureBearingFlower.x, _treasureBearingFlower.y);
		_dragonBonesArmature.z = 0;	// so they are always on top of other stuff
		_treasure = _dragonBonesArmature;
	}
	
	private void DisplayPearl()
	{
		if (_dragonBonesArmature != null)
		{
			GameObject.Destroy(_dragonBonesArmature.gameObject);
		}

		_dragonBonesArmature = PrefabInstantiator.Obj.MakePearlSparkle().AddComponent<EasyMonoBehaviour>();
		_dragonBonesArmature.gameObject.name = "PearlPond";
		_dragonBonesArmature.GetComponent<UnityEngine.Animation>().Play();
		
		_dragonBonesArmature.transform.SetParent(PondClass.Obj.GetHolder(PondClass.eHolder.Treasure).transform);
		_dragonBonesArmature.SetXY(_treasureBearingFlower.x, _treasureBearingFlower.y);
		// The pearl sparkle is drawn at 75% scale.
		_dragonBonesArmature.scaleXY = 0.75f;
		_dragonBonesArmature.z = 0;	// so they are always on top of other stuff
		_treasure = _dragonBonesArmature;
	}
	
	private void DisplayBonusGem(int inGemId)
	{
		OrbClass orbObj = new GameObject().AddComponent<OrbClass>();
		
		orbObj.transform.SetParent(PondClass.Obj.GetHolder(PondClass.eHolder.Treasure).transform);
		orbObj.Initialise("gem", inGemId, _treasureBearingFlower.gameObject, 0, null);
		orbObj.SetXY(_treasureBearingFlower.x, _treasureBearingFlower.y);
		
		_treasure = orbObj;
	}
	

	public void ScreenResized(float inWidth, float inHeight)
	{
	}
	
	/// <summary>
	/// Drops a pending treasure and removes any shown one from its flower.
	/// </summary>
	public void GemPortalCraftedHandler()
	{
		// can't get this item any more (it may be in a flower or lying on the ground)
		if (_unclaimedTreasure != null) {
			_unclaimedTreasure = null;
			
			if (!GameClass.Obj.UsingLiveServer) {
				Common.OutputAppendText("\n Game.as::UnclaimedTreasure(): set to " + (_unclaimedTreasure == null ? "null" : _unclaimedTreasure), 0x1000000);
			}
			
			_lastTreasureSeed = -1;
		}
		
		if (_treasureBearingFlower != null)
		{
			RemoveItemFromFlower(_treasureBearingFlower);
		}
	}

	/// <summary>
	/// Only writes a log line when not on the live server.
	/// </summary>
	public void dispose()
	{
		if (!GameClass.Obj.UsingLiveServer) {
			Common.OutputAppendText("\n Game.as::UnclaimedTreasure: destroyed along with the TreasureManager", 0x00080000);
		}
	}
}
