/*
 * Holds the save payload: a per-area hero record and a status object with game progress, upgrade
 * levels, currency and settings toggles. initGameSaveData builds a fresh default status object and
 * stores it in gameData.
 */
using System.Collections.Generic;
using UnityEngine;


public class gameSaveData : MonoBehaviour
{

    //游戏存档内容结构体

    [System.Serializable]

    public class heroAreaAttribute
    {
        public int areaID;
        public int heroType;
        public int heroAreaLevel;
    }

    public class gameSaveStatus
    {

        public int gameLevel;
        public int gameSubLevel;
        public bool isRemovedAds;
        public int bloodLevel;
        public int spearNumLevel;
        public int spearPowerLevel;
        public int runSpeedLevel;
        public int choosenSkinIndex;
        public int choosenSpearSkinIndex;
        public string currGameOffTime;
        public int gameMoney;
        public int gameDiamond;
        public bool isMusicOn;
        public bool isSoundOn;
        public bool isVibrateOn;

        public int heroLevel;
        public int wallLevel;
        public int dizzyLevel;
        public int unlockedAreaNum;

        public List<heroAreaAttribute> heroAreaList;
        public int areaLevel;



    }

    //游戏存档内容初始化

    public void initGameSaveData()
    {
        // Replaces the whole gameData object, so any code still holding the old instance keeps the
        // old values.
        gameData = new gameSaveStatus();
        gameData.currGameOffTime = "";
        // Fields not set here, such as choosenSpearSkinIndex, gameMoney and gameDiamond, keep the
        // C# default of 0.
        gameData.gameLevel = 1;
        gameData.gameSubLevel = 1;
        gameData.isRemovedAds = false;
        // Upgrade levels start at 1 because heroController's stat formulas use (level - 1), so
        // level 1 gives exactly the base values.
        gameData.bloodLevel = 1;
        gameData.spearNumLevel = 1;
        gameData.spearPowerLevel = 1;
        gameData.runSpeedLevel = 1;
        gameData.choosenSkinIndex = 0;
        gameData.isMusicOn = true;
        gameData.isSoundOn = true;
        gameData.isVibrateOn = true;

        gameData.wallLevel = 0;
        gameData.dizzyLevel = 0;
        gameData.heroLevel = 0;
        gameData.areaLevel = 0;
        // Three areas count as unlocked even though heroAreaList starts empty.
        gameData.unlockedAreaNum = 3;
        gameData.heroAreaList = new List<heroAreaAttribute>();

    }

    /// <summary>
    /// Stays null until initGameSaveData runs or something assigns it.
    /// </summary>
    public gameSaveStatus gameData;


}
