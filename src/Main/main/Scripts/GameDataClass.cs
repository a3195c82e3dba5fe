using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using lib.utils;
using SimpleJSON;

public delegate void FriendDataEvent(FriendDataEventArgs e);

public class GameDataClass
{
    public const int COLLECTION_NONE = 0;
    public const int COLLECTION_FIRST_FOR_PATTERN_COMMON = 1;
    public const int COLLECTION_FIRST_FOR_PATTERN_RARE = 2;
    public const int COLLECTION_PATTERN_COMMON_COMPLETE = 3;
    public const int COLLECTION_PATTERN_RARE_COMPLETE = 4;
    public const int COLLECTION_FIRST_HATCH_INTO_COLLECTION = 5;
    
    public const int SOUND_BIT = Settings.FLAG_SOUND;
    public const int MUSIC_BIT = Settings.FLAG_MUSIC;
    public const int NEW_SUPPORT_MESSAGES = Settings.FLAG_SUPPORT_NEW;
    public const int APP_RATED = Settings.FLAG_APP_RATED;
    public const int STARTER_PACK_BOUGHT = Settings.FLAG_STARTER_PACK_BOUGHT;
    public const int PAYING_BIT = Settings.FLAG_PAYING_PLAYER;
    
    private const Int32 STARTING_SLOT_COUNT = 2;
    
    public event FriendDataEvent EVENT_FRIEND_DATA_UPDATED;
    public event FriendDataEvent EVENT_FRIEND_DATA_REMOVED;
    public event FriendDataEvent EVENT_FRIEND_NOT_PLAYER;
    public event EventHandler EVENT_EGG_READY;
    public event EventHandler EVENT_PREMIUM_CURRENCY_UPDATE;
    public event EventHandler EVENT_DRAGON_POINTS_UPDATE;
    public event EventHandler EVENT_DATA_LOADED;

    public object Context;
    private Int32 _fishSlotCount = STARTING_SLOT_COUNT;
    private UInt32[] _fishCollection;
    private UInt32[] _dragonCollection;

    public List<int> CollectionsRecentlyCompleted = new List<int>();
    public List<int> DragonCollectionsRecentlyCompleted = new List<int>();
    public List<int> CollectorsPatternIndexRecentlyUnlocked = new List<int>();

    private GeneticsClass _currentFish;
    private List<EggDataClass> _eggList;
    private List<GeneticsClass> _fishList;
    private InboxClass _inbox;
    private EggDataClass _newEgg;
    private Boolean _newGift = false;
    private Int32 _dragonPoints;
    private Int32 _premiumCurrency;

    public const UInt32 MAX_SLOTS = 25;
    public const UInt32 MAX_PATTERNS = 100;
    public const UInt32 MAX_BASE_COLOURS = 6;
    public const UInt32 MAX_SPOT_COLOURS = 10;
    private List<PondSessionClass> _sessionQueue;
    private List<PondSessionClass> _sentSessionQueue;
    private Int32 _boostAgility;
    private Int32 _boostSpeed;
    private Boolean _firstDataLoad = true;

    private UserProfileClass _playerProfile;
    private List<UserProfileClass> _friendsProfiles;
    private Int32 _flags;
    private Int32 _achievements;
    private URLVariables _pendingData;
	private IEnumerator _nextEggReadyTimer;
	private Int32 _nextEggIdToBeReady = -1;
	private Int32 _lastSessionEnd;
	private Int32 _lastClientStart;
    private Int32 _gameStartDataAchievements;
    private Int32 _achievementsRecentlyUnlocked;
    private Int32 _lastAskPlayerRateUsTime;
    private Int32 _userCreatedTime;
    private Boolean _specialOffersSeen;
    private Boolean _specialOffersExist;

    private String _facebookUid;
    private String _gameServicesUid;

    private String _dailyRewardString;

    public GameDataClass()
    {
        _playerProfile = new UserProfileClass();
        _friendsProfiles = new List<UserProfileClass>();

        _inbox = new InboxClass();
    }

    public void Load(URLVariables inData)
    {
        _fishCollection = new UInt32[100];
        _dragonCollection = new UInt32[100];
        for (Int32 i = 0; i < 100; i++)
        {
            _fishCollection[i] = 0;
            _dragonCollection[i] = 0;
        }

        String fishCollectionJson;
        String dragonCollectionJson;
        String eggJson;
        String newEggJson;

        if (!inData.tryGetSingleIntValue("flags", out _flags))
        {
            _flags = 3;
        }
        if (!inData.tryGetSingleIntValue("dp", out _dragonPoints) ||
            !inData.tryGetSingleIntValue("pc", out _premiumCurrency) ||
            !inData.tryGetSingleIntValue("fishSlots", out _fishSlotCount))
        {
            throw new Exception("GameDataClass.Load()");
        }

        if (inData.tryGetSingleValue("collection", out fishCollectionJson))
        {
            JSONNode collectionData = JSON.Parse(fishCollectionJson);
            foreach (JSONNode child in collectionData.Children)
            {
                String[] values = child.Value.Split('~');
                Int32 key = Int32.Parse(values[0]);
                UInt32 val = UInt32.Parse(values[1],System.Globalization.NumberStyles.HexNumber);
                _fishCollection[key] = val;
            }
        }

        if (inData.tryGetSingleValue("dragons", out dragonCollectionJson))
        {
            JSONNode collectionData = JSON.Parse(dragonCollectionJson);
            foreach (JSONNode child in collectionData.Children)
            {
                String[] values = child.Value.Split('~');
                Int32 key = Int32.Parse(values[0]);
                UInt32 val = UInt32.Parse(values[1],System.Globalization.NumberStyles.HexNumber);
                _dragonCollection[key] = val;
            }
        }

        _eggList = new List<EggDataClass>();
        if (inData.tryGetSingleValue("eggs", out eggJson))
        {
            JSONNode eggData = JSON.Parse(eggJson);
            foreach (JSONClass eggInfo in eggData.Children)
            {

                EggDataClass egg = new EggDataClass(eggInfo["egid"].AsInt, eggInfo["triggerFishData"].Value, eggInfo["partnerData"].Value, eggInfo["created"].AsInt);
                _eggList.Add(egg);
            }
        }

        if (inData.tryGetSingleValue("newEgg", out newEggJson))
        {
            JSONNode eggInfo = JSON.Parse(newEggJson);
            _newEgg = new EggDataClass(eggInfo["egid"].AsInt, eggInfo["triggerFishData"].Value, eggInfo["partnerData"].Value, eggInfo["created"].AsInt);
        }

        _fishList = null; // To clear any existing fish in the list.

        String fishListJson;
        if (inData.tryGetSingleValue("fishList", out fishListJson))
        {
            JSONNode list = JSON.Parse(fishListJson);

            List<JSONClass> fishList = new List<JSONClass>();

            foreach (JSONNode aGeneticsNode in list.Children)
            {
                fishList.Add(aGeneticsNode.AsObject);
            }

            _fishList = new List<GeneticsClass>();

            GeneticsClass lastPlayedFish = null;
            UInt32 lastPlayedFishTimestamp = 0;

            // Data only contains slot quantity of fish (containing NULL when no slot)
            foreach (JSONClass aGeneticsNode in fishList)
            {
                GeneticsClass anAddedFish = null;

                if (aGeneticsNode != null)
                {
                    anAddedFish = new GeneticsClass(aGeneticsNode);

                    if (anAddedFish.LastUpdate > lastPlayedFishTimestamp)
                    {
                        lastPlayedFish = anAddedFish;
                        lastPlayedFishTimestamp = anAddedFish.LastUpdate;
                    }

                    _fishList.Add(anAddedFish);
                    if (_fishList.Count >= _fishSlotCount)
                    {
                        break;
                    }
                }
            }

            Int32 currentFishId;
            if (inData.tryGetSingleIntValue("currentFishID", out currentFishId) == true)
            {
                GeneticsClass currentFish = GetFish(currentFishId);
                if (currentFish != null)
                {
                    lastPlayedFish = currentFish;
                }
            }

            _currentFish = lastPlayedFish;
        }

        String inboxData;
        if (inData.tryGetSingleValue("inboxData", out inboxData))
        {
            int existingInboxLength = _inbox.length;
            _inbox.FromString(inboxData);
            if (_inbox.length > existingInboxLength)
            {
                NewGift = true;
            }
        }

        if ( ! inData.tryGetSingleValue("FacebookUid", out _facebookUid) )
        {
            _facebookUid = null;
        }

        // JSON.NET converts empty strings to "null" apparently
        if ( _facebookUid != null )
        {
            if ( _facebookUid.Equals("null", StringComparison.OrdinalIgnoreCase) || _facebookUid == string.Empty )
            {
                _facebookUid = null;
            }
        }

        if ( ! inData.tryGetSingleValue("GooglePlayUid", out _gameServicesUid) )
        {
            _gameServicesUid = null;
        }

        // JSON.NET converts empty strings to "null" apparently
        if ( _gameServicesUid != null )
        {
            if ( _gameServicesUid.Equals("null", StringComparison.OrdinalIgnoreCase) || _gameServicesUid == string.Empty )
            {
                _gameServicesUid = null;
            }
        }

        String friendsProfiles;
        _friendsProfiles.Clear();
        
        if (inData.tryGetSingleValue("friendsProfiles", out friendsProfiles))
        {
            JSONArray friends = JSON.Parse(friendsProfiles).AsArray;
        
            foreach (JSONClass friend in friends)
            {
                UserProfileClass friendProfile = new UserProfileClass();
                friendProfile.PlatformId = friend["PlatformId"].Value;
                friendProfile.Uid = friend["Uid"].Value;
                _friendsProfiles.Add(friendProfile);

                if (FacebookClass.Obj.Connected && !String.IsNullOrEmpty(friendProfile.Uid) && !String.IsNullOrEmpty(friendProfile.PlatformId))
                {
                	SaveFriendData(friendProfile.Uid, friendProfile.PlatformId);
                }
            }
        }
        
        if ( ! inData.tryGetSingleIntValue("achievements", out _achievements) )
        {
            _achievements = 0;
        }

        if ( ! inData.tryGetSingleIntValue("lastAskPlayerRateUsTime", out _lastAskPlayerRateUsTime) )
        {
            _lastAskPlayerRateUsTime = 0;
        }

        if ( ! inData.tryGetSingleIntValue("created", out _userCreatedTime) )
        {
            _userCreatedTime = 0;
        }

        if ( ! inData.tryGetSingleIntValue("boostA", out _boostAgility) )
        {
            _boostAgility = 0;
        }

        if ( ! inData.tryGetSingleIntValue("boostS", out _boostSpeed) )
        {
            _boostSpeed = 0;
        }

        ResetAchievementsRecentlyUnlocked();
        inData.tryGetSingleIntValue("achievementsJustUnlocked", out _gameStartDataAchievements);

        if ( ! inData.tryGetSingleValue("login", out _dailyRewardString) )
        {
            _dailyRewardString = null;
        }

        if ( string.IsNullOrEmpty(_dailyRewardString) )
        {
            _dailyRewardString = null;
        }

        _sessionQueue = new List<PondSessionClass>();
        _sentSessionQueue = new List<PondSessionClass>();
		UpdateNextEggReadyTimer();

        if ( _firstDataLoad )
        {
            _firstDataLoad = false;
        }
        else
        {
            if ( EVENT_DATA_LOADED != null )
            {
                EVENT_DATA_LOADED(this, EventArgs.Empty);
            }
        }
    }

    public void UpdateFriendsFromSocialData()
    {
        foreach (UserProfileClass friend in _friendsProfiles)
        {
            SaveFriendData( friend.Uid, friend.PlatformId );
        }
    }

    public void ClearAllData(Boolean inIncludingUserProfileAndFriendsList = false)
    {
        Context = null;
        _dragonPoints = 0;
        _premiumCurrency = 0;
        _fishSlotCount = STARTING_SLOT_COUNT;
        _fishCollection = null;
        _dragonCollection = null;
        _currentFish = null;
        _eggList = null;
        _fishList = null;
        _newEgg = null;
        _sessionQueue = null;
        _sentSessionQueue = null;
        _flags = 0;
        _achievements = 0;
        _pendingData = null;
        _inbox.RemoveAllItems();

        if (inIncludingUserProfileAndFriendsList)
        {
            if (_playerProfile != null)
            {
                _playerProfile.Clear();
            }
            else
            {
                _playerProfile = new UserProfileClass();
            }

            _friendsProfiles = new List<UserProfileClass>();
        }
    }

    public GeneticsClass CurrentPondFish
    {
        get { return _currentFish; }
        set { _currentFish = value; }
    }

    public Int32 DragonPoints
    {
        get
        {
            return _dragonPoints;
        }
        set
        {
            if (_dragonPoints != value)
            {
                _dragonPoints = value;

                if ( EVENT_DRAGON_POINTS_UPDATE != null )
                {
                    EVENT_DRAGON_POINTS_UPDATE( this, EventArgs.Empty );
                }

                UpdateLeaderboardScore( LEADERBOARD_DRAGON_POINTS, value );
            }
        }
    }

    public Int32 PremiumCurrency
    {
        get
        {
            return _premiumCurrency;
        }
        set
        {
            if (_premiumCurrency != value)
            {
                _premiumCurrency = value;

                if ( EVENT_PREMIUM_CURRENCY_UPDATE != null )
                {
                    EVENT_PREMIUM_CURRENCY_UPDATE( this, EventArgs.Empty );
                }
            }
        }
    }

    public int FishSlotCount
    {
        get { return _fishSlotCount; }
        set { _fishSlotCount = value; }
    }

    public UInt32[] FishCollection
    {
        get { return _fishCollection; }
    }

    public UInt32[] DragonCollection
    {
        get { return _dragonCollection; }
    }


    public Int32 BoostAgility
    {
        get { return _boostAgility; }
        set { _boostAgility = value; }
    }

    public Int32 BoostSpeed
    {
        get { return _boostSpeed; }
        set { _boostSpeed = value; }
    }
    public int RegisterFishInCollection(GeneticsClass inGenetics)
    {
        int collectionValueBeforeRegister = COLLECTION_NONE;
        if (_fishCollection != null)
        {
            bool rare = inGenetics.ColourSpotIndex >= 4;
            Int32 indexOfPattern = inGenetics.SkinPatternIndex;
            uint patternCollectionBeforeRegister = (_fishCollection != null && _fishCollection.Length > indexOfPattern) ? _fishCollection[indexOfPattern] : 0;
            bool haveEmptyCollectionBeforeRegister = HaveEmptyCollection(indexOfPattern, rare, _fishCollection);

            int numberOfUnlockedCollectorsBefore = 0;
            if (indexOfPattern == 0 && !rare)
            {
                numberOfUnlockedCollectorsBefore = Common.NumberOfSetBits(patternCollectionBeforeRegister);
            }

            Int32 indexOfColour = inGenetics.ColourBaseIndex * (GeneticsClass.SPOT_COLOURS.Length) + inGenetics.ColourSpotIndex;
            if (WillCompleteCollectionWithFish(inGenetics))
            {
                collectionValueBeforeRegister = rare ? COLLECTION_PATTERN_RARE_COMPLETE : COLLECTION_PATTERN_COMMON_COMPLETE;
            }
            _fishCollection[indexOfPattern] = patternCollectionBeforeRegister | ((uint)1 << indexOfColour);
            bool haveEmptyCollectionAfterRegister = HaveEmptyCollection(indexOfPattern, rare, _fishCollection);
            if (haveEmptyCollectionBeforeRegister && !haveEmptyCollectionAfterRegister)
            {
                collectionValueBeforeRegister = rare ? COLLECTION_FIRST_FOR_PATTERN_RARE : COLLECTION_FIRST_FOR_PATTERN_COMMON;
            }

            if (indexOfPattern == 0 && !rare)
            {
                int numberOfUnlockedCollectorsAfter = Common.NumberOfSetBits(_fishCollection[indexOfPattern]);
                if (numberOfUnlockedCollectorsAfter == 2 && numberOfUnlockedCollectorsBefore == 1)
                {
                    GameClass.Obj.AnalyticsTrackFTUE("fid0_first_hatch", null, GameClass.Obj.ServerTimeNow - GameClass.Obj.GameData.UserCreatedTime);
                    collectionValueBeforeRegister = COLLECTION_FIRST_HATCH_INTO_COLLECTION;
                }
            }
        }
        return collectionValueBeforeRegister;
    }




    public void RegisterDragonInCollection(GeneticsClass inGenetics)
    {
        if (_dragonCollection != null)
        {
            bool rare    = inGenetics.ColourSpotIndex >= 4;
            Int32 indexOfPattern  = inGenetics.SkinPatternIndex;

            bool hadCompletedCollection = HaveCompletedCollection(indexOfPattern, rare, _dragonCollection);
            uint patternCollection = (_dragonCollection != null && _dragonCollection.Length > indexOfPattern) ? _dragonCollection[indexOfPattern] : 0;
            Int32 indexOfColour = inGenetics.ColourBaseIndex * (GeneticsClass.SPOT_COLOURS.Length) + inGenetics.ColourSpotIndex;

            _dragonCollection[indexOfPattern] = patternCollection | ((uint)1 << indexOfColour);
            
            bool nowHasCompletedCollection = HaveCompletedCollection(indexOfPattern, rare, _dragonCollection);

            if ( nowHasCompletedCollection && !hadCompletedCollection )
            {
                GiveRewards( "dragon" + (rare ? "Rare" : "Common") + Common.ZeroPad( indexOfPattern, 2 ) );
                if ( DragonCollectionsRecentlyCompleted.IndexOf( (indexOfPattern * 2 + (rare ? 1 : 0) ) ) < 0)
                {
                    DragonCollectionsRecentlyCompleted.Add( indexOfPattern * 2 + (rare ? 1 : 0) );
                }
            }
        }
    }




    public Boolean HaveFishInCollection( GeneticsClass inGenetics )
    {
        if (_fishCollection != null)
        {
            Int32 indexOfPattern  = inGenetics.SkinPatternIndex;
            UInt32 patternCollection = _fishCollection[indexOfPattern];
            Int32 indexOfColour = inGenetics.ColourBaseIndex * (GeneticsClass.SPOT_COLOURS.Length) + inGenetics.ColourSpotIndex;
            UInt32 colourMask = (uint)1 << indexOfColour;

            return (( patternCollection & colourMask ) != 0);
        }
        return false;
    }




    public Boolean WillCompleteCollectionWithFish( GeneticsClass inGenetics )
    {
        bool    rare    = inGenetics.ColourSpotIndex >= 4;
        Int32   indexOfPattern  = inGenetics.SkinPatternIndex;
        uint    patternCollection = (_fishCollection != null && _fishCollection.Length > indexOfPattern) ? _fishCollection[indexOfPattern] : 0;
        bool    hadCompletedCollection = HaveCompletedCollectionMask( patternCollection, rare );
        Int32   indexOfColour = inGenetics.ColourBaseIndex * (GeneticsClass.SPOT_COLOURS.Length) + inGenetics.ColourSpotIndex;
        bool    nowHasCompletedCollection = HaveCompletedCollectionMask( patternCollection | (uint)1 << indexOfColour, rare );

        return ( !hadCompletedCollection && nowHasCompletedCollection );
    }




    public bool HaveCompletedCollection(int inPatternIndex, Boolean inRare, uint[] inCollection)
    {
        if ( inCollection != null && inCollection.Length > inPatternIndex )
        {
            uint patternCollection = inCollection[inPatternIndex];
            return HaveCompletedCollectionMask(patternCollection, inRare);
        }
        return false;
    }




    public bool HaveCompletedCollectionMask(uint mask, bool inRare)
    {
        if ( inRare )
        {
            uint bitmask = 252645135u << 4;

            return (mask & bitmask) == bitmask;
        }
        else
        {
            //
            // NOTE:    Why 252645135?
            //          In hex, this number is 0x0F0F0F0F, AKA a four by four grid of 1 bits in 0 byte floor positions.
            //
            uint bitmask = 252645135u;

            return (mask & bitmask) == bitmask;
        }
    }




    public bool HaveEmptyCollection(int inPatternIndex, Boolean inRare, uint[] inCollection)
    {
        if ( inCollection != null && inCollection.Length > inPatternIndex )
        {
            uint patternCollection = inCollection[inPatternIndex];
            uint rareBitmask = 252645135u << 4;
            uint commonBitmask = 252645135u;
            return (inRare && (patternCollection & rareBitmask) == 0) ||
                   (!inRare && (patternCollection & commonBitmask) == 0);
        }
        return true;
    }




    public bool AddFishToSlots(GeneticsClass inFish)
    {
        if (_fishList.Count < _fishSlotCount)
        {
            _fishList.Add(inFish);
            return true;
        }

        return false;
    }




    public void RemoveFishFromSlots(GeneticsClass inFish)
    {
        for (int i = 0; i < _fishList.Count; i++)
        {
            if (ReferenceEquals(_fishList[i], inFish))
            {
                _fishList.RemoveAt(i);
                break;
            }
        }
    }




    public GeneticsClass GetFish( int inFishId )
    {
        for (int i = 0; i < _fishList.Count; i++)
        {
            if ( _fishList[i].Fid == inFishId )
            {
                return _fishList[i];
            }
        }

        return null;
    }




    public GeneticsClass GetLastPlayedFish( GeneticsClass inFishToSkip = null )
    {
        if ( _fishList == null)
        {
            return null;
        }

        GeneticsClass lastPlayedFish = null;
        UInt32 lastPlayedFishTimestamp = 0;

        for (int i = 0; i < _fishList.Count; i++)
        {
            GeneticsClass aFish = _fishList[i];
            if ( aFish != inFishToSkip && aFish.LastClientUpdate >= lastPlayedFishTimestamp)
            {
                lastPlayedFish = aFish;
                lastPlayedFishTimestamp = aFish.LastClientUpdate;
            }
        }

        return lastPlayedFish;
    }




    public void UpdateCurrentFishIfNone()
    {
        if ( CurrentPondFish == null )
        {
            CurrentPondFish = GetLastPlayedFish();
        }
    }




    public List<GeneticsClass> FishList { get { return _fishList; } }

    public List<EggDataClass> EggList
    {
        get { return _eggList; }
    }

    public EggDataClass GetEgg(Int32 inEggId)
    {
        if (_eggList != null)
        {
            for (Int32 i = _eggList.Count - 1; i >= 0; i--)
            {
                EggDataClass eggData = _eggList[i];
                if (eggData != null && eggData.Egid == inEggId)
                {
                    return eggData;
                }
            }
        }

        return null;
    }

    public void AddEggToList(EggDataClass inEggData)
    {
        _eggList.Add(inEggData);
		
		UpdateNextEggReadyTimer();
    }

    public void DeleteEgg(Int32 inEggId)
    {
        for (Int32 i = _eggList.Count - 1; i >= 0; i--)
        {
            EggDataClass eggData = _eggList[i];
            if (eggData != null && eggData.Egid == inEggId)
            {
                _eggList.RemoveAt(i);
                eggData = null;
				
				UpdateNextEggReadyTimer();
				GameClass.Obj.UpdateLocalNotifications();
				
                break;
            }
        }
    }

    public EggDataClass NewEgg
    {
        get { return _newEgg; }
        set { _newEgg = value; }
    }

    public InboxClass Inbox { get { return _inbox; } }

    public void AddSession(PondSessionClass inSession)
    {
        if (inSession != null && _sessionQueue != null)
        {
			if ( inSession.clientStart < _lastClientStart || (inSession.clientStart == _lastClientStart && inSession.StartTimeInMilliseconds < _lastSessionEnd) )
			{
				GameClass.HandleError ("[AddSession] Session time error. inSession.clientStart: " + inSession.clientStart + ", _lastClientStart: " + _lastClientStart + ", inSession.StartTimeInMilliseconds: " + inSession.StartTimeInMilliseconds + ", _lastSessionEnd: " + _lastSessionEnd, false);
				return;
			}
			
			_lastClientStart = inSession.clientStart;
			_lastSessionEnd = inSession.EndTimeInMilliseconds;
            _sessionQueue.Add(inSession);
        }
    }

    public List<PondSessionClass> SessionQueue
    {
        get { return _sessionQueue; }
    }

    public List<PondSessionClass> SentSessionQueue
    {
        get { return _sentSessionQueue; }
        set { _sentSessionQueue = value; }
    }

    public PondSessionClass GetSession(List<PondSessionClass> inQueue, string inSessionId)
    {
        for (Int32 i = inQueue.Count - 1; i >= 0; i--)
        {
            PondSessionClass anSession = inQueue[i];
            if (inSessionId == anSession.SessionId)
            {
                return anSession;
            }
        }

        return null;
    }

    public PondSessionClass ExistingOpenSession
    {
        get
        {
            PondSessionClass result = null;

            if (_sessionQueue != null && _sessionQueue.Count > 0)
            {
                PondSessionClass lastSession = _sessionQueue[_sessionQueue.Count - 1];
                if (!lastSession.IsCompleted)
                {
                    result = lastSession;
                }
            }
            
            if (result == null)
            {
                GeneticsClass fish = this.CurrentPondFish;
                if (fish != null && fish.Session != null && !fish.Session.IsCompleted)
                {
                    result = fish.Session;
                }
            }
            
            return result;
        }
    }

    public PondSessionClass CurrentSession
    {
        get
        {
            PondSessionClass existingOpenSession = this.ExistingOpenSession;
            if (existingOpenSession == null)
            {
                PondSessionClass sessionToAdd = new PondSessionClass(null);
                AddSession(sessionToAdd);
                existingOpenSession = sessionToAdd;
            }

            return existingOpenSession;
        }
    }

    public void CloseLatestSession()
    {
        PondSessionClass existingOpenSession = this.ExistingOpenSession;
        if (existingOpenSession != null && !existingOpenSession.IsCompleted)
        {
            existingOpenSession.Stop();
			_lastSessionEnd = existingOpenSession.EndTimeInMilliseconds;
        }
    }

    public UserProfileClass PlayerProfile
    {
        get { return _playerProfile; }
    }

    public List<UserProfileClass> FriendsProfiles
    {
        get { return _friendsProfiles; }
    }

    public void SavePlayerSocialData( String inName, String inPlatformId, String inPictureUrl )
    {
        _playerProfile.Name         = inName;
        _playerProfile.PlatformId   = inPlatformId;
        _playerProfile.PictureUrl   = inPictureUrl;
    }

    private void SaveSocialData( UserProfileClass inProfile, UserProfileClass inData )
    {
        if ( inProfile != null )
        {
            if ( inData != null )
            {
                inProfile.Name          = inData.Name;
                inProfile.PlatformId    = inData.PlatformId;
                inProfile.PictureUrl    = inData.PictureUrl;
            }
        }
    }

    public void SaveFriendData(String inFriendUid, String inFriendSocialPlatformID)
    {
		UserProfileClass friendProfile = GetFriend(inFriendUid);

        if ( friendProfile == null )
        {
            friendProfile           = new UserProfileClass();
            friendProfile.Uid       = inFriendUid;
            friendProfile.PlatformId= inFriendSocialPlatformID;
    		_friendsProfiles.Add( friendProfile );
        }

        if ( FacebookClass.Obj.FriendsSocialDataList != null && FacebookClass.Obj.FriendsPlatformUids != null )
        {
            int indexOfSocialData = FacebookClass.Obj.FriendsPlatformUids.IndexOf( inFriendSocialPlatformID );
            if ( indexOfSocialData > -1 )
            {
                SaveSocialData( friendProfile, FacebookClass.Obj.FriendsSocialDataList[indexOfSocialData] );
            }
        }

        if ( EVENT_FRIEND_DATA_UPDATED != null )
        {
            EVENT_FRIEND_DATA_UPDATED( new FriendDataEventArgs( inFriendSocialPlatformID, friendProfile ) );
        }
    }

    public void DispatchFriendNotPlayerEvent( string inFriendFbId )
    {
        if ( EVENT_FRIEND_NOT_PLAYER != null )
        {
            EVENT_FRIEND_NOT_PLAYER( new FriendDataEventArgs( inFriendFbId, null ) );
        }
    }

    public void RemoveFriendDataByUid( string inFriendUid )
    {
        for (int i = _friendsProfiles.Count - 1; i >= 0; --i)
        {
            UserProfileClass cur = _friendsProfiles[i];
            if (cur.Uid == inFriendUid)
            {
                _friendsProfiles.Remove(cur);
                if (EVENT_FRIEND_DATA_REMOVED != null)
                {
                    EVENT_FRIEND_DATA_REMOVED(new FriendDataEventArgs(cur.PlatformId, cur));
                }
                break;
            }
        }
    }

    public UserProfileClass GetFriend(String inFriendUid)
    {
        for (int i = 0; i < _friendsProfiles.Count; ++i)
        {
            UserProfileClass cur = _friendsProfiles[i];
            if (cur.Uid == inFriendUid)
            {
                return cur;
            }
        }
        return null;
    }

    public Single GetAchievementProgress( Int32 inAchievement )
    {
        return (_achievements >> inAchievement) & 1;
    }

    public void TryAwardGameStartDataAchievements()
    {
        if ( _gameStartDataAchievements != 0 )
        {
            AddNewlyUnlockedAchievements( _gameStartDataAchievements, false );
            _gameStartDataAchievements = 0;
        }
    }

    public void AddNewlyUnlockedAchievements( Int32 inNewlyUnlockedAchievements, Boolean inGiveRewards = true )
    {
        _achievements |= inNewlyUnlockedAchievements;
        _achievementsRecentlyUnlocked |= inNewlyUnlockedAchievements;

        JSONArray achievements = GameClass.Obj.GameServicesData["achievements"].AsArray;

        Int32 currentAchievementIndex = 0;

        while ( inNewlyUnlockedAchievements != 0 )
        {
            if ( ( inNewlyUnlockedAchievements & 1 ) != 0 )
            {
                JSONNode currentAchievement = achievements[currentAchievementIndex];

                if ( inGiveRewards )
                {
                    GiveRewards( currentAchievement["rewards"].Value );
                }

                InfoPanelNewAchievementClass infoPanel = PrefabInstantiator.Obj.MakeInfoPanel().AddComponent<InfoPanelNewAchievementClass>();
                infoPanel.Initialise( currentAchievementIndex, currentAchievement );

                if (GameServicesClass.Authenticated)
                {
                    UpdateAchievementToSocialPlatform(currentAchievement, 1.0f);
                }
            }

            inNewlyUnlockedAchievements = (Int32)( unchecked( (UInt32)inNewlyUnlockedAchievements ) >> 1 );
            ++currentAchievementIndex;
        }
    }

    public Int32 GetAchievementsRecentlyUnlocked()
    {
        return _achievementsRecentlyUnlocked;
    }

    public void ResetAchievementsRecentlyUnlocked()
    {
        _achievementsRecentlyUnlocked = 0;
    }

    public void UpdateAchievementToSocialPlatform( JSONNode inAchievementData, Single inAchievementProgress )
    {
        if (GameServicesClass.Authenticated)
        {
        	String googlePlayId = null;
        	
#if UNITY_ANDROID
        	googlePlayId = inAchievementData["googlePlayGamesID"].Value;
#endif

            if ( ! String.IsNullOrEmpty( googlePlayId ) )
            {
                if (inAchievementProgress == 1.0f)
                {
                    GameServicesClass.UnlockAchievement( googlePlayId );
                }
                else
                {
                    GameServicesClass.UpdateAchievementProgress( googlePlayId, inAchievementProgress );
                }
            }
        }
    }
    
    public void SynchroniseAchievementsToSocialPlatform()
    {
        if (GameServicesClass.Authenticated && GameClass.Obj.GameServicesData != null)
        {
            JSONArray achievementsData = GameClass.Obj.GameServicesData["achievements"].AsArray;

            if (achievementsData != null)
            {
                for (Int32 i = 0, l = achievementsData.Count; i < l; ++i)
                {
                    if (GetAchievementProgress(i) == 1.0f)
                    {
                        JSONNode currentAchievement = achievementsData[i];
                        UpdateAchievementToSocialPlatform(currentAchievement, 1.0f);
                    }
                }
            }
        }
    }

    public void UpdateLeaderboardScore( String inLeaderboardName, Single inNewScore )
    {
        if (GameServicesClass.Authenticated)
        {
            UpdateLeaderboardScoreToSocialPlatform( inLeaderboardName, inNewScore );
        }
    }

    public JSONNode GetGameServicesLeaderboardData( String inLeaderboardName )
    {
        if ( GameClass.Obj.GameServicesData != null )
        {
            JSONNode leaderboards = GameClass.Obj.GameServicesData["leaderboards"];
            if ( leaderboards != null )
            {
                return leaderboards[inLeaderboardName];
            }
        }
        return null;
    }

    public void UpdateLeaderboardScoreToSocialPlatform( String inLeaderboardName, Single inLeaderboardScore )
    {
        JSONNode leaderBoardData = GetGameServicesLeaderboardData( inLeaderboardName );
        if (GameServicesClass.Authenticated && leaderBoardData != null)
        {
            String googlePlayId = null;
#if UNITY_ANDROID
            googlePlayId = leaderBoardData["googlePlayGamesID"].Value;
#endif

            if ( googlePlayId != null )
            {
                GameServicesClass.UpdateLeaderboardScore( googlePlayId, inLeaderboardScore );
            }
        }
    }

    public void SynchroniseLeaderboardsToSocialPlatform()
    {
        if (GameServicesClass.Authenticated)
        {
            UpdateLeaderboardScore( LEADERBOARD_DRAGON_POINTS, DragonPoints );
        }
    }

    public void SetFlag(Boolean inValue, Int32 inFlag)
    {
        if (inValue != ((_flags & inFlag) == 0 ? false : true))
        {
            if (inValue == true)
            {
                _flags |= (int)inFlag;
            }
            else
            {
                _flags &= ~(int)inFlag;
            }

            CurrentSession.AddAction("SET_USER_FLAGS|" + _flags);
        }
    }

    public int PreferenceFlags
    {
        get { return _flags; }
    }

    public URLVariables PendingData
    {
        set { _pendingData = value; }
    }

    public Boolean HasPendingData
    {
        get { return (!(_pendingData == null)); }
    }

    public void LoadPendingData()
    {
        Load(_pendingData);
        _pendingData = null;
    }

    public Int32 NumberOfReadyEggs()
    {
        Int32 readyCount = 0;

        if (_eggList != null)
        {
            for (Int32 i = _eggList.Count - 1; i >= 0; i--)
            {
                EggDataClass egg = _eggList[i];
                if (egg != null && egg.PercentageOfIncubationComplete >= 1.0)
                {
                    readyCount++;
                }
            }
        }

        return readyCount;
    }
	
	private void UpdateNextEggReadyTimer()
	{
		Int32 nextEggIdToBeReady = -1;
		EggDataClass nextEggToBeReady = null;
		
		if (_eggList != null)
		{
			for (Int32 i = _eggList.Count-1; i >= 0; i--)
			{
				EggDataClass egg = _eggList[i];
				Int32 clientSecondsRemainingUntilHatch = egg != null?((EggDataClass)egg).ClientSecondsRemainingUntilHatch:-1;
				
				if (clientSecondsRemainingUntilHatch > 0 && (clientSecondsRemainingUntilHatch < nextEggIdToBeReady || nextEggToBeReady == null))
				{
					nextEggIdToBeReady = clientSecondsRemainingUntilHatch;
					nextEggToBeReady = egg;
				}
			}
		}
		
		if (nextEggToBeReady != null)
		{
			if (_nextEggReadyTimer != null)
			{
				CoroutineUtility.StopPreviousCoroutine(_nextEggReadyTimer);
			}
			
			_nextEggReadyTimer = CoroutineUtility.DelayCall(nextEggIdToBeReady, this.OnNextEggReadyTimerHandler);
			
			_nextEggIdToBeReady = nextEggToBeReady.Egid;
		}
		else
		{
			_nextEggIdToBeReady = -1;
		}
		
		GameClass.Obj.UpdateLocalNotifications();
	}
	
	private void OnNextEggReadyTimerHandler()
	{
		if (_nextEggIdToBeReady >= 0 && EVENT_EGG_READY != null)
		{
			EVENT_EGG_READY(this, EventArgs.Empty);
		}
		
		UpdateNextEggReadyTimer();
	}

	public Int32 NextEggIdToBeReady
	{
		get
		{
			return _nextEggIdToBeReady;
		}
	}

    public JSONClass GetRewardsData( String inRewardType )
    {
        JSONClass rewardsData   = GameClass.Obj.PondData["rewards"].AsObject;
        JSONClass specificData  = null;

        if ( rewardsData.ContainsKey( inRewardType ) )
        {
            specificData = rewardsData[inRewardType].AsObject;
        }
        else
        {
            if ( inRewardType.IndexOf( "patternRare" ) == 0 )
            {
                specificData = rewardsData["patternRareDefault"].AsObject;
            }
            else if ( inRewardType.IndexOf( "patternCommon" ) == 0 )
            {
                specificData = rewardsData["patternCommonDefault"].AsObject;
            }
            else if ( inRewardType.IndexOf( "pattern" ) == 0 )
            {
                specificData = rewardsData["patternDefault"].AsObject;
            }
            else if ( inRewardType.IndexOf( "dragonRare" ) == 0 )
            {
                specificData = rewardsData["dragonRareDefault"].AsObject;
            }
            else if ( inRewardType.IndexOf( "dragonCommon" ) == 0 )
            {
                specificData = rewardsData["dragonCommonDefault"].AsObject;
            }
            else if ( inRewardType.IndexOf( "dragon" ) == 0 )
            {
                specificData = rewardsData["dragonDefault"].AsObject;
            }
        }

        return specificData;
    }

    public void GiveRewards( String inRewardType )
    {
        JSONClass inRewards = GetRewardsData( inRewardType );

        if ( inRewards != null )
        {
            if ( inRewards.ContainsKey( "pearls" ) )
            {
                PremiumCurrency += inRewards["pearls"].AsInt;
            }

            if ( inRewards.ContainsKey( "d_points" ) )
            {
                Int32 oldDragonPoints = DragonPoints;

                DragonPoints += inRewards["d_points"].AsInt;

                Int32 newDragonPoints = DragonPoints;

                JSONArray  collectorsKoi  = GameClass.Obj.PondData["collectorsKoi"].AsArray;
                for ( Int32 i = 0; i < collectorsKoi.Count; ++i )
                {
                    Int32   collectorsKoiDragonPoints = collectorsKoi[i]["d_points"].AsInt;

                    if ( oldDragonPoints < collectorsKoiDragonPoints &&
                         newDragonPoints >= collectorsKoiDragonPoints )
                    {
                        Int32   patternIndex = collectorsKoi[i]["pattern"].AsInt;
                        uint[]  collection = GameClass.Obj.GameData.FishCollection;

                        if ( collection[patternIndex] == 0 )
                        {
                            CollectorsPatternIndexRecentlyUnlocked.Add( patternIndex );
                        }
                    }
                }
            }
        }
    }

    public Boolean NewGift
    {
        get { return _newGift; }
        set { _newGift = value; }
    }

    public Int32 SecondsSinceLastAskPlayerRateUsTime
    {
        get
        {
            Int32 nowUnixTimestamp          = Common.ConvertToUnixTimestampInt( DateTime.UtcNow );
            return nowUnixTimestamp - _lastAskPlayerRateUsTime;
        }
    }

    public void SetNowAsLastAskPlayerRateUsTime()
    {
        _lastAskPlayerRateUsTime = Common.ConvertToUnixTimestampInt( DateTime.UtcNow );
    }

    public Int32 UserCreatedTime
    {
        get
        {
            return _userCreatedTime;
        }
    }

    public Boolean SpecialOffersSeen
    {
        get
        {
            return _specialOffersSeen;
        }
        set
        {
            _specialOffersSeen = value;
        }
    }

    public Boolean SpecialOffersRedDotVisible
    {
        get
        {
            return _specialOffersExist && !_specialOffersSeen;
        }
    }

    public void PrepareOnStartGame()
    {
        ValidateSpecialOfferSeenOnGameStart();
    }

    public void StorePurchaseSuccessful()
    {
        ValidateSpecialOfferSeenOnGameStart();
    }

    private void ValidateSpecialOfferSeenOnGameStart()
    {
        Boolean specialOffersExist = false;

        JSONNode itemData = GameClass.Obj.GetItemDataPearls();

        for (int iItem = 0; iItem < itemData.Count && !specialOffersExist; iItem++)
        {
            for (int iOffer = 0; iOffer < itemData[iItem].Count; iOffer++)
            {
                JSONNode item = itemData[iItem][iOffer];
                if (GameShopClass.IsSpecialOfferItem(item))
                {
                    Boolean productAvailable = GameShopClass.CheckSpecialOfferProductValid(item);

                    if ( productAvailable )
                    {
                        specialOffersExist = true;
                        break;
                    }
                }
            }
        }

        _specialOffersExist = specialOffersExist;
    }

    public Boolean WantToWatchAnotherVideoAd
    {
        get { return _wantToWatchAnotherVideoAd; }
        set { _wantToWatchAnotherVideoAd = value; }
    }

    private Boolean _wantToWatchAnotherVideoAd = true;

    public String ServerFacebookUid
    {
        get { return _facebookUid; }
        set { if ( !String.IsNullOrEmpty(value) ) { _facebookUid = value; } }
    }

    public String ServerGameServicesUid
    {
        get { return _gameServicesUid; }
        set { if ( !String.IsNullOrEmpty(value) ) { _gameServicesUid = value; } }
    }

    public String DailyRewards
    {
        get { return _dailyRewardString; }
    }

    public const String LEADERBOARD_DRAGON_POINTS = "dragonPoints";
}
