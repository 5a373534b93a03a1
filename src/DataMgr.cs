using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public enum GameSettingData
{
    FullScreenAdsShowCoolTime
}

/// <summary>
/// Keeps the game's tables and the player's values. Both are read when the engine wakes it; each change of
/// the player's values is written to the save file.
/// </summary>
public class DataMgr : Singleton<DataMgr>
{
    // The entries of a level's record, in the order of the list the cloud keeps of it.
    public enum LevelClearInfo
    {
        ClearTimeInfo,
        DifficultyInfo,
        CompletionInfo,
        StarInfo,
        RewardStateInfo,

        End
    }

    public enum OptionInfo
    {
        ShowReviewPopUp,
        noAds,
        Difficulty,
        DetailButtonHold,
        AllSkillOpen
    }

    internal const int ItemTypeCount = 5;
    internal const int ItemSlotCount = 3;
    internal const int MaxLevel = 59;
    internal const int DefenceDifficultyLevelMax = 3;
    private const string _saveFileName = "SaveData.json";

    public MultiLangMgr _multiLangMgr;
    private Dictionary<string, string> _gameSettingData;
    private FileSaveData _saveData;

    private static string SavePath => Path.Combine(Application.persistentDataPath, _saveFileName);

    protected override void Awake()
    {
        base.Awake();
        _multiLangMgr = new MultiLangMgr(ReadTable("MultiLang.txt"));
        _gameSettingData = ReadTable("GameSetting.txt");

        _saveData = File.Exists(SavePath) ? JsonUtility.FromJson<FileSaveData>(File.ReadAllText(SavePath)) : new FileSaveData();
    }

    /// <summary>
    /// A shipped table: one entry a line, its key and its value split by a tab.
    /// </summary>
    private static Dictionary<string, string> ReadTable(string fileName)
    {
        return File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, fileName))
            .Select(line => line.Split('\t', 2))
            .ToDictionary(cells => cells[0], cells => cells[1]);
    }

    public void SaveOption()
    {
        File.WriteAllText(SavePath, JsonUtility.ToJson(_saveData));
    }

    public int GetGameSettingData(int idx)
    {
        return int.Parse(_gameSettingData[((GameSettingData)idx).ToString()]);
    }

    public int GetItemTypeCount()
    {
        return ItemTypeCount;
    }

    public int GetItemSlotCount()
    {
        return ItemSlotCount;
    }

    /// <summary>
    /// The highest level index, not the number of levels.
    /// </summary>
    public int GetMaxLevel()
    {
        return MaxLevel;
    }

    public int GetDefenceDifficultyLevelMax()
    {
        return DefenceDifficultyLevelMax;
    }

    /// <summary>
    /// The item index put in that slot; below 0 for an empty slot.
    /// </summary>
    public int GetItemSlotInfo(int slot)
    {
        return _saveData.itemSlot[slot];
    }

    public bool NoAds()
    {
        return _saveData.noAds;
    }

    public void SetNoAds(bool noAds)
    {
        _saveData.noAds = noAds;
        SaveOption();
    }

    public bool GetShowReviewPopup()
    {
        return _saveData.showReviewPopup;
    }

    public void SaveShowReviewPopup()
    {
        _saveData.showReviewPopup = true;
        SaveOption();
    }

    public int GetCurrentDifficulty()
    {
        return _saveData.difficulty;
    }

    public void SetDifficulty(int difficulty)
    {
        _saveData.difficulty = difficulty;
        SaveOption();
    }

    public bool GetDetaileButtonHold()
    {
        return _saveData.detaileButtonHold;
    }

    public void SetDetaileButtonHold(bool hold)
    {
        _saveData.detaileButtonHold = hold;
        SaveOption();
    }

    public bool GetAllSkillOpen()
    {
        return _saveData.allSkillOpen;
    }

    public void SetAllSkillOpen(bool open)
    {
        _saveData.allSkillOpen = open;
        SaveOption();
    }

    public int GetSelectedSkin()
    {
        return _saveData.selectedSkin;
    }

    /// <summary>
    /// Saved by the caller's SaveOption.
    /// </summary>
    public void SetSelectedSkinIdx(int skinIdx)
    {
        _saveData.selectedSkin = skinIdx;
    }

    public int GetSkinOpenCount()
    {
        return _saveData.skinOpen.Count;
    }

    /// <summary>
    /// The id of the j-th opened skin.
    /// </summary>
    public int GetSkinOpenInfo(int j)
    {
        return _saveData.skinOpen[j];
    }

    public bool GetSkinOpen(int skinIdx)
    {
        return _saveData.skinOpen.Contains(skinIdx);
    }

    /// <summary>
    /// Saved by the caller's SaveOption.
    /// </summary>
    public void AddSkinOpen(int skinIdx)
    {
        _saveData.skinOpen.Add(skinIdx);
    }

    public int GetLastClearLevel()
    {
        return _saveData.lastClearLevel;
    }

    public void SetLastClearLevel(int levelIdx)
    {
        _saveData.lastClearLevel = levelIdx;
        SaveOption();
    }

    public int GetDefenceLevelScore(int difficulty)
    {
        return _saveData.defenceLevelScore[difficulty];
    }

    public void SetDefenceLevelBestScore(int difficulty, int score)
    {
        _saveData.defenceLevelScore[difficulty] = score;
        SaveOption();
    }

    public FileSaveData.CloudSyncType GetCloudSyncType()
    {
        return _saveData.cloudSyncType;
    }

    public void SetCloudSyncType(FileSaveData.CloudSyncType type)
    {
        _saveData.cloudSyncType = type;
        SaveOption();
    }

    private int GetLevelClearInfoIdx(int difficulty, int levelIdx)
    {
        return (difficulty * (MaxLevel + 1) + levelIdx) * (int)LevelClearInfo.End;
    }

    /// <summary>
    /// Fills the list with the player's record of that level, in the order of LevelClearInfo.
    /// </summary>
    public void SetLevelClearInfo(ref List<int> list, int difficulty, int levelIdx)
    {
        int idx = GetLevelClearInfoIdx(difficulty, levelIdx);
        for (int i = 0; i < (int)LevelClearInfo.End; i++)
        {
            list[i] = _saveData.levelClearInfo[idx + i];
        }
    }

    /// <summary>
    /// Merges the cloud's record of that level with the player's: the larger value wins in each entry, and the
    /// result is kept both here and in info. Returns true when the two differed.
    /// </summary>
    public bool CompareLevelInfo(int difficulty, int levelIdx, ref List<int> info)
    {
        bool differ = false;
        int idx = GetLevelClearInfoIdx(difficulty, levelIdx);
        for (int i = 0; i < (int)LevelClearInfo.End; i++)
        {
            int local = _saveData.levelClearInfo[idx + i];
            if (info[i] > local)
            {
                _saveData.levelClearInfo[idx + i] = info[i];
                differ = true;
            }
            else if (info[i] < local)
            {
                info[i] = local;
                differ = true;
            }
        }

        if (differ)
            SaveOption();
        return differ;
    }
}
