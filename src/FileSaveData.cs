using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The player's values, kept by DataMgr in one file under Application.persistentDataPath.
/// </summary>
[Serializable]
public class FileSaveData
{
    public enum CloudSyncType
    {
        NoneSelect,
        Use,
        NoUse
    }

    public CloudSyncType cloudSyncType = CloudSyncType.NoneSelect;
    public bool noAds;
    public bool showReviewPopup;
    public int difficulty;
    public bool detaileButtonHold;
    public bool allSkillOpen;
    public int selectedSkin;
    public List<int> skinOpen = new List<int>();
    public int lastClearLevel;
    public int[] defenceLevelScore = new int[DataMgr.DefenceDifficultyLevelMax];
    public int[] itemSlot = Enumerable.Repeat(-1, DataMgr.ItemSlotCount).ToArray();
    // The entries of DataMgr.LevelClearInfo for each level, the easy levels first, then the hard ones.
    public int[] levelClearInfo = new int[2 * (DataMgr.MaxLevel + 1) * (int)DataMgr.LevelClearInfo.End];
}
