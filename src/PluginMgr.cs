/*
 * Connects the game to its outside services. It uses Unity Ads for full-screen and rewarded
 * videos, PlayFab for login and server time, the VoxelBusters plugin for local notifications and a
 * cloud key-value store, and Unity Analytics for events. Gold and items are kept locally as two
 * totals that only grow (got and used), and the balance is their difference; each Add or Use call
 * writes the local store, then pushes that one category to the cloud. PlayFab server time drives
 * the eight-slot daily reward cycle held in _rewardDate. Cloud work follows a fixed order:
 * InitNPCloud, then NPCloudInitCallback reads the FirstSet marker, then CheckCloudState starts a
 * full upload or a merge, and only after that does EnableCloudSync let writes through.
 */
using GoogleMobileAds.Api;
using PlayFab;
using PlayFab.ClientModels;
using SIS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using VoxelBusters.NativePlugins;

/// <summary>
/// All service state lives in this one component; other code reaches it through Instance, and Start
/// runs the setup chain.
/// </summary>
public class PluginMgr : Singleton<PluginMgr>
{
    //기본
    private bool _isLoaded;

    //Ads
    private AdState _interstilialState;
    /// <summary>
    /// Both ad state fields are written by the AdMob event handlers, InitPluginMgr and
    /// AdMobDeleteInterstitial; the Unity Ads paths below do not touch them.
    /// </summary>
    private AdState _rewardState;

    /// <summary>
    /// Hides the base Instance so callers get a typed PluginMgr. The as-cast yields null if the
    /// shared mInstance holds another type, and the setter replaces the instance for every caller.
    /// </summary>
    public static new PluginMgr Instance
    {
        get { return mInstance as PluginMgr; }
        set => mInstance = value;
    }
    //Playfab
    private bool _loginComplete;
    /// <summary>
    /// Holds the server login time and today's reward index. PFGetTimeResult fills it, and
    /// CheckDailyLogin reports no reward until getTimeComplete is true.
    /// </summary>
    private LoginDateTimeInfo _loginDateTimeInfo;
    //Admob
    private InterstitialAd _adMobInterstitial;
    /// <summary>
    /// Assigned only by AdMobRewardBasedVideoInit, from the plugin's shared RewardBasedVideoAd
    /// instance.
    /// </summary>
    private RewardBasedVideoAd _adMobRewardBasedVideo;
    //Cloud
    private CloudInitState _cloudInitState;
    /// <summary>
    /// Stays false until a merge or full upload starts; it gates every cloud write.
    /// </summary>
    private bool _cloudUploadPossible;
    /// <summary>
    /// Copy of the cloud FirstSet marker, read in NPCloudInitCallback. The checks treat 333 as "the
    /// cloud has been written before" and 0 as "never written"; SaveNPCloudData writes 333 the
    /// first time it saves while the value is 0.
    /// </summary>
    private long _firstSet;
    /// <summary>
    /// The struct is held by value in a field, so its members are changed in place through
    /// _loginDateTimeInfo and never through a copy.
    /// </summary>
    public struct LoginDateTimeInfo
    {
        public bool getTimeComplete;
        public SInt todayIdx;
        public System.DateTime loginDate;

        /// <summary>
        /// A todayIdx of -1 means no reward day is pending, the same value CheckDailyLogin and
        /// SetTodayRewardGot set after a claim or when no day can be judged.
        /// </summary>
        public void Init()
        {
            getTimeComplete = false;
            todayIdx.SetValue(-1);
        }
    }

    /// <summary>
    /// Summary of what the cloud holds. CreateCloudDataInfo rebuilds it after init and after each
    /// sync, and GetCurrentCloudDataInfo hands it out by value.
    /// </summary>
    public struct CloudDataInfo
    {
        public int lastLevel;
        public int starCount;
        public int survivalBest;
        public int gold;
        public void InitInfo()
        {
            lastLevel = 0;
            starCount = 0;
            survivalBest = 0;
            gold = 0;
        }
    }
    public enum AdServiceType
    {
        ADMob,
        UnityAds
    }

    public enum AdState
    {
        Null,
        RequestLoad,
        Loaded,
        Failed,
        Show,
        Rewarded,
        End
    }

    public enum CloudInitState
    {
        None,
        RequestInit,
        InitSuccess,
        InitFailed
    }

    public enum IDType
    {
        AppID,
        FullScreen,
        Reward
    }
    /// <summary>
    /// Listeners are combined into the multicast fields below, and the ad handlers invoke those
    /// fields directly.
    /// </summary>
    public delegate void NoticeAdClose();
    public delegate void NoticeAdRewarded();

    /// <summary>
    /// NPCloudInitCallback calls these listeners only on success, so they always receive true.
    /// </summary>
    public delegate void NoticeCloudResult(bool sucess);
    /// <summary>
    /// Order matters: NPCloudSaveAllData loops from LastClearLevel up to End, so
    /// StoryLevelClearInfo must stay first and End last. A new category placed between them is
    /// uploaded by a full save automatically.
    /// </summary>
    public enum SaveCloudType
    {
        StoryLevelClearInfo,
        LastClearLevel,
        SurvivalRecord,
        Option,
        Skin,
        RewardState,
        GoldGot,
        GoldUse,
        ItemGot,
        ItemUse,

        End
    }
    /// <summary>
    /// Five-slot buffer created by InitNPCloud and reused for every level upload;
    /// SaveNPCloudDataStoryLevelClearInfo overwrites it on each call.
    /// </summary>
    public List<int> _levelClearInfoList;
    /// <summary>
    /// InitNPCloud zeroes this summary first, and CreateCloudDataInfo fills it.
    /// </summary>
    private CloudDataInfo _currentCloudDataInfo;

    public enum UseGoldType
    {
        Item,
        Skin,
        Continue

    }

    /// <summary>
    /// Local store keys for gold. Gold is kept as two separate counters that only grow, and the
    /// balance is got minus used.
    /// </summary>
    private const string _ggKey = "ggKey";
    private const string _ugkey = "ugKey";
    /// <summary>
    /// These format keys take an item or level index, giving one store entry per item or level for
    /// each counter.
    /// </summary>
    private const string _gicKey = "gic_{0}";
    private const string _uicKey = "uic_{0}";
    private const string _easyStar = "eStarRC_{0}";
    private const string _hardStar = "hStarRC_{0}";

    /// <summary>
    /// Takes a day index from 0 to 7, one entry per slot of _rewardDate.
    /// </summary>
    private const string _dailyRewardStateKey = "drs_{0}";
    /// <summary>
    /// Shared by every local key builder. Each builder clears it first and returns a new string, so
    /// a returned key stays valid after the next call.
    /// </summary>
    private StringBuilder _goldRewardKeyTextBuilder = new StringBuilder();

    private NoticeAdClose _NoticeAdClose;
    private NoticeAdRewarded _NoticeAdRewarded;
    /// <summary>
    /// Last key list reported by the external-change event; it is only stored.
    /// </summary>
    private string[] _externallyChangedKeys;
    private NoticeCloudResult _NoticeCloudInitResult;
    private StringBuilder _cloudKeyTextBuilder = new StringBuilder();
    /// <summary>
    /// One slot per day of the reward cycle. A date with Year 1 marks a day not yet claimed, and
    /// slot 0 holds the day the cycle began.
    /// </summary>
    private DateTime[] _rewardDate = new DateTime[8];
    /// <summary>
    /// Time.time of the last full-screen ad shown. It stays -1 until the first one, which lets
    /// UnityFullScreenAdsReady skip the cooldown.
    /// </summary>
    private float _unityAdShowTime = -1;

    /// <summary>
    /// Clears the ad states and listener lists, then sets up AdMob and the login info. Later calls
    /// do nothing, so listeners added after the first call are not wiped.
    /// </summary>
    public void InitPluginMgr()
    {
        if (_isLoaded == false)
        {
            _interstilialState = AdState.Null;
            _rewardState = AdState.Null;
            _NoticeAdClose = null;
            _NoticeAdRewarded = null;
            InitAdmob();
            _loginDateTimeInfo.Init();
            _isLoaded = true;
        }
    }

    /// <summary>
    /// Runs when the component starts: Firebase setup, then plugin state init, then Unity Ads init
    /// with the game id from GetID.
    /// </summary>
    private void Start()
    {
        InitFirebase();
        InitPluginMgr();
        InitUnityAds();
    }

    private void Update()
    {

    }

    public void InitFirebase()
    {
    }

    /// <summary>
    /// Builds a notification that fires _fireAfterSec seconds after the device's local time. The
    /// same text serves as the body and as the iOS action label.
    /// </summary>
    CrossPlatformNotification CreateNotification(string text, long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
    {
        System.Collections.IDictionary _userInfo = new Dictionary<string, string>() { { "data", "add what is required" } };
        var _iOSSpecificProperties = new CrossPlatformNotification.iOSSpecificProperties
        {
            HasAction = true,
            AlertAction = text,
        };
        var _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties
        {
            ContentTitle = @"Last Arrows",
            TickerText = @"ticker ticks over here"
        };

        return new CrossPlatformNotification()
        {
            AlertBody = text,
            FireDate = DateTime.Now.AddSeconds(_fireAfterSec),
            RepeatInterval = _repeatInterval,
            UserInfo = _userInfo,
            iOSProperties = _iOSSpecificProperties,
            AndroidProperties = _androidProperties
        };
    }

    /// <summary>
    /// The body text is looked up by one fixed localized string id, so textIdx does not change the
    /// message; sec is the delay from now.
    /// </summary>
    public void AddLocalNoti(int textIdx, int sec)
    {
        string text = DataMgr.Instance._multiLangMgr.GetString(30086);

        // Define push notification parameters
        CrossPlatformNotification _notification = CreateNotification(
            text: text,
            _fireAfterSec: sec,
            _repeatInterval: eNotificationRepeatInterval.NONE);

        // Schedule
        NPBinding.NotificationService.ScheduleLocalNotification(_notification);
    }
    /// <summary>
    /// Cancels notifications that are still scheduled; ClearRecievedNoti below clears ones already
    /// delivered.
    /// </summary>
    public void DeleteAllLocalNoti()
    {
        NPBinding.NotificationService.CancelAllLocalNotification();
    }

    public void ClearRecievedNoti() 
    {
        NPBinding.NotificationService.ClearNotifications();
    }
    /// <summary>
    /// Cancels everything scheduled, then queues one reminder for each remaining day of the cycle,
    /// plus two later ones. With todayIdx 0 and eight slots, days 1 to 7 each get a reminder, idx
    /// ends at 8, and two more follow at day 15 and day 29. With todayIdx 3 the reminders fall on
    /// days 1 to 4, 12 and 26.
    /// </summary>
    public void SetDailyRewardNoti(int todayIdx)
    {
        // Seconds in one day: 86400.
        int daySec = 60 * 60 * 24;
        DeleteAllLocalNoti();
        int idx = 1;
        for (int i = todayIdx + 1; i < _rewardDate.Length; i++)
        {
            AddLocalNoti(0, idx * daySec);
            idx++; 
        }
        // The extra reminders come seven days after the last cycle reminder, then fourteen days
        // after that.
        idx += 7;
        AddLocalNoti(0, idx * daySec);
        idx += 14;
        AddLocalNoti(0, idx * daySec);
    }
    /// <summary>
    /// Starts a device login; the outcome lands in PFLoginCallback.
    /// </summary>
    public void InitPF()
    {
        SIS.PlayfabManager.GetInstance().LoginWithDevice(PFLoginCallback);
    }
    public string GetUserID()
    {
        return SIS.PlayfabManager.userId;
    }
    /// <summary>
    /// A successful login chains straight into PFGetTimeRequest, so server time is requested only
    /// after login. A failure leaves getTimeComplete as it was.
    /// </summary>
    public void PFLoginCallback(bool result)
    {
        if (result)
        {
            _loginComplete = true;
            PFGetTimeRequest();
        }
        else
        {
            _loginComplete = false;
        }
    }

    public bool GetLoginComplete()
    {
        return _loginComplete;
    }

    /// <summary>
    /// These two logging handlers match the PlayFab login result and error callback signatures.
    /// </summary>
    private void PFOnLoginSuccess(LoginResult result)
    {
        Debug.Log("Congratulations, you made your first successful API call!");
    }

    private void PFOnLoginFailure(PlayFabError error)
    {
        Debug.LogWarning("Something went wrong with your first API call.  :(");
        Debug.LogError("Here's some debug information:");
        Debug.LogError(error.GenerateErrorReport());
    }

    /// <summary>
    /// True once a server time has arrived; CheckDailyLogin depends on it.
    /// </summary>
    public bool ServerTimeCompleted()
    {
        return _loginDateTimeInfo.getTimeComplete;
    }

    /// <summary>
    /// Fills in a title id when none is set, because the client call needs one, then asks the
    /// server for its time.
    /// </summary>
    public void PFGetTimeRequest()
    {
        if (string.IsNullOrEmpty(PlayFabSettings.TitleId))
        {
            PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
        }

        GetTimeRequest request = new GetTimeRequest();
        PlayFabClientAPI.GetTime(request, PFGetTimeResult, PFGetTimeError);
    }

    /// <summary>
    /// Stores the server's time as the login date that the daily reward cycle is measured against.
    /// </summary>
    private void PFGetTimeResult(GetTimeResult result)
    {
        _loginDateTimeInfo.loginDate = result.Time;
        _loginDateTimeInfo.getTimeComplete = true;
    }

    /// <summary>
    /// A failed request clears the flag, so CheckDailyLogin reports no reward until a later request
    /// succeeds.
    /// </summary>
    private void PFGetTimeError(PlayFabError error)
    {
        _loginDateTimeInfo.getTimeComplete = false;
    }

    /// <summary>
    /// Maps a service and an id kind to the string passed to the ad SDK. For Unity Ads the
    /// full-screen and reward kinds return placement names. Any pair that matches no case falls
    /// through to the unexpected_platform string.
    /// </summary>
    public string GetID(AdServiceType serviceType, IDType idType)
    {
        if (serviceType == AdServiceType.ADMob)
        {
            switch (idType)
            {
                case IDType.AppID:
                    return "YOUR_ADMOB_APP_ID";
                case IDType.FullScreen:
                    return "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
                case IDType.Reward:
                    return "YOUR_ADMOB_REWARDED_UNIT_ID";
            }
        }
        else if (serviceType == AdServiceType.UnityAds)
        {
            switch (idType)
            {
                case IDType.AppID:
                    return "YOUR_UNITY_ADS_GAME_ID";
                case IDType.FullScreen:
                    return "video";
                case IDType.Reward:
                    return "rewardedVideo";
            }
        }

        return "unexpected_platform";
    }

    /// <summary>
    /// Listeners are combined with +=, so adding the same method twice makes it run twice, and each
    /// -= removes one copy.
    /// </summary>
    public void AddNoticeAdClose(NoticeAdClose func)
    {
        _NoticeAdClose += func;
    }

    public void DeleteNoticeAdClose(NoticeAdClose func)
    {
        _NoticeAdClose -= func;
    }

    public void AddNoticeAdRewarded(NoticeAdRewarded func)
    {
        _NoticeAdRewarded += func;
    }

    public void DeleteNoticeAdRewarded(NoticeAdRewarded func)
    {
        _NoticeAdRewarded -= func;
    }
    public void InitAdmob()
    {
    }

    /// <summary>
    /// Always false when the player has no-ads; otherwise the result comes from the Unity Ads
    /// full-screen check, which includes the cooldown.
    /// </summary>
    public bool InterstiltialReady()
    {
        if (DataMgr.Instance.NoAds())
            return false;

        if (UnityFullScreenAdsReady())
            return true;
        return false;
    }

    /// <summary>
    /// Reward videos ignore the no-ads setting and depend only on the Unity Ads reward placement
    /// being ready.
    /// </summary>
    public bool RewardAdsReady()
    {
        if (UnityReawrdAdsReady())
            return true;
        return false;
    }

    /// <summary>
    /// Zeroes the local gold totals and both item counters for every item type. The Set methods
    /// write only the local store, unlike AddGold or UseItem, so nothing goes to the cloud here.
    /// </summary>
    public void FirstSetGoldItem()
    {
        SetGotGold(0d);
        SetUseGold(0d);

        for(int i = 0; i < DataMgr.Instance.GetItemTypeCount(); i++)
        {
            SetGotItemCount(i, 0);
            SetUseItemCount(i, 0);
        }
    }

    /// <summary>
    /// Difficulty 0 picks the easy format and any other value the hard one; difficulty 1 and level
    /// 4 give hStarRC_4.
    /// </summary>
    public string GetGoldRewardKey(int difficulty, int levelIdx)
    {
        _goldRewardKeyTextBuilder.Remove(0, _goldRewardKeyTextBuilder.Length);

        if (difficulty == 0)
        {
            _goldRewardKeyTextBuilder.AppendFormat(_easyStar, levelIdx);
            return _goldRewardKeyTextBuilder.ToString();
        }
        else
        {
            _goldRewardKeyTextBuilder.AppendFormat(_hardStar,levelIdx); 
            return _goldRewardKeyTextBuilder.ToString();            
        }
    }

    /// <summary>
    /// Stores the star count that the gold reward was granted for; the merge treats the larger
    /// value as the newer one.
    /// </summary>
    public void SetStoryModeGoldRewardInfo(int difficulty, int levelIdx, int starCount)
    {
        string key = GetGoldRewardKey(difficulty, levelIdx);

        DBManager.SetPlayerDataValue(key, starCount);
    }

    public int GetStoryModeGoldRewardInfo(int difficulty, int levelIdx)
    {
        string key = GetGoldRewardKey(difficulty, levelIdx);

        return DBManager.GetPlayerData(key).AsInt;
    }

    /// <summary>
    /// Returns got minus used, truncated to int; with got 500 and used 200 it returns 300.
    /// </summary>
    public int GetGoldSum()
    {
        return (int)(DBManager.GetPlayerData(_ggKey).AsDouble - DBManager.GetPlayerData(_ugkey).AsDouble);
    }

    public double GetGotGold()
    {
        return DBManager.GetPlayerData(_ggKey).AsDouble;
    }

    public double GetUseGold()
    {
        return DBManager.GetPlayerData(_ugkey).AsDouble;
    }
    /// <summary>
    /// Adds in long so the sum itself cannot overflow. Returns true when adding addNum would push
    /// the balance past int.MaxValue.
    /// </summary>
    public bool GetGoldMax(int addNum)
    {
        long tepeNum = (long)GetGoldSum() + addNum;

        if (tepeNum > int.MaxValue)
            return true;
        else return false; 
    }

    /// <summary>
    /// The private setters write only the local store; MergeNPCloudData and FirstSetGoldItem use
    /// them so that no upload follows.
    /// </summary>
    private void SetGotGold(double num)
    {
        DBManager.SetPlayerDataValue(_ggKey, num);
    }

    private void SetUseGold(double num)
    {
        DBManager.SetPlayerDataValue(_ugkey, num);
    }

    /// <summary>
    /// Earning gold raises the got total, and the new total is then pushed to the cloud if sync is
    /// enabled.
    /// </summary>
    public void AddGold(int num)
    {
        DBManager.IncreasePlayerData(_ggKey, num);
        SaveNPCloudData(SaveCloudType.GoldGot);
    }

    /// <summary>
    /// Spending also raises a total, the used one. Both stored numbers only grow, which lets the
    /// merge keep the larger value on each side.
    /// </summary>
    public void UseGold(int num)
    {
        DBManager.IncreasePlayerData(_ugkey, num);
        SaveNPCloudData(SaveCloudType.GoldUse);
    }

    /// <summary>
    /// Item keys reuse the gold key builder; the returned string does not change on later calls.
    /// </summary>
    public string GetItemGotKeyString(int itemIdx)
    {
        _goldRewardKeyTextBuilder.Remove(0, _goldRewardKeyTextBuilder.Length);
        _goldRewardKeyTextBuilder.AppendFormat(_gicKey,itemIdx);
        return _goldRewardKeyTextBuilder.ToString();
    }

    public string GetItemUseKeyString(int itemIdx)
    {
        _goldRewardKeyTextBuilder.Remove(0, _goldRewardKeyTextBuilder.Length);
        _goldRewardKeyTextBuilder.AppendFormat(_uicKey, itemIdx);

        return _goldRewardKeyTextBuilder.ToString();
    }

    public int GetItemGotCount(int itemIdx)
    {
        string key = GetItemGotKeyString(itemIdx);

        return DBManager.GetPlayerData(key).AsInt;
    }

    public void SetGotItemCount(int itemIdx,int num)
    {
        string key = GetItemGotKeyString(itemIdx);
        DBManager.SetPlayerDataValue(key, num);
    }

    /// <summary>
    /// Raises the local got counter, then uploads the whole got list for every item type.
    /// </summary>
    public void AddItemCount(int itemIdx, int num)
    {
        string key = GetItemGotKeyString(itemIdx);
        DBManager.IncreasePlayerData(key, num);
        SaveNPCloudData(PluginMgr.SaveCloudType.ItemGot);
    }

    public int GetItemUseCount(int itemIdx)
    {
        string key = GetItemUseKeyString(itemIdx); 
        return DBManager.GetPlayerData(key).AsInt;
    }

    public void SetUseItemCount(int itemIdx, int num)
    {
        string key = GetItemUseKeyString(itemIdx);
        DBManager.SetPlayerDataValue(key, num);
    }
    /// <summary>
    /// Raises the local used counter, then uploads the whole used list for every item type.
    /// </summary>
    public void UseItem(int itemIdx, int num)
    {
        string key = GetItemUseKeyString(itemIdx);
        DBManager.IncreasePlayerData(key, num);

        SaveNPCloudData(SaveCloudType.ItemUse);
    }

    /// <summary>
    /// Uses one of each item placed in a slot. Negative slot indices and items with no balance left
    /// are skipped, and the used list is uploaded once at the end, only if something changed.
    /// </summary>
    public void UseSelectedItems()
    {
        int count = DataMgr.Instance.GetItemSlotCount(); 
        bool upLoad = false; 
        for (int i = 0; i < count; i++)
        {
            int itemIdx = DataMgr.Instance.GetItemSlotInfo(i);

            if (itemIdx >= 0 && GetItemCountSum(itemIdx) > 0)
            {
                string key = GetItemUseKeyString(itemIdx);
                DBManager.IncreasePlayerData(key, 1);
                upLoad = true; 
            }
        }

        if(upLoad)
            SaveNPCloudData(SaveCloudType.ItemUse);
    }
    /// <summary>
    /// Balance is got minus used, each read from the local store.
    /// </summary>
    public int GetItemCountSum( int itemIdx)
    {
        return GetItemGotCount( itemIdx) - GetItemUseCount(itemIdx);
    }

    public string GetDailyRewardKey(int dayIdx)
    {
        _goldRewardKeyTextBuilder.Remove(0, _goldRewardKeyTextBuilder.Length);
        _goldRewardKeyTextBuilder.AppendFormat(_dailyRewardStateKey, dayIdx);

        return _goldRewardKeyTextBuilder.ToString();
    }
    /// <summary>
    /// Resets every day to the Year 1 marker and writes it locally, where it is packed as 10101.
    /// The cloud is not updated here.
    /// </summary>
    public void InitDailyRewardState()
    {
        for (int i = 0; i < _rewardDate.Length; i++)
        {
            _rewardDate[i] = new DateTime(1, 1, 1);
            SaveDailyRewardState(i, _rewardDate[i]);
        }
    }

    /// <summary>
    /// Works out which reward day today is from the server login date. It returns true and sets
    /// todayIdx when a new day is claimed, and false with todayIdx -1 when today was already
    /// claimed or no server time is available. The day index is the whole number of days since slot
    /// 0, so a login 3 days and some hours after the cycle start gives index 3.
    /// </summary>
    public bool CheckDailyLogin()
    {
        if (_loginDateTimeInfo.getTimeComplete)
        {
            //첫번째
            if (_rewardDate[0].Year == 1)
            {
                //날짜를 갱신시키고 idx를 설정해준다
                _rewardDate[0] = _loginDateTimeInfo.loginDate;
                _loginDateTimeInfo.todayIdx.SetValue(0);
                SaveDailyRewardState(0, _loginDateTimeInfo.loginDate);
                SaveNPCloudData(SaveCloudType.RewardState);
                // Reminders are scheduled only when a cycle starts, here and in the restart
                // branch; a mid-cycle claim keeps the reminders already queued.
                SetDailyRewardNoti(0);
                return true;
            }
            else
            {
                // span.Days drops the partial day, so 2 days and 23 hours still counts as day 2.
                TimeSpan span = _loginDateTimeInfo.loginDate - _rewardDate[0];
                //0~7일 사이인지 판단한다 
                int idx = span.Days;
                // Inside the eight slots, the day is claimed only if its slot still holds the Year
                // 1 marker.
                if (idx < _rewardDate.Length)
                {
                    if (_rewardDate[idx].Year == 1)
                    {
                        //날짜를 갱신시키고 idx를 설정해준다
                        _rewardDate[idx] = _loginDateTimeInfo.loginDate;
                        _loginDateTimeInfo.todayIdx.SetValue(idx);
                        SaveDailyRewardState(idx, _loginDateTimeInfo.loginDate);
                        SaveNPCloudData(SaveCloudType.RewardState);
                        return true;
                    }
                    else
                    {
                        //그날 보상을 이미 먹은 상태이면 idx에 -1을 보내준다
                        _loginDateTimeInfo.todayIdx.SetValue(-1);
                        return false;
                    }
                }
                else
                {
                    //날짜 정보들을 모두 초기화한다
                    InitDailyRewardState();
                    //마지막 날로 부터 8일이 지난 상태이면 하루차로 취급하여 새로 보상을 시작해준다. 
                    _rewardDate[0] = _loginDateTimeInfo.loginDate;
                    // A login 9 days after the start gives index 9, which is outside the eight
                    // slots, so the cycle starts over at index 0 with today as its first day.
                    _loginDateTimeInfo.todayIdx.SetValue(0);
                    SaveDailyRewardState(0, _loginDateTimeInfo.loginDate);
                    SaveNPCloudData(SaveCloudType.RewardState);
                    SetDailyRewardNoti(0);
                    return true;
                }
            }

        }
        else
        {
            // Without server time no day can be judged, so nothing is claimed.
            _loginDateTimeInfo.todayIdx.SetValue(-1);
            return false;
        }
    }

    /// <summary>
    /// Returns -1 when no unclaimed day is pending.
    /// </summary>
    public int GetTodayRewardIdx()
    {
        return _loginDateTimeInfo.todayIdx.GetValue();
    }

    /// <summary>
    /// Marks today's reward as taken for this session only; CheckDailyLogin has already stored the
    /// claim date itself.
    /// </summary>
    public void SetTodayRewardGot()
    {
        _loginDateTimeInfo.todayIdx.SetValue(-1);
    }

    /// <summary>
    /// dayIdx must be 0 to 7. A day counts as claimed once its slot holds a real date.
    /// </summary>
    public bool GotDailyReward(int dayIdx)
    {
        if (_rewardDate[dayIdx].Year == 1)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Rebuilds the in-memory dates from the packed ints in the local store.
    /// </summary>
    public void LoadDailyRewardState()
    {
        for (int i = 0; i < _rewardDate.Length; i++)
        {
            _rewardDate[i] = GetDateWithInt(DBManager.GetPlayerData(GetDailyRewardKey(i)).AsInt);
        }
    }

    /// <summary>
    /// Unpacks a yyyymmdd int: 10101 becomes year 1, month 1, day 1, the unclaimed marker.
    /// </summary>
    public DateTime GetDateWithInt(int dateInt)
    {
        return new DateTime(dateInt / 10000, dateInt % 10000 / 100, dateInt % 100);
    }
    /// <summary>
    /// Packs a date as year*10000 + month*100 + day; the time of day is dropped.
    /// </summary>
    public int GetIntWithDateTime(DateTime date)
    {
        return date.Year * 10000 + date.Month * 100 + date.Day;
    }

    /// <summary>
    /// Always writes the packed date locally. With saveDateValue true it also replaces the
    /// in-memory slot, which the merge needs when it adopts cloud dates.
    /// </summary>
    public void SaveDailyRewardState(int dayIdx, DateTime dateTime,bool saveDateValue = false)
    {
        if (saveDateValue)
        {
            _rewardDate[dayIdx] = dateTime;
        }
        DBManager.SetPlayerDataValue(GetDailyRewardKey(dayIdx), GetIntWithDateTime(dateTime));
    }

    public CloudInitState GetNPCloudInitState()
    {
        return _cloudInitState;
    }

    /// <summary>
    /// Creates the level buffer, zeroes the summary and subscribes the three cloud events only
    /// while the state is None, so a retry after failure does not subscribe twice. Every call marks
    /// the request and asks the plugin to initialise; the result arrives at NPCloudInitCallback.
    /// </summary>
    public void InitNPCloud()
    {
        if (_cloudInitState == CloudInitState.None)
        {
            _levelClearInfoList = new List<int>();
            _levelClearInfoList.Add(0);
            _levelClearInfoList.Add(0);
            _levelClearInfoList.Add(0);
            _levelClearInfoList.Add(0);
            _levelClearInfoList.Add(0);

            _currentCloudDataInfo.InitInfo();
            //Initialise event registration
            CloudServices.KeyValueStoreDidInitialiseEvent += NPCloudInitCallback;
            CloudServices.KeyValueStoreDidSynchroniseEvent += NPCloudDidSynchroniseCallback;
            CloudServices.KeyValueStoreDidChangeExternallyEvent += NPCloudChangeExternallyCallback;
        }

        _cloudInitState = CloudInitState.RequestInit;
        NPBinding.CloudServices.Initialise();
    }

    public void AddNoticeCloudInitResult(NoticeCloudResult func)
    {
        _NoticeCloudInitResult += func;
    }

    public void DeleteNoticeCloudInitResult(NoticeCloudResult func)
    {
        _NoticeCloudInitResult -= func;
    }

    /// <summary>
    /// Gate for every cloud write: the upload flag, a successful init and the player's choice to
    /// use cloud sync must all hold.
    /// </summary>
    public bool EnableCloudSync()
    {
        if (_cloudUploadPossible && _cloudInitState == CloudInitState.InitSuccess && DataMgr.Instance.GetCloudSyncType() == FileSaveData.CloudSyncType.Use)
            return true;

        return false;
    }

    /// <summary>
    /// Starts the first cloud step after init. It acts only while init has succeeded and no upload
    /// or merge has begun, since both of those set _cloudUploadPossible. It returns true only when
    /// the player has not chosen yet and the cloud already holds data, after refreshing the
    /// summary; every other path returns false.
    /// </summary>
    public bool CheckCloudState()
    {
        if (_cloudInitState == CloudInitState.InitSuccess && _cloudUploadPossible == false)
        {
            //선택되어있는지 확인한다. 
            switch (DataMgr.Instance.GetCloudSyncType())
            {
                case FileSaveData.CloudSyncType.NoneSelect:
                    // The cloud was already written by some device, so the choice stays open and
                    // only the summary is refreshed.
                    if(_firstSet == 333)
                    {
                        CreateCloudDataInfo();
                        return true;
                    }
                    //클라우드를 처음 사용한다면 유저에게 선택을 받고, 최초 한번 업로드를 실시해서 이제 업로드 상태를 진짜로 최신화 시킨다.
                    //그래야 선택받고 바로 업로드를 하지 않았다면 다른 기기를 받았을 때 동기화를 하지 않는다. 
                    DataMgr.Instance.SetCloudSyncType(FileSaveData.CloudSyncType.Use);
                    NPCloudSaveAllData();
                    break;
                // Existing cloud data is merged; a cloud that was never written gets a full
                // upload.
                case FileSaveData.CloudSyncType.Use:
                    //동기화 시작한다.
                    if (_firstSet == 333)
                        MergeNPCloudData();
                    else
                        NPCloudSaveAllData();
                    break;
                case FileSaveData.CloudSyncType.NoUse:
                    //업로드나 다운로드는 필요없다
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Sets the upload flag first, because every save below passes through EnableCloudSync. Story
    /// levels run from 0 up to and including GetMaxLevel for both difficulties; then the loop
    /// covers every category after StoryLevelClearInfo, so story data is not sent twice.
    /// SurvivalRecord gets option -1 here, which uploads every difficulty.
    /// </summary>
    public void NPCloudSaveAllData()
    {
        _cloudUploadPossible = true;

        //스토리 스테이지 클리어 정보 
        for (int j = 0; j <= DataMgr.Instance.GetMaxLevel(); j++)
        {
            SaveNPCloudDataStoryLevelClearInfo(0, j);
            SaveNPCloudDataStoryLevelClearInfo(1, j);
        }

        for (int j = (int)PluginMgr.SaveCloudType.LastClearLevel; j < (int)PluginMgr.SaveCloudType.End; j++)
        {
            SaveNPCloudData((SaveCloudType)j);
        }
    }

    /// <summary>
    /// Fills the shared buffer from local level data, then replaces its reward slot with the
    /// locally stored reward star count before sending it under the key for that difficulty and
    /// level.
    /// </summary>
    public void SaveNPCloudDataStoryLevelClearInfo(int difficulty, int levelIdx)
    {
        if (EnableCloudSync())
        {
            //클리어시간, 난이도, 완성도, 스타, 보상상태 순서
            DataMgr.Instance.SetLevelClearInfo(ref _levelClearInfoList, difficulty, levelIdx);
            _levelClearInfoList[(int)DataMgr.LevelClearInfo.RewardStateInfo] = GetStoryModeGoldRewardInfo(difficulty, levelIdx);

            NPBinding.CloudServices.SetList(GetNPCloudKey(SaveCloudType.StoryLevelClearInfo, difficulty, levelIdx), _levelClearInfoList);
        }

    }
    /// <summary>
    /// Uploads one category when sync is enabled and does nothing otherwise. option is read only by
    /// SurvivalRecord: -1 sends every difficulty, and any other value sends that single difficulty.
    /// </summary>
    public void SaveNPCloudData(SaveCloudType type, int option = -1)
    {
        if (EnableCloudSync())
        {
            switch (type)
            {
                case SaveCloudType.StoryLevelClearInfo:

                    //스토리 스테이지 클리어 정보 
                    for (int j = 0; j <= DataMgr.Instance.GetMaxLevel(); j++)
                    {
                        SaveNPCloudDataStoryLevelClearInfo(0, j);
                        SaveNPCloudDataStoryLevelClearInfo(1, j);
                    }

                    break;
                case SaveCloudType.LastClearLevel:
                    //마지막 스토리 스테이지 클리어 정보
                    NPBinding.CloudServices.SetLong(GetNPCloudKey(type), DataMgr.Instance.GetLastClearLevel());
                    break;
                case SaveCloudType.SurvivalRecord:
                    //서바이벌 난이도별 저장
                    if (option == -1)
                    {
                        for (int j = 0; j < DataMgr.Instance.GetDefenceDifficultyLevelMax(); j++)
                        {
                            NPBinding.CloudServices.SetLong(GetNPCloudKey(type, j), DataMgr.Instance.GetDefenceLevelScore(j));
                        }
                    }
                    else
                    {
                        NPBinding.CloudServices.SetLong(GetNPCloudKey(type, option), DataMgr.Instance.GetDefenceLevelScore(option));
                    }
                    break;

                case SaveCloudType.Option:
                    //옵션 정보 
                    List<int> optionInfo = new List<int>();
                    optionInfo.Add(DataMgr.Instance.GetShowReviewPopup() ? 1 : 0);
                    optionInfo.Add(DataMgr.Instance.NoAds() ? 1 : 0);
                    optionInfo.Add(DataMgr.Instance.GetCurrentDifficulty());
                    optionInfo.Add(DataMgr.Instance.GetDetaileButtonHold() ? 1 : 0);
                    optionInfo.Add(DataMgr.Instance.GetAllSkillOpen() ? 1 : 0);

                    NPBinding.CloudServices.SetList(GetNPCloudKey(type), optionInfo);
                    break;

                case SaveCloudType.Skin:
                    //스킨 선택 정보
                    List<int> skinSelected = new List<int>();
                    skinSelected.Add(DataMgr.Instance.GetSelectedSkin());
                    for (int j = 0; j < DataMgr.Instance.GetSkinOpenCount(); j++)
                    {
                        skinSelected.Add(DataMgr.Instance.GetSkinOpenInfo(j));
                    }

                    NPBinding.CloudServices.SetList(GetNPCloudKey(type), skinSelected);
                    break;
                case SaveCloudType.RewardState:
                    //보상 상태
                    List<string> rewardSate = new List<string>();
                    for (int j = 0; j < _rewardDate.Length; j++)
                    {
                        rewardSate.Add(_rewardDate[j].ToString("d", System.Globalization.CultureInfo.InvariantCulture));
                    }

                    NPBinding.CloudServices.SetList(GetNPCloudKey(type), rewardSate);
                    break;
                case SaveCloudType.GoldGot:
                    // Gold totals are doubles in the local store and are cast to long for the
                    // cloud.
                    NPBinding.CloudServices.SetLong(GetNPCloudKey(type), (long)GetGotGold());
                    break;
                case SaveCloudType.GoldUse:
                    NPBinding.CloudServices.SetLong(GetNPCloudKey(type), (long)GetUseGold());
                    break;
                case SaveCloudType.ItemGot:
                    // Index j is the item type, so the list length follows GetItemTypeCount.
                    List<int> itemGotList = new List<int>();
                    for (int j = 0; j < DataMgr.Instance.GetItemTypeCount(); j++)
                    {
                        itemGotList.Add(GetItemGotCount(j));
                    }
                    NPBinding.CloudServices.SetList(GetNPCloudKey(type), itemGotList);
                    break;
                case SaveCloudType.ItemUse:
                    List<int> itemUseList = new List<int>();
                    for (int j = 0; j < DataMgr.Instance.GetItemTypeCount(); j++)
                    {
                        itemUseList.Add(GetItemUseCount(j));
                    }
                    NPBinding.CloudServices.SetList(GetNPCloudKey(type), itemUseList);
                    break;
            }

            // The first category written marks the cloud as used. Later sessions read this marker
            // in NPCloudInitCallback and choose a merge over a full upload.
            if (_firstSet == 0)
            {

                _firstSet = 333;
                NPBinding.CloudServices.SetLong("FirstSet", 333);
            }
        }
    }

    /// <summary>
    /// Builds the cloud key for a category. Story keys combine difficulty and level, so difficulty
    /// 1 and level 5 give LCI_1_5. Survival difficulty 0 uses the bare SurvivalRecord key and other
    /// difficulties add a suffix, so 2 gives SurvivalRecord_2. Any other category value returns
    /// null.
    /// </summary>
    private string GetNPCloudKey(SaveCloudType type, int option = 0, int option2 = 0)
    {
        _cloudKeyTextBuilder.Remove(0, _cloudKeyTextBuilder.Length);

        switch (type)
        {
            case SaveCloudType.StoryLevelClearInfo:
                _cloudKeyTextBuilder.AppendFormat("LCI_{0}_{1}", option, option2);
                return _cloudKeyTextBuilder.ToString();
            case SaveCloudType.LastClearLevel: return "LCL";
            case SaveCloudType.SurvivalRecord:
                {
                    if (option == 0)
                    {
                        return "SurvivalRecord";
                    }
                    else
                    {
                        _cloudKeyTextBuilder.AppendFormat("SurvivalRecord_{0}", option);
                        return _cloudKeyTextBuilder.ToString();
                    }
                }
            case SaveCloudType.Option: return "Option";
            case SaveCloudType.Skin: return "Skin";
            case SaveCloudType.RewardState: return "RewordState";
            case SaveCloudType.GoldGot: return "GoldGot";
            case SaveCloudType.GoldUse: return "GoldGotUse";
            case SaveCloudType.ItemGot: return "ItemGot";
            case SaveCloudType.ItemUse: return "ItemUse";
        }
        return null;
    }

    /// <summary>
    /// Returned by value, so callers get a snapshot that later refreshes do not change.
    /// </summary>
    public CloudDataInfo GetCurrentCloudDataInfo()
    {
        return _currentCloudDataInfo;
    }

    /// <summary>
    /// Reads cloud values into the summary. Stars count the better of easy and hard for each level,
    /// so easy 2 and hard 3 add 3, and a level with no cloud list adds 0. Survival sums the best
    /// score of every difficulty, and gold is the cloud got total minus the used total.
    /// </summary>
    public void CreateCloudDataInfo()
    {
        _currentCloudDataInfo.lastLevel = (int)NPBinding.CloudServices.GetLong(GetNPCloudKey(SaveCloudType.LastClearLevel));

        //스타 개수
        int starCount = 0;
        int[] tempCount = new int[2];
        for (int i = 0; i <= DataMgr.Instance.GetMaxLevel(); i++)
        {
            tempCount[0] = 0;
            tempCount[1] = 0;

            //이지, 하드
            for (int j = 0; j < 2; j++)
            {
                string key = GetNPCloudKey(SaveCloudType.StoryLevelClearInfo, j, i);
                IList data = NPBinding.CloudServices.GetList(key);

                // A missing list leaves that difficulty's count at 0.
                if (data == null)
                    continue;

                //이지 하드 둘다 체크
                tempCount[j] = System.Convert.ToInt32(data[(int)DataMgr.LevelClearInfo.StarInfo]);
            }

            starCount += Math.Max(tempCount[0], tempCount[1]);
        }

        _currentCloudDataInfo.starCount = starCount;

        //서바이벌 베스트
        int survivalBest = 0;
        for (int j = 0; j < DataMgr.Instance.GetDefenceDifficultyLevelMax(); j++)
        {
            survivalBest += (int)NPBinding.CloudServices.GetLong(GetNPCloudKey(SaveCloudType.SurvivalRecord, j));
        }
        _currentCloudDataInfo.survivalBest = survivalBest;
        //골드
        {
            long gotGold = NPBinding.CloudServices.GetLong(GetNPCloudKey(SaveCloudType.GoldGot));
            long useGold = NPBinding.CloudServices.GetLong(GetNPCloudKey(SaveCloudType.GoldUse));

            _currentCloudDataInfo.gold = (int)(gotGold - useGold);
        }
    }

    /// <summary>
    /// Merges only when the cloud has been written at least once. Most values follow "larger wins":
    /// the cloud value is taken if it is higher, and the local value is uploaded if it is higher.
    /// Counters that only grow can therefore never move backwards. _cloudUploadPossible is set first,
    /// as in NPCloudSaveAllData, or EnableCloudSync would reject the merge's own uploads.
    /// </summary>
    public void MergeNPCloudData()
    {
        if (_cloudInitState == CloudInitState.InitSuccess && _firstSet == 333)
        {
            //준비 완료
            _cloudUploadPossible = true;

            //마지막 스테이지
            int lastLevel = (int)NPBinding.CloudServices.GetLong(GetNPCloudKey(SaveCloudType.LastClearLevel));
            // Last clear level: the higher value wins, and equal values skip both steps.
            if (lastLevel != DataMgr.Instance.GetLastClearLevel())
            {
                if (lastLevel > DataMgr.Instance.GetLastClearLevel())
                {
                    DataMgr.Instance.SetLastClearLevel(lastLevel);
                }
                else
                {
                    //업로드
                    SaveNPCloudData(SaveCloudType.LastClearLevel);
                }
            }



            //스토리 모드
            for (int i = 0; i <= DataMgr.Instance.GetMaxLevel(); i++)
            {
                //이지, 하드
                for (int j = 0; j < 2; j++)
                {
                    // Both flags end in the same step, a write-back of the merged list to the
                    // cloud.
                    bool downloadRequire = false;
                    bool uploadRequire = false;

                    string key = GetNPCloudKey(SaveCloudType.StoryLevelClearInfo, j, i);
                    IList data = NPBinding.CloudServices.GetList(key);

                    if (data == null)
                        continue;

                    List<int> info = new List<int>();
                    for (int k = 0; k < data.Count; k++)
                    {
                        // Cloud lists come back as an untyped IList, so each value is converted to
                        // int before comparing.
                        info.Add(System.Convert.ToInt32(data[k]));
                    }

                    //보상 정보를 동기화 시킨다.
                    int goldStarCount = GetStoryModeGoldRewardInfo(j, i);
                    // Reward star count: the higher value wins. With cloud 3 and local 2, the
                    // local store becomes 3; with cloud 1 and local 2, the list is set to 2 and
                    // marked for upload.
                    if (info[(int)DataMgr.LevelClearInfo.RewardStateInfo] > goldStarCount)
                    {
                        SetStoryModeGoldRewardInfo(j, i, info[(int)DataMgr.LevelClearInfo.RewardStateInfo]);
                    }
                    else if (info[(int)DataMgr.LevelClearInfo.RewardStateInfo] < goldStarCount)
                    {
                        //드라이브에 잇는 값을 내 값으로 바꾸고 업로드한다. 
                        info[(int)DataMgr.LevelClearInfo.RewardStateInfo] = goldStarCount;
                        uploadRequire = true; 
                    }

                    //다운로드
                    if (DataMgr.Instance.CompareLevelInfo(j, i, ref info))
                    {
                        downloadRequire = true;
                    }

                    if (downloadRequire || uploadRequire)
                        NPBinding.CloudServices.SetList(key, info);
                }
            }

            //디펜스 모드
            for (int j = 0; j < DataMgr.Instance.GetDefenceDifficultyLevelMax(); j++)
            {
                // Survival best score per difficulty: the higher value wins, and an upload sends
                // only that one difficulty.
                long downLoadScore = NPBinding.CloudServices.GetLong(GetNPCloudKey(SaveCloudType.SurvivalRecord, j));
                if (downLoadScore != DataMgr.Instance.GetDefenceLevelScore(j))
                {
                    if (downLoadScore > DataMgr.Instance.GetDefenceLevelScore(j))
                    {
                        DataMgr.Instance.SetDefenceLevelBestScore(j, (int)downLoadScore);
                    }
                    else
                    {
                        SaveNPCloudData(SaveCloudType.SurvivalRecord, j);
                    }
                }
            }

            //옵션
            {
                bool uploadRequire = false;
                IList data = NPBinding.CloudServices.GetList(GetNPCloudKey(SaveCloudType.Option));

                if (data != null)
                {
                    List<int> info = new List<int>();
                    for (int j = 0; j < data.Count; j++)
                    {
                        info.Add(System.Convert.ToInt32(data[j]));
                    }

                    // Review popup, no-ads and all-skill-open are one-way. A cloud 1 turns the
                    // local setting on, and a local on with cloud 0 causes an upload, so once a
                    // setting is on anywhere it stays on.
                    if (info[(int)DataMgr.OptionInfo.ShowReviewPopUp] == 1 != DataMgr.Instance.GetShowReviewPopup())
                    {
                        if (info[(int)DataMgr.OptionInfo.ShowReviewPopUp] == 0)
                        {
                            uploadRequire = true;
                        }
                        else
                        {
                            DataMgr.Instance.SaveShowReviewPopup();
                        }
                    }

                    if (info[(int)DataMgr.OptionInfo.noAds] == 1 != DataMgr.Instance.NoAds())
                    {
                        if (info[(int)DataMgr.OptionInfo.noAds] == 0)
                        {
                            uploadRequire = true;
                        }
                        else
                        {
                            DataMgr.Instance.SetNoAds(true);
                        }
                    }

                    // Difficulty and button hold have no upload path; the cloud value simply
                    // replaces the local one.
                    if (info[(int)DataMgr.OptionInfo.Difficulty] != DataMgr.Instance.GetCurrentDifficulty())
                    {
                        DataMgr.Instance.SetDifficulty(info[(int)DataMgr.OptionInfo.Difficulty]);
                    }

                    if (info[(int)DataMgr.OptionInfo.DetailButtonHold] == 1 != DataMgr.Instance.GetDetaileButtonHold())
                    {
                        DataMgr.Instance.SetDetaileButtonHold(info[(int)DataMgr.OptionInfo.DetailButtonHold] == 1);
                    }

                    if (info[(int)DataMgr.OptionInfo.AllSkillOpen] == 1 != DataMgr.Instance.GetAllSkillOpen())
                    {
                        if (info[(int)DataMgr.OptionInfo.AllSkillOpen] == 0)
                        {
                            uploadRequire = true;
                        }
                        else
                        {
                            DataMgr.Instance.SetAllSkillOpen(true);
                        }
                    }

                    // The whole option list is sent again, built from local values that now
                    // include anything just adopted.
                    if (uploadRequire)
                    {
                        SaveNPCloudData(SaveCloudType.Option);
                    }
                }
            }

            //스킨
            {
                bool downloadRequire = false;
                bool uploadRequire = false;
                IList data = NPBinding.CloudServices.GetList(GetNPCloudKey(SaveCloudType.Skin));

                if (data != null)
                {
                    List<int> info = new List<int>();
                    // Element 0 is the selected skin; a different cloud choice replaces the local
                    // one.
                    int selectedSkin = System.Convert.ToInt32(data[0]);
                    for (int j = 1; j < data.Count; j++)
                    {
                        info.Add(System.Convert.ToInt32(data[j]));
                    }

                    if (selectedSkin != DataMgr.Instance.GetSelectedSkin())
                    {
                        DataMgr.Instance.SetSelectedSkinIdx(selectedSkin);
                        downloadRequire = true;
                    }

                    // Skins open on the cloud are opened locally. Then any local open skin missing
                    // from the cloud list triggers one upload of the full local list, so the union
                    // ends up on both sides.
                    for (int j = 0; j < info.Count; j++)
                    {
                        if (DataMgr.Instance.GetSkinOpen(info[j]) == false)
                        {
                            DataMgr.Instance.AddSkinOpen(info[j]);
                            downloadRequire = true;
                        }
                    }
                    for (int j = 0; j < DataMgr.Instance.GetSkinOpenCount(); j++)
                    {
                        if (info.Contains(DataMgr.Instance.GetSkinOpenInfo(j)) == false)
                        {
                            uploadRequire = true;
                        }
                    }

                    // SaveOption persists the local changes made above.
                    if (downloadRequire)
                    {
                        DataMgr.Instance.SaveOption();
                    }
                    if (uploadRequire)
                    {
                        SaveNPCloudData(SaveCloudType.Skin);
                    }
                }
            }

            //보상
            {
                IList data = NPBinding.CloudServices.GetList(GetNPCloudKey(SaveCloudType.RewardState));

                if (data != null)
                {
                    List<DateTime> info = new List<DateTime>();
                    for (int j = 0; j < data.Count; j++)
                    {
                        // Parsed with the invariant culture that SaveNPCloudData used when
                        // writing.
                        info.Add(System.DateTime.Parse(System.Convert.ToString(data[j]), System.Globalization.CultureInfo.InvariantCulture));
                    }

                    // Four cases: both empty keeps the initial state, only local empty adopts the
                    // cloud dates, only cloud empty uploads, and both set compares their latest
                    // dates.
                    if (_rewardDate[0].Year == 1 && info[0].Year == 1)
                    {
                        //둘다 아무것도 없는 상태이므로 처음 상태를 그대로 가져간다
                    }
                    else if (_rewardDate[0].Year == 1)
                    {
                        for (int j = 0; j < info.Count; j++)
                        {
                            // Adopting cloud dates writes both the in-memory slot and the local
                            // store.
                            SaveDailyRewardState(j, info[j],true);
                        }
                    }
                    else if (info[0].Year == 1)
                    {
                        //드라이브가 아무 정보도 없는 상황 
                        //업로드
                        SaveNPCloudData(SaveCloudType.RewardState);
                    }
                    else
                    {
                        // Finds the slot holding each side's latest date, skipping Year 1 markers.
                        // Both indices end at 0 or above, since the checks above already found a
                        // real date in slot 0 on each side.
                        int localLastIdx = -1;
                        int driveLastIdx = -1;

                        for (int i = 0; i < _rewardDate.Length; i++)
                        {
                            if (_rewardDate[i].Year != 1)
                            {
                                if (localLastIdx == -1)
                                    localLastIdx = i;
                                else if (DateTime.Compare(_rewardDate[localLastIdx], _rewardDate[i]) < 0)
                                {
                                    localLastIdx = i;
                                }
                            }
                        }

                        for (int i = 0; i < info.Count; i++)
                        {
                            if (info[i].Year != 1)
                            {
                                if (driveLastIdx == -1)
                                    driveLastIdx = i;
                                else if (DateTime.Compare(info[driveLastIdx], info[i]) < 0)
                                {
                                    driveLastIdx = i;
                                }
                            }
                        }

                        // When the latest dates are equal, the side that reached the higher day
                        // index wins, so local at day 2 and cloud at day 4 on the same date adopts
                        // the cloud list. Otherwise the side with the later date wins.
                        int similarNum = DateTime.Compare(_rewardDate[localLastIdx], info[driveLastIdx]);

                        if (similarNum == 0)
                        {
                            if (localLastIdx == driveLastIdx)
                            {
                                //같은 상황이므로 패스한다
                            }
                            else if (localLastIdx < driveLastIdx)
                            {
                                //드라이브에 있는 날짜 정보
                                for (int j = 0; j < info.Count; j++)
                                {
                                    SaveDailyRewardState(j, info[j],true);
                                }
                            }
                            else
                            {
                                //업로드한다 
                                SaveNPCloudData(SaveCloudType.RewardState);
                            }

                        }
                        else if (similarNum < 0)
                        {
                            //드라이브가 더 최신 날짜이전 상태이므로 내 정보를 객체에 적용해준다. 
                            for (int j = 0; j < info.Count; j++)
                            {
                                SaveDailyRewardState(j, info[j],true);
                            }
                        }
                        else
                        {
                            //업로드를 진행
                            SaveNPCloudData(SaveCloudType.RewardState);
                        }
                    }
                }
            }
            //골드
            {
                // Each gold total is merged on its own, and the higher value wins. With local got
                // 500 and used 200 and cloud got 700 and used 100, local got becomes 700 and the
                // cloud receives used 200, leaving a balance of 500 on both sides.
                long goldGot = NPBinding.CloudServices.GetLong(GetNPCloudKey(SaveCloudType.GoldGot));
                if (goldGot > (long)GetGotGold())
                {
                    SetGotGold(goldGot);
                }
                else if (goldGot < (long)GetGotGold())
                {
                    //업로드
                    SaveNPCloudData(SaveCloudType.GoldGot);
                }

                long goldUse = NPBinding.CloudServices.GetLong(GetNPCloudKey(SaveCloudType.GoldUse));
                if (goldUse > (long)GetUseGold())
                {
                    SetUseGold(goldUse);
                }
                else if (goldUse < (long)GetUseGold())
                {
                    //업로드
                    SaveNPCloudData(SaveCloudType.GoldUse);
                }
            }
            //아이템
            {
                //Got
                {
                    bool uploadRequire = false;
                    IList data = NPBinding.CloudServices.GetList(GetNPCloudKey(SaveCloudType.ItemGot));
                    if (data != null)
                    {
                        List<int> info = new List<int>();
                        for (int j = 0; j < data.Count; j++)
                        {
                            info.Add(System.Convert.ToInt32(data[j]));
                        }

                        // Only indices present in the cloud list are compared, and the higher
                        // count wins for each.
                        for (int j = 0; j < info.Count; j++)
                        {
                            int localGot = GetItemGotCount(j);
                            if (info[j] > localGot)
                            {
                                SetGotItemCount(j, info[j]);
                            }
                            else if (info[j] < localGot)
                            {
                                uploadRequire = true;
                            }
                        }
                    }

                    //업로드
                    if (uploadRequire)
                    {
                        SaveNPCloudData(SaveCloudType.ItemGot);
                    }
                }
                //Use
                {
                    bool uploadRequire = false;
                    IList data = NPBinding.CloudServices.GetList(GetNPCloudKey(SaveCloudType.ItemUse));
                    if (data != null)
                    {
                        List<int> info = new List<int>();
                        for (int j = 0; j < data.Count; j++)
                        {
                            info.Add(System.Convert.ToInt32(data[j]));
                        }

                        for (int j = 0; j < info.Count; j++)
                        {
                            int localUse = GetItemUseCount(j);
                            if (info[j] > localUse)
                            {
                                SetUseItemCount(j, info[j]);
                            }
                            else if (info[j] < localUse)
                            {
                                uploadRequire = true;
                            }
                        }

                    }
                    //업로드
                    if (uploadRequire)
                    {
                        SaveNPCloudData(SaveCloudType.ItemUse);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Asks the plugin to sync only after a successful init; the outcome comes back to
    /// NPCloudDidSynchroniseCallback.
    /// </summary>
    public void NPCloudSync()
    {
        if (_cloudInitState == CloudInitState.InitSuccess)
        {
            //Request synchronisation
            NPBinding.CloudServices.Synchronise();
        }
    }

    /// <summary>
    /// Builds the summary before the state turns InitSuccess, and reads the FirstSet marker here,
    /// so a listener that calls CheckCloudState sees both. A failure only records InitFailed, and
    /// listeners are not told.
    /// </summary>
    public void NPCloudInitCallback(bool success)
    {
        if (success)
        {
            CreateCloudDataInfo();


            _cloudInitState = CloudInitState.InitSuccess;
            _firstSet = NPBinding.CloudServices.GetLong("FirstSet");
            //이벤트 전달
            if (_NoticeCloudInitResult != null)
                _NoticeCloudInitResult(success);
        }
        else
        {
            Debug.Log("NPCloudInitCallback - failed");
            _cloudInitState = CloudInitState.InitFailed;
        }
    }

    /// <summary>
    /// Callback method for synchronise event
    /// </summary>
    public void NPCloudDidSynchroniseCallback(bool success)
    {
        // A successful sync rebuilds the summary from the refreshed values; local data is not
        // merged here.
        if (success)
        {
            CreateCloudDataInfo();
            Debug.Log("Successfully synchronised in-memory keys and values.");
        }
        else
        {
            Debug.Log("Failed to synchronise in-memory keys and values.");
        }
    }

    /// <summary>
    /// Keeps the changed key list; every reason branch leaves the data as it is.
    /// </summary>
    public void NPCloudChangeExternallyCallback(eCloudDataStoreValueChangeReason reason, string[] changedKeys)
    {
        _externallyChangedKeys = changedKeys;
        switch (reason)
        {
            case eCloudDataStoreValueChangeReason.SERVER:
                break;//Do - Server explicitly modified the key-value pair within remote store.
            case eCloudDataStoreValueChangeReason.INITIAL:
                break;//Do - Key-value pairs were initially imported from remote store.
            case eCloudDataStoreValueChangeReason.QUOTA_VIOLATION:
                break;// Might - It exceeded the the quota assigned to app by user, so store was purged and re-imported from server.
            case eCloudDataStoreValueChangeReason.USER_CHANGE:
                break; /// Do - User has switched his/her iCloud account.
            default:
                break;
        }
    }

    public void AdMobRequestInterstitial()
    {
        if (DataMgr.Instance.NoAds())
            return;
    }

    /// <summary>
    /// Shows the Unity Ads full-screen placement when the cooldown has passed, and records
    /// Time.time to restart the cooldown. Returns false when nothing was shown.
    /// </summary>
    public bool AdMobShowInterstitial()
    {
        if (UnityFullScreenAdsReady())
        {
            _unityAdShowTime = Time.time;
            return ShowUNITYFullScreenAd();
        }
        return false;
    }

    /// <summary>
    /// Destroys the interstitial if one exists, then returns its state to Null.
    /// </summary>
    public void AdMobDeleteInterstitial()
    {
        if (_adMobInterstitial != null)
            _adMobInterstitial.Destroy();
        _interstilialState = AdState.Null;
    }


    /// <summary>
    /// The interstitial handlers move _interstilialState through Loaded, Failed, Show and End; the
    /// close handler also tells the close listeners.
    /// </summary>
    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        UnityEngine.Debug.Log("[LA] HandleAdLoaded event received");
        _interstilialState = AdState.Loaded;
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        UnityEngine.Debug.Log("[LA] HandleFailedToReceiveAd event received with message: " + args.Message);
        _interstilialState = AdState.Failed;
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        UnityEngine.Debug.Log("[LA] HandleAdOpened event received");
        _interstilialState = AdState.Show; 
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        UnityEngine.Debug.Log("[LA] HandleAdClosed event received");
        _interstilialState = AdState.End; 
        _NoticeAdClose();
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        UnityEngine.Debug.Log("[LA] HandleAdLeavingApplication event received");
    }

    /// <summary>
    /// Attaches every reward video handler below to the plugin's shared reward video instance.
    /// </summary>
    private void AdMobRewardBasedVideoInit()
    {
        _adMobRewardBasedVideo = RewardBasedVideoAd.Instance;
        _adMobRewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        _adMobRewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        _adMobRewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        _adMobRewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        _adMobRewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        _adMobRewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        _adMobRewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    public void AdMobRequestRewardBasedVideo()
    {
    }

    public bool AdMobShowRewardBasedVideo()
    {
        if (ShowUNITYRewardedAd())
            return true;
        return false;
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        UnityEngine.Debug.Log("[LA] HandleRewardBasedVideoLoaded event received");
        _rewardState = AdState.Loaded;
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        UnityEngine.Debug.Log(
            "[LA] HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
        _rewardState = AdState.Failed;
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        UnityEngine.Debug.Log("[LA] HandleRewardBasedVideoOpened event received");
        _rewardState = AdState.Show;
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        UnityEngine.Debug.Log("[LA] HandleRewardBasedVideoStarted event received");
    }

    /// <summary>
    /// Sets End, tells the close listeners, then calls the reward video request method.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        UnityEngine.Debug.Log("[LA] HandleRewardBasedVideoClosed event received");
        _rewardState = AdState.End;
        _NoticeAdClose();
        AdMobRequestRewardBasedVideo();
    }

    /// <summary>
    /// Logs the reward type and amount, sets Rewarded and tells the reward listeners; the amount is
    /// not passed on to them.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        UnityEngine.Debug.Log("[LA] HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
        _rewardState = AdState.Rewarded;
        _NoticeAdRewarded();
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        UnityEngine.Debug.Log("[LA] HandleRewardBasedVideoLeftApplication event received");
    }

    /// <summary>
    /// Starts Unity Ads with the game id from GetID; Start calls this last.
    /// </summary>
    public void InitUnityAds()
    {
        Advertisement.Initialize(GetID(AdServiceType.UnityAds, IDType.AppID));
    }

    public bool UnityReawrdAdsReady()
    {
        // No cooldown applies to reward videos.
        return (Advertisement.IsReady(GetID(AdServiceType.UnityAds, IDType.Reward)));
    }

    /// <summary>
    /// The cooldown in seconds comes from game setting data. With a cooldown of 60 and the last
    /// show at Time.time 100, this stays false until Time.time reaches 160; after that it depends
    /// on the placement being ready.
    /// </summary>
    public bool UnityFullScreenAdsReady()
    {
        if (_unityAdShowTime == -1 || Time.time - _unityAdShowTime >= DataMgr.Instance.GetGameSettingData((int)GameSettingData.FullScreenAdsShowCoolTime))
        {
            return (Advertisement.IsReady(GetID(AdServiceType.UnityAds, IDType.FullScreen)));
        }
        return false;
    }

    /// <summary>
    /// Shows the reward placement only if it is ready; HandleShowResult receives the outcome.
    /// </summary>
    public bool ShowUNITYRewardedAd()
    {
        if (Advertisement.IsReady(GetID(AdServiceType.UnityAds, IDType.Reward)))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };

            Advertisement.Show(GetID(AdServiceType.UnityAds, IDType.Reward), options);
            return true;
        }
        return false;
    }

    public bool ShowUNITYFullScreenAd()
    {
        if (Advertisement.IsReady(GetID(AdServiceType.UnityAds, IDType.FullScreen)))
        {
            // Adjust options in this section as required.
            var options = new ShowOptions { resultCallback = HandleShowResultFullscreen };

            Advertisement.Show(GetID(AdServiceType.UnityAds, IDType.FullScreen), options);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only a finished video grants the reward, and reward listeners run before close listeners;
    /// skipped and failed videos only close.
    /// </summary>
    void HandleShowResult(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");

                _NoticeAdRewarded();
                _NoticeAdClose();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                _NoticeAdClose();
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                _NoticeAdClose();
                break;
        }
    }

    /// <summary>
    /// Full-screen ads grant nothing, so every outcome only tells the close listeners.
    /// </summary>
    void HandleShowResultFullscreen(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");

                _NoticeAdClose();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                _NoticeAdClose();
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                _NoticeAdClose();
                break;
        }
    }

    //디펜스에서는 호출하지 않도록 주의하자
    public void UnityAnalytics_GoldUse(UseGoldType type, int option, int useGold)
    {
        // Sends one custom event holding the spend type as its int value, the sub type, the amount
        // spent, the balance from GetGoldSum at call time and the PlayFab user id.
        Analytics.CustomEvent("UseGold", new Dictionary<string, object>() {
       { "Type", (int)type },
       { "SubType", option },
       { "Gold", useGold },
       { "HaveGold", GetGoldSum() },
       { "User", GetUserID() }  });

    }
}
