/*
 * Runs a hunting-and-merge scene as a singleton. It loads or creates the save data, keeps the
 * merge-area hero soldiers in step with the saved heroAreaList, schedules each level's monster
 * spawns, and moves play between menu, fight and result. Start calls loadGame and then creatLevel,
 * which registers one stg3DTime timer per enemy config and stores that config under the returned
 * timer id for showLevelMonster. Update feeds touches, or mouse button 0, into HandleTouch. In the
 * menu a press, drag and release moves or merges a hero group; in a fight a press retargets the
 * heroes. Spawned controllers in currHeroList and heroAreaList entries must change together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;
using UnityEngine.AI;
using TextFx;
using ES3Internal;
using DarkTonic.CoreGameKit;
using BehaviorDesigner.Runtime.Tactical;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.Movement;
using UnityEngine.UI;

/// <summary>
/// Holds all scene-wide state in public fields and exposes itself through the static Instance.
/// Several methods below read their own fields through Instance, which resolves to this object only
/// when it is the one Awake registered.
/// </summary>
public class idleHeroGameManager : MonoBehaviour
{
    public double heroCash;
    public int heroDiamond;

    /// <summary>
    /// Starting value that Start copies into currFullPowrTime.
    /// </summary>
    public float baseFullPowerTime = 2f;
    public float baseMinPitchPower = 3f;
    public Transform heroMainCamera;
    /// <summary>
    /// World position of the camera, captured in Start before any menu or fight positioning moves
    /// it.
    /// </summary>
    public Vector3 heroMainCameraOriPos;
    public UIController uiController;
    public heroController currHero;
    public GameObject heroGrp;
    /// <summary>
    /// Monsters alive in the current level. showLevelMonster and showLevelTutorialMonster add to
    /// it. creatLevel only clears the list, while showResultMenu despawns each entry before
    /// clearing it. judgeAllMonsterDeath needs it empty.
    /// </summary>
    public List<idleHuntMonsterController> currMonsterList;
    /// <summary>
    /// Every spawned soldier on the merge board, across all areas. Start does not allocate this
    /// list, so it must already exist as a serialized field when loadGame calls creatAreaHeros.
    /// Each spawn adds to it, each despawn in HandleTouch removes from it, and judgeAllHeroDeath
    /// treats an empty list as all heroes dead.
    /// </summary>
    public List<idleHuntHeroController> currHeroList;
    public GameObject monsterSpawenGrp;
    public GameObject sceneGrp;
    public GameObject currScene;
    public List<Transform> spearList;
    public Transform monsterDmgNormalTxtEffect;
    public Transform monsterDmgCriticalTxtEffect;

    public GameObject rabbitConinBlastPrefab;
    public GameObject[] diamondBlastPrefab;
    /// <summary>
    /// Set by the first manager to run Awake; a later manager leaves it pointing at the first one.
    /// </summary>
    public static idleHeroGameManager Instance {  get; private set; }


    public float basePower;
    public float baseMaxPower;
    /// <summary>
    /// Fill time for a shot, reset to baseFullPowerTime in Start.
    /// </summary>
    public float currFullPowrTime;
    /// <summary>
    /// Derived by updateHerosStatus from baseMaxPower and spearPowerLevel.
    /// </summary>
    public float currMaxPower;
    public float basePowerUpdatePercent;

    public int heroBaseBlood;//基础血量
    public int heroBaseBloodUpdateAdd;//每级血量增加数
    public int heroBaseSpearNum;//基础矛数量
    public int heroBaseSpearNumUpdateAdd;//每级矛数量增加数
    public float heroBaseRunSpeed;//基础跑步速度
    public float heroBaseRunSpeedUpdatePercent;//每级跑步速度增加的百分比
    public bool isGameStarted;//是否游戏开始
    public bool currLevelSucceed;//当前关是否成功
    public bool isRevived;//当前关是否复活
    /// <summary>
    /// ES3 file and key shared by loadGame and saveGame. Renaming either one makes loadGame miss
    /// the old save and start a fresh game through creatGameData.
    /// </summary>
    private string gameDataFile = "idleheroBigHunterMergeTribeGameDataFile202011.es3";//游戏数据文件
    private string gameDataTag = "idleheroBigHunterMergeTribeGameData2020";//游戏数据类型名
    /// <summary>
    /// Overwritten with the encoded current time on every call to saveCurrentTimeToString.
    /// </summary>
    private string gameCurrentTimeStr = "2017";//游戏时间

    /// <summary>
    /// Either a component that creatGameData adds to this GameObject or the object ES3 reads back
    /// in loadGame. Nearly every method reads gameData from it, so loadGame must run before any of
    /// them.
    /// </summary>
    public gameSaveData gameStutasData;//游戏存档数据
    /// <summary>
    /// When the saved off time already holds a stamp, saveGame refreshes it only while this is
    /// true.
    /// </summary>
    public bool haveGotOfflineGoldNow;//是否已领取离线数据
    public bool isPhoneVibrate =true;//手机震动

    public heroAttrib attrib;

    /// <summary>
    /// Per-hero stats, filled from base values and upgrade levels by updateHerosStatus.
    /// </summary>
    [System.Serializable]
    public class heroAttrib
    {
        public HERO_TYPE type;
        public int MaxSpearNum;
        public float MaxLife;
        public float currLife;
        public int currSpearNum;
        public float runSpeed;
        public float currShotSpeed;
    }

    [System.Serializable]
    public class monsterAttrib
    {
        public ANIMALL_TYPE monsterType;
        public bool isCanJump;
        public bool isCanTurn;
        public bool isMoving;
        public bool isJumping;
        public bool isTurning;
        public float minAtkDistance;//小于此距离就攻击
        public float minWalkDistance;//大于此距离就行走
        public float MaxWalkSpeed;
        public float MaxRunSpeed;
        public float MaxJumpHight;
        public float MaxLife;
        public float currLife;
        public float currWalkSpeed;
        public float currRunSpeed;
        public string walkingState;
        public string runingState;
        public string closingAnimBoolPar;
        public string runingBoolPar;
        public float atk;
    }

    [System.Serializable]
    public class spearAttrib
    {
        public float baseAttack;//基础攻击
        public float MaxAttack;//最大攻击
        public float currAttack;//当前攻击
        public float MaxSpeed;//最大速度
        public float currSpeed;//当前速度

    }

    [System.Serializable]
    public class heroSkinConfig
    {
        public GameObject prefab;
        public int unLockMoney;
    }

    /// <summary>
    /// One scheduled spawn. spawnTimeDelay goes to the timer that creatLevel creates. enemyType is
    /// cast to int as the index into monsterPrefabs. isBoss makes showLevelMonster apply the boss
    /// changes.
    /// </summary>
    [System.Serializable]
    public class enemyConfig
    {
        public ENEMY_TYPE enemyType;
        public float spawnTimeDelay;
        public bool isBoss;
    }

    /// <summary>
    /// One wave of a level. creatLevel schedules enemyConfigs and bossEnemyConfigs the same way; a
    /// monster becomes a boss only through its isBoss flag, not through which list holds it.
    /// </summary>
    [System.Serializable]
    public class subLevelConfig
    {
        public LEVEL_TYPE levelType;
        public SCENE_TYPE sceneType;
        public enemyConfig[] enemyConfigs;
        public enemyConfig[] bossEnemyConfigs;
    }

    /// <summary>
    /// Indexed by gameLevel - 1. nextLevel wraps gameSubLevel back to 1 after 5, so each level
    /// needs at least five subLevelConfigs for creatLevel to index.
    /// </summary>
    [System.Serializable]
    public class levelConfig
    {
        public subLevelConfig[] subLevelConfigs;
    }

    public heroSkinConfig[] heroSkinConfigs;
    public levelConfig[] levelConfigs;
    public int levelConstantBonus;//通关后固定的奖励倍数
    public int levelAdsBonus;//通过看广告获得的奖励倍数
    public int levelUpBase;//升级的金币基础值
    public int levelUpAdd;//升级一级增长的金币
    /// <summary>
    /// Reset to zero by creatLevel; addTreasureLevelReward adds to it.
    /// </summary>
    public float levelTreasureReward;//当前关卡宝藏奖励
    /// <summary>
    /// Reset to zero by creatLevel and paid out, possibly multiplied, by getLevelReward.
    /// </summary>
    public int levelCurrReward;//当前关卡奖励
    public int levelFailMinReward;//当前关卡失败奖励
    public float baseFuryMaxValue;//怒气的最大值
    /// <summary>
    /// Drained by countFury in 0.1 second steps and clamped at zero.
    /// </summary>
    public float currentFuryValue;//当前怒气值
    public int furySpearBonusMaxNum;//怒气获得矛的最大量
    public int furySpearBonusCurrNum;//当前怒气可获得矛的数量
    public bool isFuryStart;
    public float furyDurationTime;//当前怒气持续时间
    public bool levelDelayFinished;
    public AudioSource bgmController;
    public AudioListener gameAudioListerner;
    public AudioClip bgmFightScene;
    public Transform mapCenter;
    public GameObject wallBrickModle;
    public float drawMinRadius;
    public GameObject currAttackMonster;

    public GameObject[] monsterPrefabs;
    /// <summary>
    /// Prefabs for one hero type, one per level: heroPrefabs[heroType].heroPrefab[level - 1]. A
    /// merge can produce at most level 5, so merged types need five entries.
    /// </summary>
    [System.Serializable]
    public class heroPrefabAttrib
    {
        public GameObject[] heroPrefab;
    }

    public heroPrefabAttrib[] heroPrefabs;
    /// <summary>
    /// Slot layouts by level: heroPosAttribs[level - 1].heroPos[j] is the local position of soldier
    /// j. An area of level N spawns N soldiers, so the layout for level N needs at least N
    /// positions.
    /// </summary>
    [System.Serializable]
    public class heroPosAttrib
    {
        public GameObject[] heroPos;
    }
    public heroPosAttrib[] heroPosAttribs;

    /// <summary>
    /// One hero that getNewHero can hand out. showRate is its relative weight in the draw; heroType
    /// and level choose the prefab and slot layout in addNewHero.
    /// </summary>
    [System.Serializable]
    public class heroArmyAttrib
    {
        public int heroType;
        public int level;
        public float Atk;
        public float showRate;
    }

    [System.Serializable]
    public class heroArmyConfig
    {
        public heroArmyAttrib[] armyAttribs;
    }

    public heroArmyConfig[] heroArmyConfigs;
    /// <summary>
    /// Scratch list holding every heroArmyAttrib, rebuilt on each getNewHero call.
    /// </summary>
    public List<heroArmyAttrib> heroBuyRandomList;

    /// <summary>
    /// One scene root per game level; creatLevel activates only gameScenes[gameLevel - 1].
    /// </summary>
    public GameObject[] gameScenes;
    public GameObject boosCrownEffectPrefab;
    /// <summary>
    /// Awake runs before any Start in the scene, so the singleton is registered before other
    /// objects' Start methods run.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Order matters here. The lists and dictionaries must exist before loadGame and creatLevel
    /// fill them. loadGame must run before creatLevel and setMainMenuCameraPos, because both read
    /// gameStutasData. The game then waits on the main menu with isGameStarted false, so taps go to
    /// the merge board.
    /// </summary>
    void Start()
    {
        spearList = new List<Transform>();
        currMonsterList = new List<idleHuntMonsterController>();
        heroMainCameraOriPos = heroMainCamera.position;
        currFullPowrTime = baseFullPowerTime;
        currLevelSucceed = false;
        isRevived = false;
        loadGame();
        // Keeps the screen from dimming while the game is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Screen rectangle in pixels, taken once here. HandleTouch clamps touch and mouse
        // positions into it before raycasting, because mouse positions can fall outside the
        // window.
        VIEW_PORT_LEFT_BOTTOM = new Vector3(0, 0, 0);
        VIEW_PORT_RIGHT_TOP = new Vector3(Screen.width, Screen.height, 0);
        clampPos = Vector3.zero;
        currAttackMonster = null;
        rabbitRunDistDic = new Dictionary<float, idleHuntMonsterController>();
        rabbitRunDistList = new List<float>();
        levelShowMonsterAtrribDic = new Dictionary<int, enemyConfig>();
        // One slot per merge area, sized from maxMergeAreaNum as it stands at this moment;
        // getNearestMonster indexes it by areaID.
        nearestMonstersArray = new GameObject[maxMergeAreaNum];
        heroBuyRandomList = new List<heroArmyAttrib>();

        creatLevel(gameStutasData.gameData.gameLevel);
        setMainMenuCameraPos();
        isGameStarted = false;
        uiController.showMainMenu();
    }

    public Vector3[] mainMenuCameraPos;
    /// <summary>
    /// Chooses one of three camera spots by unlocked area count: up to 5 uses index 0, 6 to 10 uses
    /// index 1, and anything above uses index 2. With 7 areas unlocked, the camera goes to
    /// mainMenuCameraPos[1]. buyMoreArea repeats the same thresholds.
    /// </summary>
    public void setMainMenuCameraPos()
    {
        if(gameStutasData.gameData.unlockedAreaNum <= 5)
        {
            heroMainCamera.position = mainMenuCameraPos[0];
        }
        else if (gameStutasData.gameData.unlockedAreaNum > 5 && gameStutasData.gameData.unlockedAreaNum <= 10)
        {
            heroMainCamera.position = mainMenuCameraPos[1];
        }
        else
        {
            heroMainCamera.position = mainMenuCameraPos[2];
        }
    }

    public bool isCameraToFightPos;
    /// <summary>
    /// Marks the camera as arrived at the fight view. Until this sets isCameraToFightPos, a tap
    /// during a started game does not reach getPowerMultiNumShot.
    /// </summary>
    public void finishedCameraFight()
    {
        isCameraToFightPos = true;
        uiController.showFightStartMenu();
    }

    /// <summary>
    /// Rebuilds the hero stats from base values and 1-based upgrade levels, so level 1 gives the
    /// base value. Life is heroBaseBlood + (bloodLevel - 1) * heroBaseBloodUpdateAdd: base 100, add
    /// 20 and level 3 give 140. Spear count follows the same pattern. Life and spears are refilled
    /// to their new maximums.
    /// </summary>
    public void updateHerosStatus()
    {
        attrib.currShotSpeed = Instance.basePower;
        attrib.MaxLife = Instance.heroBaseBlood + (Instance.gameStutasData.gameData.bloodLevel - 1) * Instance.heroBaseBloodUpdateAdd;
        attrib.currLife = attrib.MaxLife;
        attrib.MaxSpearNum = Instance.heroBaseSpearNum + (Instance.gameStutasData.gameData.spearNumLevel - 1) * Instance.heroBaseSpearNumUpdateAdd;
        attrib.currSpearNum = attrib.MaxSpearNum;
        // Speed grows by a fraction of the base per level: base 5, percent 0.1 and level 3 give 5
        // + 5 * 2 * 0.1 = 6.
        attrib.runSpeed = Instance.heroBaseRunSpeed + Instance.heroBaseRunSpeed * (Instance.gameStutasData.gameData.runSpeedLevel - 1) * Instance.heroBaseRunSpeedUpdatePercent;
        // Power scales by a factor: baseMaxPower 10, percent 0.05 and level 4 give 10 * 1.15 =
        // 11.5.
        Instance.currMaxPower = Instance.baseMaxPower * (1f+(Instance.gameStutasData.gameData.spearPowerLevel - 1) * Instance.basePowerUpdatePercent);
    }

    /// <summary>
    /// Puts every soldier back on the slot position recorded when it was spawned.
    /// </summary>
    public void resetHeroPos()
    {
        for (int i = 0; i < currHeroList.Count; i++)
        {
            currHeroList[i].transform.localPosition = currHeroList[i].oriLocalPostion;
        }
    }
    
    /// <summary>
    /// Greys out locked areas, then spawns soldiers for every saved heroAreaList entry. An entry of
    /// level N gets N soldiers of heroPrefab[N - 1], each placed on slot heroPos[j] of layout N - 1
    /// under that area's heroGrp. With isInit true, a starter entry is added first. The scene must
    /// contain area0 to area{maxMergeAreaNum - 1}, each with areaOutline and heroGrp children, for
    /// these lookups to succeed.
    /// </summary>
    public void creatAreaHeros(bool isInit)
    {
        Transform heroControllerTran = null;

        for (int i = 0; i < maxMergeAreaNum; i++)
        {
            if (i < gameStutasData.gameData.unlockedAreaNum)
            {
                // A black outline marks an unlocked area, a grey one a locked area.
                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaOutline").gameObject.GetComponent<SpriteRenderer>().color = Color.black;
            }
            else
            {
                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaOutline").gameObject.GetComponent<SpriteRenderer>().color = Color.gray;
            }
        }

        if (isInit)
        {
            // Starter hero for a brand-new save: area 0, level 1, type 0. It is added before the
            // loop so it is spawned with the rest.
            gameSaveData.heroAreaAttribute newHeroAttrib = new gameSaveData.heroAreaAttribute();
            newHeroAttrib.areaID = 0;
            newHeroAttrib.heroAreaLevel = 1;
            newHeroAttrib.heroType = 0;
            gameStutasData.gameData.heroAreaList.Add(newHeroAttrib);
            if (gameStutasData.gameData.heroAreaList.Count > 0)
            {
                for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                {
                    for (int j = 0; j < gameStutasData.gameData.heroAreaList[i].heroAreaLevel; j++)
                    {
                        // Example: an entry of type 1, level 3 in area 4 spawns three copies of
                        // heroPrefabs[1].heroPrefab[2] under area4/heroGrp.
                        heroControllerTran = PoolBoss.Spawn(heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform, heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform.position,
                            heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform.rotation,
                            sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/heroGrp"));

                        // oriLocalPostion is what resetHeroPos restores. belongedToAreaID is the
                        // index getNearestMonster uses to give this soldier its area's target.
                        heroControllerTran.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = heroPosAttribs[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].heroPos[j].transform.localPosition;
                        heroControllerTran.gameObject.GetComponent<idleHuntHeroController>().belongedToAreaID = gameStutasData.gameData.heroAreaList[i].areaID;
                        currHeroList.Add(heroControllerTran.gameObject.GetComponent<idleHuntHeroController>());
                    }
                }
            }
        }
        else
        {
            if (gameStutasData.gameData.heroAreaList.Count > 0)
            {
                for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                {
                    for (int j = 0; j < gameStutasData.gameData.heroAreaList[i].heroAreaLevel; j++)
                    {
                        heroControllerTran = PoolBoss.Spawn(heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform, heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform.position,
                            heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform.rotation,
                            sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/heroGrp"));

                        heroControllerTran.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = heroPosAttribs[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].heroPos[j].transform.localPosition;
                        heroControllerTran.gameObject.GetComponent<idleHuntHeroController>().belongedToAreaID = gameStutasData.gameData.heroAreaList[i].areaID;
                        currHeroList.Add(heroControllerTran.gameObject.GetComponent<idleHuntHeroController>());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a new game. The save data becomes a fresh component on this object, set up by
    /// initGameSaveData, and the board gets its starter hero.
    /// </summary>
    public void creatGameData()
    {
        Debug.Log("Can't load from file " + gameDataFile + " file does not exist, then init all game data.");
        gameStutasData = gameObject.AddComponent<gameSaveData>();
        gameStutasData.initGameSaveData();
        creatAreaHeros(true);
    }

    /// <summary>
    /// Reads the save or starts a new one. Data read from the file gets its gameLevel bounded, its
    /// board respawned, and its music, sound and vibration settings pushed into the UI. The UI
    /// handlers receive the inverse of each stored on/off flag.
    /// </summary>
    public void loadGame()
    {
        if (!ES3.FileExists(gameDataFile))
        {
            creatGameData();
        }
        else
        {
            using (var reader = ES3Reader.Create(gameDataFile))
            {
                gameStutasData = reader.Read<gameSaveData>(gameDataTag);                
                // A stored level beyond the configured list restarts at level 1: with 4 level
                // configs, a saved level 5 becomes 1. gameSubLevel is not checked here.
                if (gameStutasData.gameData.gameLevel > levelConfigs.Length)
                {
                    gameStutasData.gameData.gameLevel = 1;
                }

                creatAreaHeros(false);
                uiController.musicOptionClick(!gameStutasData.gameData.isMusicOn);
                uiController.soundEffectOptionClick(!gameStutasData.gameData.isSoundOn);
                uiController.vibrateOptionClick(!gameStutasData.gameData.isVibrateOn);   
            }
        }
    }

    /// <summary>
    /// Writes the whole save object under gameDataTag after updating the off time. With no stamp
    /// stored yet, the current time is stamped. With one stored, it is replaced only while
    /// haveGotOfflineGoldNow is set, so the earlier stamp survives repeated saves until that flag
    /// is raised. Nothing is written while gameStutasData is null.
    /// </summary>
    public void saveGame()
    {
        if (gameStutasData != null)
        {
            using (var writer = ES3Writer.Create(gameDataFile, new ES3Settings()))
            {
                if (gameStutasData.gameData.currGameOffTime != "")
                {
                    if (haveGotOfflineGoldNow)
                    {
                        gameStutasData.gameData.currGameOffTime = saveCurrentTimeToString();
                    }
                }
                else
                {
                    gameStutasData.gameData.currGameOffTime = saveCurrentTimeToString();
                }              

                writer.Write<gameSaveData>(gameDataTag, gameStutasData);
                writer.Save();
            }
        }
    }

    /// <summary>
    /// Encodes DateTime.Now with ToBinary, which keeps the local time kind and can be turned back
    /// with DateTime.FromBinary. A copy is kept in gameCurrentTimeStr.
    /// </summary>
    string saveCurrentTimeToString()
    {
        gameCurrentTimeStr = System.DateTime.Now.ToBinary().ToString();
        return gameCurrentTimeStr;
    }

    /// <summary>
    /// LeaveGameFlag goes through ES3's default settings with no file named, so it is stored apart
    /// from gameDataFile.
    /// </summary>
    void OnApplicationQuit()
    {
        ES3.Save("LeaveGameFlag", true);
        saveGame();
    }

    void OnApplicationFocus(bool isFocus)
    {
    }

    /// <summary>
    /// On mobile the app can be closed from the background without a quit callback, so the same
    /// flag and save are also written when the app is paused.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            ES3.Save("LeaveGameFlag", true);
            saveGame();
        }
    }

    public void startRefreshUI()
    {
        uiController.refreshGameStatusUI();
    }

    /// <summary>
    /// Ignored while a level result is pending. Otherwise it marks a shot as started, points every
    /// hero at the monster nearest its area, and lets the UI pick the power multiplier.
    /// </summary>
    public void getPowerMultiNumShot()
    {
        if (isWaitingForResult)
        {
            return;
        }
        isStartShot = true;

        getNearestMonster();

        uiController.getPowerMultiNum();
    }

    Ray ray;
    bool isHit;
    Vector3 VIEW_PORT_LEFT_BOTTOM;
    Vector3 VIEW_PORT_RIGHT_TOP;
    /// <summary>
    /// Wall ink available and its cap, both set by updateInkLevel.
    /// </summary>
    public float currInkWallNum;
    public float currMaxInkNum;
    public float[] coinBonusRate;
    Vector3 clampPos;
    public float baseInkWallNum = 14f;
    public float baseWallInkCost = 1f;
    private Vector3 lastWallHitPos = new Vector3(999f, 999f, 999f);
    private Quaternion wallRot = Quaternion.identity;
    public GameObject wallPrefab;
    public GameObject wallCrashEffectPrefab;
    public GameObject heroUpdateEffectPrefab;

    /// <summary>
    /// Despite its name, this is the per-frame input pump. Each touch goes to HandleTouch with its
    /// own phase. With no touches, mouse button 0 stands in as finger 10. GetMouseButton is also
    /// true on the press frame, so a click sends Began and then Moved in the same frame, and the
    /// release sends only Ended.
    /// </summary>
    public void drawDenfenseWall()
    {
        foreach (Touch touch in Input.touches)
        {
            HandleTouch(touch.fingerId, touch.position, touch.phase);
        }

        if (Input.touchCount == 0)
        {
            if (Input.GetMouseButtonDown(0))
            {
                HandleTouch(10, Input.mousePosition, TouchPhase.Began);
            }

            if (Input.GetMouseButton(0))
            {
                HandleTouch(10, Input.mousePosition, TouchPhase.Moved);
            }

            if (Input.GetMouseButtonUp(0))
            {
                HandleTouch(10, Input.mousePosition, TouchPhase.Ended);
            }
        }
    }

    /// <summary>
    /// Scratch pair for getNearestMonster: a distance-to-monster lookup plus the same distances as
    /// a sortable list.
    /// </summary>
    public Dictionary<float, idleHuntMonsterController> rabbitRunDistDic;
    public List<float> rabbitRunDistList;
    public Dictionary<int, enemyConfig> levelShowMonsterAtrribDic;
    /// <summary>
    /// Nearest monster per merge area, indexed by areaID; slots of areas without heroes stay null.
    /// </summary>
    public GameObject[] nearestMonstersArray;

    public int baseCoinNum = 100;

    /// <summary>
    /// Area background materials: [0] normal, [1] the area under the finger, and [2] other areas
    /// holding the same type and level as the dragged hero, which are the valid merge targets.
    /// </summary>
    public Material[] areaMode;
    public float[] PowerMultiNum;
    public float currPowerMultiNum;
    /// <summary>
    /// Handles one input event. During a fight, once the camera has arrived and nothing is
    /// reloading, a press fires a shot. On the main menu, a press picks up the hero group of an
    /// occupied area, a drag previews where it would land, and a release moves it to an empty area
    /// or merges it with an equal one. The drag state carries across calls in currHeroMoveAtrrib,
    /// currHeroMoveGrp and currHeroLocateAreaIndex.
    /// </summary>
    private void HandleTouch(int touchFingerId, Vector3 touch, TouchPhase touchPhase)
    {
        switch (touchPhase)
        {
            case TouchPhase.Began:
                {
                    if (isGameStarted && isCameraToFightPos && !isReloading)
                    {
                        getPowerMultiNumShot();
                    }
                    else
                    {
                        // Heroes can be picked up only while the main menu group is visible.
                        if (uiController.mainMunGrp.activeSelf)
                        {
                            clampPos.x = Mathf.Clamp(touch.x, VIEW_PORT_LEFT_BOTTOM.x, VIEW_PORT_RIGHT_TOP.x);
                            clampPos.y = Mathf.Clamp(touch.y, VIEW_PORT_LEFT_BOTTOM.y, VIEW_PORT_RIGHT_TOP.y);
                            ray = Camera.main.ScreenPointToRay(clampPos);
                            Debug.DrawRay(ray.origin, ray.direction * 10, Color.red);
                            // Only colliders tagged mergeArea count. Such a collider's parent is
                            // the area{n} object that holds heroGrp and areaBg.
                            isHit = Physics.Raycast(ray, out RaycastHit hitInfo);
                            if (isHit && hitInfo.collider.tag == "mergeArea")
                            {
                                // Pressing an empty area starts no drag.
                                if (hitInfo.collider.transform.parent.Find("heroGrp").gameObject.GetComponentInChildren<idleHuntHeroController>() == null)
                                {
                                    return;
                                }
                                currHeroMoveGrp = hitInfo.collider.transform.parent.Find("heroGrp");
                                // Killing any running tween and zeroing the position before the
                                // relative 0.5 lift keeps repeated presses from stacking lifts.
                                currHeroMoveGrp.DOKill();
                                currHeroMoveGrp.localPosition = Vector3.zero;
                                currHeroMoveGrp.DOLocalMoveY(0.5f, 0.2f).SetRelative().SetEase(Ease.Linear);
                                // The area index comes from the parent's name: area12 minus its
                                // first four characters is 12. Areas must therefore be named area
                                // followed by their number.
                                int areaIndex = int.Parse(hitInfo.collider.transform.parent.name.Remove(0, 4));
                                currHeroLocateAreaIndex = areaIndex;
                                // The save entry for this area becomes the dragged hero, and its
                                // level drives the level badge.
                                for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                                {
                                    if (gameStutasData.gameData.heroAreaList[i].areaID == areaIndex)
                                    {
                                        currHeroMoveAtrrib = gameStutasData.gameData.heroAreaList[i];
                                        uiController.showHeroLevelInfor(currHeroMoveAtrrib.heroAreaLevel, currHeroMoveGrp);
                                        break;
                                    }
                                }

                                // Every other area whose hero has the same level and type is
                                // marked as a merge target.
                                for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                                {
                                    if (gameStutasData.gameData.heroAreaList[i].areaID != currHeroMoveAtrrib.areaID)
                                    {
                                        if (gameStutasData.gameData.heroAreaList[i].heroAreaLevel == currHeroMoveAtrrib.heroAreaLevel
                                       && gameStutasData.gameData.heroAreaList[i].heroType == currHeroMoveAtrrib.heroType)
                                        {
                                            sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[2];
                                        }
                                        else
                                        {
                                            sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                                        }
                                    }
                                }

                                hitInfo.collider.gameObject.GetComponent<MeshRenderer>().material = areaMode[1];
                            }
                        }                        
                    }
                }
                break;
            // Drag preview, only while not in a fight. Hovering a locked area leaves everything as
            // it was.
            case TouchPhase.Moved:
                {
                    if (!isGameStarted)
                    {
                        clampPos.x = Mathf.Clamp(touch.x, VIEW_PORT_LEFT_BOTTOM.x, VIEW_PORT_RIGHT_TOP.x);
                        clampPos.y = Mathf.Clamp(touch.y, VIEW_PORT_LEFT_BOTTOM.y, VIEW_PORT_RIGHT_TOP.y);
                        ray = Camera.main.ScreenPointToRay(clampPos);
                        Debug.DrawRay(ray.origin, ray.direction * 10, Color.red);
                        isHit = Physics.Raycast(ray, out RaycastHit hitInfo);
                        if (isHit && hitInfo.collider.tag == "mergeArea")
                        {
                            int currentMergeAreaIndex = int.Parse(hitInfo.collider.transform.parent.name.Remove(0, 4));
                            if (currentMergeAreaIndex >= gameStutasData.gameData.unlockedAreaNum)
                            {
                                return;
                            }
                            currHeroLocateAreaIndex = currentMergeAreaIndex;
                            if (currHeroMoveAtrrib != null && currHeroMoveGrp != null)
                            {
                                if (currentMergeAreaIndex < gameStutasData.gameData.unlockedAreaNum)
                                {
                                    Transform targrAreaGrp = null;
                                    currHeroMoveGrp.DOKill();
                                    // The group stays under its own area and moves only in world
                                    // space. It goes back to its lifted spot over its own area, or
                                    // to the hovered area's heroGrp x and z at height 0.5.
                                    if (currentMergeAreaIndex == currHeroMoveAtrrib.areaID)
                                    {
                                        currHeroMoveGrp.localPosition = new Vector3(0f, 0.5f, 0f);
                                    }
                                    else
                                    {
                                        targrAreaGrp = hitInfo.collider.transform.parent.Find("heroGrp");
                                        currHeroMoveGrp.position = new Vector3(targrAreaGrp.position.x, 0.5f, targrAreaGrp.position.z);
                                    }

                                    // All unlocked backgrounds are reset before the hover and
                                    // merge-target highlights are drawn again, so the highlight
                                    // from the previous hover does not linger.
                                    for (int i = 0; i < gameStutasData.gameData.unlockedAreaNum; i++)
                                    {
                                        sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                                    }

                                    hitInfo.collider.gameObject.GetComponent<MeshRenderer>().material = areaMode[1];

                                    for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                                    {
                                        if (gameStutasData.gameData.heroAreaList[i].areaID != currHeroMoveAtrrib.areaID)
                                        {
                                            if (gameStutasData.gameData.heroAreaList[i].heroAreaLevel == currHeroMoveAtrrib.heroAreaLevel
                                       && gameStutasData.gameData.heroAreaList[i].heroType == currHeroMoveAtrrib.heroType)
                                            {
                                                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[2];
                                            }
                                        }                                                                                                    
                                    }

                                    if (currentMergeAreaIndex != currHeroMoveAtrrib.areaID)
                                    {
                                        sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + currHeroMoveAtrrib.areaID.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                                    }

                                    uiController.showHeroLevelInfor(currHeroMoveAtrrib.heroAreaLevel, currHeroMoveGrp);

                                    // The dragged group is never reparented. The hovered area's
                                    // heroGrp therefore holds only that area's own soldiers,
                                    // except over the source area, where it holds the dragged
                                    // ones.
                                    idleHuntHeroController[] areaHeroControllers = sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + currHeroLocateAreaIndex.ToString() + "/heroGrp").gameObject.GetComponentsInChildren<idleHuntHeroController>();
                                    idleHuntHeroController[] heroControllerArray = currHeroMoveGrp.gameObject.GetComponentsInChildren<idleHuntHeroController>();
                                    // Feedback for the hovered area. An occupied area whose hero
                                    // differs in type or level shows the no-put effect on the
                                    // dragged soldiers. An empty area, the source area or an exact
                                    // match clears it. Example: dragging type 0 level 2 over type
                                    // 0 level 3 shows no-put.
                                    if (areaHeroControllers.Length != 0)
                                    {
                                        for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                                        {
                                            if (gameStutasData.gameData.heroAreaList[i].areaID == currHeroLocateAreaIndex)
                                            {
                                                if (currHeroLocateAreaIndex != currHeroMoveAtrrib.areaID)
                                                {
                                                    if (gameStutasData.gameData.heroAreaList[i].heroType != currHeroMoveAtrrib.heroType
                                                        || gameStutasData.gameData.heroAreaList[i].heroAreaLevel != currHeroMoveAtrrib.heroAreaLevel)
                                                    {
                                                        uiController.heroLevelInforShockEffect(false);
                                                        for (int j = 0; j < heroControllerArray.Length; j++)
                                                        {
                                                            heroControllerArray[j].showNoPutEffect();
                                                        }
                                                        return;
                                                    }
                                                }

                                                uiController.heroLevelInforShockEffect(true);
                                                for (int j = 0; j < heroControllerArray.Length; j++)
                                                {
                                                    heroControllerArray[j].finishNoPutEffect();
                                                }

                                                return;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        uiController.heroLevelInforShockEffect(true);
                                        for (int j = 0; j < heroControllerArray.Length; j++)
                                        {
                                            heroControllerArray[j].finishNoPutEffect();
                                        }
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            // Drop, only outside a fight and only on an unlocked area. The group is first set back
            // at its own area's zero position and the badge is closed. A move or merge then
            // replaces soldiers rather than moving the group.
            case TouchPhase.Ended:
                if (!isGameStarted)
                {
                    if (currHeroMoveAtrrib != null && currHeroMoveGrp != null && currHeroLocateAreaIndex < gameStutasData.gameData.unlockedAreaNum)
                    {
                        idleHuntHeroController areaHeroController = sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + currHeroLocateAreaIndex.ToString() + "/heroGrp").gameObject.GetComponentInChildren<idleHuntHeroController>();
                        idleHuntHeroController[] heroControllerArray = currHeroMoveGrp.gameObject.GetComponentsInChildren<idleHuntHeroController>();
                        currHeroMoveGrp.DOKill();
                        currHeroMoveGrp.localPosition = Vector3.zero;
                        uiController.closeHeroLevelInfor();
                        uiController.heroLevelInforShockEffect(true);
                        for (int j = 0; j < heroControllerArray.Length; j++)
                        {
                            heroControllerArray[j].finishNoPutEffect();
                        }
                        // Empty target: spawn a fresh set for the dragged entry in the target,
                        // point the same save entry at the new area, then despawn the old
                        // soldiers. The loop also clears every unlocked background.
                        if (areaHeroController == null)
                        {
                            for (int i = 0; i < gameStutasData.gameData.unlockedAreaNum; i++)
                            {
                                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                                if (i == currHeroLocateAreaIndex)
                                {
                                    for (int j = 0; j < currHeroMoveAtrrib.heroAreaLevel; j++)
                                    {
                                        Transform soldier = PoolBoss.Spawn(heroPrefabs[currHeroMoveAtrrib.heroType].heroPrefab[currHeroMoveAtrrib.heroAreaLevel - 1].transform, heroPrefabs[currHeroMoveAtrrib.heroType].heroPrefab[currHeroMoveAtrrib.heroAreaLevel - 1].transform.position,
                                        heroPrefabs[currHeroMoveAtrrib.heroType].heroPrefab[currHeroMoveAtrrib.heroAreaLevel - 1].transform.rotation,
                                        sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/heroGrp"));

                                        soldier.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = heroPosAttribs[currHeroMoveAtrrib.heroAreaLevel - 1].heroPos[j].transform.localPosition;
                                        soldier.gameObject.GetComponent<idleHuntHeroController>().belongedToAreaID = i;
                                        soldier.localScale = new Vector3(2.857143f, 0.2f, 2.857143f);

                                        currHeroList.Add(soldier.gameObject.GetComponent<idleHuntHeroController>());
                                    }

                                    if (gameStutasData.gameData.heroAreaList.Contains(currHeroMoveAtrrib))
                                    {
                                        currHeroMoveAtrrib.areaID = i;
                                    }

                                    // currHeroMoveGrp is the source area's heroGrp, so this
                                    // despawns the soldiers left in the source area and drops them
                                    // from currHeroList.
                                    currHeroControllerArray = currHeroMoveGrp.GetComponentsInChildren<idleHuntHeroController>();
                                    if (currHeroControllerArray.Length != 0)
                                    {
                                        for(int j=0; j < currHeroControllerArray.Length; j++)
                                        {
                                            PoolBoss.Despawn(currHeroControllerArray[j].transform);
                                            currHeroList.Remove(currHeroControllerArray[j]);
                                        }                                        
                                    }                                  
                                }
                            }
                        }
                        else
                        {
                            // Occupied target. A merge needs a different area, the same type,
                            // equal levels and a target level of at most 4. Both groups are
                            // despawned, the target entry goes up one level and gets that many new
                            // soldiers, and the dragged entry is removed. Example: two type 1
                            // level 2 heroes leave one level 3 area with three soldiers and an
                            // empty source. Any other case changes no data, and the group stays
                            // home.
                            bool isUpdated = false;
                            for (int i = 0; i < gameStutasData.gameData.heroAreaList.Count; i++)
                            {
                                if (gameStutasData.gameData.heroAreaList[i].areaID == currHeroLocateAreaIndex)
                                {
                                    if (currHeroLocateAreaIndex != currHeroMoveAtrrib.areaID)
                                    {
                                        if (gameStutasData.gameData.heroAreaList[i].heroType == currHeroMoveAtrrib.heroType)
                                        {
                                            if (gameStutasData.gameData.heroAreaList[i].heroAreaLevel <= 4)
                                            {
                                                if (gameStutasData.gameData.heroAreaList[i].heroAreaLevel == currHeroMoveAtrrib.heroAreaLevel)
                                                {                                                    
                                                    currHeroControllerArray = sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/heroGrp").gameObject.GetComponentsInChildren<idleHuntHeroController>();
                                                    if (currHeroControllerArray.Length != 0)
                                                    {
                                                        for(int j=0; j< currHeroControllerArray.Length; j++)
                                                        {
                                                            PoolBoss.Despawn(currHeroControllerArray[j].transform);
                                                            if (currHeroList.Contains(currHeroControllerArray[j]))
                                                            {
                                                                currHeroList.Remove(currHeroControllerArray[j]);
                                                            }
                                                        }                                                        
                                                    }
                                                    gameStutasData.gameData.heroAreaList[i].heroAreaLevel++;
                                                    gameStutasData.gameData.heroAreaList[i].areaID = currHeroLocateAreaIndex;
                                                    // The first merge completes tutorial step 0 and
                                                    // hides its hint.
                                                    if (!isTutorialFinished(0))
                                                    {
                                                        tutorialSetFinished(0);
                                                        uiController.mainMunGrp.transform.Find("tutorialMergeGrp").gameObject.SetActive(false);
                                                    }
                                                    PoolBoss.Spawn(heroUpdateEffect.transform,
                                                      sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString()).position, heroUpdateEffect.transform.rotation);

                                                    for (int j = 0; j < gameStutasData.gameData.heroAreaList[i].heroAreaLevel; j++)
                                                    {
                                                        Transform soldier = PoolBoss.Spawn(heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform, heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform.position,
                                                        heroPrefabs[gameStutasData.gameData.heroAreaList[i].heroType].heroPrefab[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].transform.rotation,
                                                        sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/heroGrp"));



                                                        soldier.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = heroPosAttribs[gameStutasData.gameData.heroAreaList[i].heroAreaLevel - 1].heroPos[j].transform.localPosition;
                                                        soldier.gameObject.GetComponent<idleHuntHeroController>().belongedToAreaID = currHeroLocateAreaIndex;
                                                        soldier.localScale = new Vector3(2.857143f, 0.2f, 2.857143f);

                                                        currHeroList.Add(soldier.gameObject.GetComponent<idleHuntHeroController>());
                                                    }

                                                    currHeroControllerArray = currHeroMoveGrp.GetComponentsInChildren<idleHuntHeroController>();
                                                    if (currHeroControllerArray.Length != 0)
                                                    {
                                                        for(int j=0; j< currHeroControllerArray.Length; j++)
                                                        {
                                                            PoolBoss.Despawn(currHeroControllerArray[j].transform);
                                                            if (currHeroList.Contains(currHeroControllerArray[j]))
                                                            {
                                                                currHeroList.Remove(currHeroControllerArray[j]);
                                                            }
                                                        }
                                                    }

                                                    isUpdated = true;

                                                    sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[i].areaID.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];                                                    
                                                    break;
                                                }
                                                else
                                                {
                                                    for (int j = 0; j < gameStutasData.gameData.unlockedAreaNum; j++)
                                                    {
                                                        sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + j.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                                                    }
                                                    break;
                                                }
                                            }
                                            break;
                                        }                                       
                                    }
                                }

                                // Dropping on its own area ends the search with nothing changed.
                                if(currHeroLocateAreaIndex == currHeroMoveAtrrib.areaID)
                                {
                                    break;
                                }
                            }
                            
                            // After a merge, the dragged hero lives on in the target entry, so its
                            // own entry is dropped from the save.
                            if (gameStutasData.gameData.heroAreaList.Contains(currHeroMoveAtrrib))
                            {
                                if (isUpdated)
                                {
                                    gameStutasData.gameData.heroAreaList.Remove(currHeroMoveAtrrib);
                                }                              
                            }

                           if(gameStutasData.gameData.heroAreaList.Contains(currHeroMoveAtrrib))
                           {
                                if (isUpdated)
                                {
                                    gameStutasData.gameData.heroAreaList.Remove(currHeroMoveAtrrib);
                                }
                            }

                            for (int j = 0; j < gameStutasData.gameData.unlockedAreaNum; j++)
                            {
                                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + j.ToString() + "/areaBg").gameObject.GetComponent<MeshRenderer>().material = areaMode[0];
                            }

                        }
                        // Clearing the drag state makes later Moved and Ended events do nothing
                        // until a new press picks up a hero.
                        currHeroMoveAtrrib = null;
                        currHeroMoveGrp = null;
                    }                   
                }
                break;
            case TouchPhase.Stationary:
            case TouchPhase.Canceled:
            default:
                break;
        }
    }

    /// <summary>
    /// Number of area children looked up by index. Start sizes nearestMonstersArray from it, so
    /// changing it after Start does not resize that array.
    /// </summary>
    public int maxMergeAreaNum = 15;
    public float reloadInterval = 1.5f;

    /// <summary>
    /// Save entry of the hero being dragged, or null when no drag is in progress.
    /// </summary>
    public gameSaveData.heroAreaAttribute currHeroMoveAtrrib;

    /// <summary>
    /// heroGrp of the source area, moved around during a drag and set back on drop.
    /// </summary>
    public Transform currHeroMoveGrp;

    /// <summary>
    /// Area currently under the finger, or the one last hovered.
    /// </summary>
    public int currHeroLocateAreaIndex;

    public idleHuntHeroController[] currHeroControllerArray;


    /// <summary>
    /// For each saved area entry, this measures every live monster's distance to that area and
    /// picks the smallest. It then gives each soldier the pick of its own area. Slots are cleared
    /// first so picks from an earlier call don't remain. If the fight hasn't started or no monsters
    /// are alive, the targets are left as they were.
    /// </summary>
    public void getNearestMonster()
    {
        if (!isGameStarted)
        {
            return;
        }

        if (currMonsterList.Count == 0)
        {
            return;
        }
        rabbitRunDistDic.Clear();
        rabbitRunDistList.Clear();
        for (int i = 0; i < nearestMonstersArray.Length; i++)
        {
            nearestMonstersArray[i] = null;
        }

        for(int j=0; j< gameStutasData.gameData.heroAreaList.Count; j++)
        {
            rabbitRunDistDic.Clear();
            rabbitRunDistList.Clear();
            float currDist = 0f;
            idleHuntMonsterController currMonster;
            for (int i = 0; i < currMonsterList.Count; i++)
            {
                // Adding i * 0.000001 keeps equal distances apart as dictionary keys. Two monsters
                // both 4.0 away become 4.0 and 4.000001, and the earlier one in the list wins.
                // Without it, the second monster would be left out of the dictionary.
                currDist = Vector3.Distance(currMonsterList[i].transform.position, sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + gameStutasData.gameData.heroAreaList[j].areaID.ToString()).position) + (0.000001f * i);
                if (!rabbitRunDistDic.ContainsKey(currDist))
                {
                    rabbitRunDistDic.Add(currDist, currMonsterList[i]);
                }

                if (!rabbitRunDistList.Contains(currDist))
                {
                    rabbitRunDistList.Add(currDist);
                }
            }

            // After sorting, element 0 is the smallest distance, and the dictionary maps it back
            // to its monster.
            rabbitRunDistList.Sort();
            rabbitRunDistDic.TryGetValue(rabbitRunDistList[0], out currMonster);
            // nearestMonstersArray has maxMergeAreaNum slots, so areaID must stay below it.
            nearestMonstersArray[gameStutasData.gameData.heroAreaList[j].areaID] = currMonster.gameObject;
        }        

        for (int i = 0; i < currHeroList.Count; i++)
        {
            currHeroList[i].currHeroAtkMonster = nearestMonstersArray[currHeroList[i].belongedToAreaID];
        }
    }

    public GameObject heroUpdateEffect;
    public GameObject newAreaEffect;
    /// <summary>
    /// Each tutorial step has its own ES3 key in the default save, apart from gameDataFile. A
    /// missing key reads as not finished, and tutorialSetFinished only writes true.
    /// </summary>
    public bool isTutorialFinished(int step)
    {
        bool result = false;
        if (ES3.KeyExists("tutorialFinished" + step.ToString()))
        {
            result = ES3.Load<bool>("tutorialFinished"+step.ToString());
        }

        return result;
    }

    public void tutorialSetFinished(int step)
    {
        ES3.Save("tutorialFinished"+step.ToString(), true);
    }

    /// <summary>
    /// Spawns tutorial monsters from monsterPrefabs[0]. Step 0 spawns one only when none are alive.
    /// It is placed on the line from mapCenter through stackPos, half the gap beyond stackPos:
    /// centre (0,0,0) and stack (2,0,0) give (3,0,0). Step 1 spawns one at a random point between
    /// pos1 and either pos2 or pos6, at most 95% of the way. Other steps do nothing.
    /// </summary>
    public void showLevelTutorialMonster(int step, Vector3 stackPos)
    {
        if (step == 0)
        {
            if (currMonsterList.Count <= 0)
            {
                Vector3 spawnPos = stackPos - (mapCenter.position - stackPos) * 0.5f;
                Transform spiderTran = PoolBoss.Spawn(monsterPrefabs[0].transform, spawnPos, monsterPrefabs[0].transform.rotation);
                spiderTran.GetComponent<idleHuntMonsterController>().oriBurnPos = spawnPos;
                if (spiderTran != null)
                {
                    currMonsterList.Add(spiderTran.GetComponent<idleHuntMonsterController>());
                }
            }
        }
        else if (step == 1)
        {
            Vector3 pos6 = monsterSpawenGrp.transform.Find("spawnPosGrp/pos6").position;
            Vector3 pos2 = monsterSpawenGrp.transform.Find("spawnPosGrp/pos2").position;
            Vector3 posSelected = monsterSpawenGrp.transform.Find("spawnPosGrp/pos1").position;

            float posRandom = UnityEngine.Random.Range(0f, 1f);
            float targetRate = UnityEngine.Random.Range(0, 0.95f);
            if (posRandom < 0.5f)
            {
                posSelected = posSelected + (pos2 - posSelected) * targetRate;
            }
            else
            {
                posSelected = posSelected + (pos6 - posSelected) * targetRate;
            }

            Transform spiderTran = PoolBoss.Spawn(monsterPrefabs[0].transform, posSelected, monsterPrefabs[0].transform.rotation);
            spiderTran.GetComponent<idleHuntMonsterController>().oriBurnPos = posSelected;
            if (spiderTran != null)
            {
                currMonsterList.Add(spiderTran.GetComponent<idleHuntMonsterController>());
            }
        }
    }

    /// <summary>
    /// Timer callback from creatLevel; the timer id finds the enemyConfig stored with it. The
    /// monster spawns at a random point between pos1 and pos2, records that point and starts
    /// moving. A boss is 1.3 times larger, moves at 0.75 of its speed, has double health, and shows
    /// its crown and the boss banner: speed 4 and health 100 become 3 and 200. The entry stays in
    /// the dictionary.
    /// </summary>
    public void showLevelMonster(int levelShowID)
    {
        enemyConfig enemyAttrib;
        levelShowMonsterAtrribDic.TryGetValue(levelShowID,out enemyAttrib);
        Vector3 spawnPos = monsterSpawenGrp.transform.Find("spawnPosGrp/pos1").position;
        Vector3 maxPos = monsterSpawenGrp.transform.Find("spawnPosGrp/pos2").position;
        Vector3 posSelected = spawnPos;
        float randomSetX = UnityEngine.Random.Range(0f,1f);
        posSelected = spawnPos + (maxPos - spawnPos) * randomSetX;
        Transform rabbitTran = PoolBoss.Spawn(monsterPrefabs[(int)enemyAttrib.enemyType].transform, posSelected, monsterPrefabs[(int)enemyAttrib.enemyType].transform.rotation);
        rabbitTran.GetComponent<idleHuntMonsterController>().oriBurnPos = posSelected;
        rabbitTran.GetComponent<idleHuntMonsterController>().startMoveToBarrior();
        if (rabbitTran != null)
        {           
            if (enemyAttrib.isBoss)
            {
                rabbitTran.localScale *= 1.3f;
                rabbitTran.GetComponent<idleHuntMonsterController>().boosCrown.SetActive(true);
                rabbitTran.GetComponent<idleHuntMonsterController>().navMeshAgent.speed *= 0.75f;
                rabbitTran.GetComponent<idleHuntMonsterController>().currentHealth *= 2;
                rabbitTran.GetComponent<idleHuntMonsterController>().isBoss = true;
                uiController.gamestateGrp.transform.Find("bossInfor").gameObject.SetActive(true);
                uiController.gamestateGrp.transform.Find("bossInfor").gameObject.GetComponent<TextFxUGUI>().AnimationManager.PlayAnimation(0f, 0);
            }
            currMonsterList.Add(rabbitTran.GetComponent<idleHuntMonsterController>());
        }

        uiController.refreshGameStatusUI();
    }

    /// <summary>
    /// All input is handled here each frame.
    /// </summary>
    void Update()
    {        
        drawDenfenseWall();
   }

    /// <summary>
    /// Adds to diamonds or to coins in the save data; a negative value subtracts.
    /// </summary>
    public void gameAddMoney(int coinValue, bool isDiamond)
    {
        if (isDiamond)
        {
            gameStutasData.gameData.gameDiamond += coinValue;
        }
        else
        {
            gameStutasData.gameData.gameMoney += coinValue;
        }
    }

    /// <summary>
    /// Resets the per-level flags and rewards, shows the scene for the saved gameLevel, and
    /// schedules the spawns of the saved sub-level. Both values are 1-based: level 2, sub-level 3
    /// uses levelConfigs[1].subLevelConfigs[2]. Live monsters are dropped from the list here, not
    /// despawned.
    /// </summary>
    public void creatLevel(int level)
    {
        levelDelayFinished = false;
        isWaitingForResult = false;
        currLevelSucceed = false;
        isRevived = false;

        levelTreasureReward = 0f;
        levelCurrReward = 0;
        currMonsterList.Clear();
        // Existing timers are cleared before this level's spawns are added, so spawns scheduled in
        // an earlier run do not fire into this one.
        stg3DTime.time.clearAllTimers();

        for (int i = 0; i < gameScenes.Length; i++)
        {
            if (i == (gameStutasData.gameData.gameLevel - 1))
            {
                gameScenes[i].SetActive(true);
            }
            else
            {
                gameScenes[i].SetActive(false);
            }
        }

        int currMonsterIndex = 0;
        for (int i = 0; i < levelConfigs[gameStutasData.gameData.gameLevel - 1].subLevelConfigs[gameStutasData.gameData.gameSubLevel - 1].enemyConfigs.Length; i++)
        {
            // AddTimer returns the id that the callback later receives. Storing the config under
            // that id is how showLevelMonster knows what to spawn.
            currMonsterIndex = stg3DTime.time.AddTimer(levelConfigs[gameStutasData.gameData.gameLevel - 1].subLevelConfigs[gameStutasData.gameData.gameSubLevel - 1].enemyConfigs[i].spawnTimeDelay, 1, (int index) => { showLevelMonster(index); });
            levelShowMonsterAtrribDic.Add(currMonsterIndex, levelConfigs[gameStutasData.gameData.gameLevel - 1].subLevelConfigs[gameStutasData.gameData.gameSubLevel - 1].enemyConfigs[i]);
        }

        for (int i = 0; i < levelConfigs[gameStutasData.gameData.gameLevel - 1].subLevelConfigs[gameStutasData.gameData.gameSubLevel - 1].bossEnemyConfigs.Length; i++)
        {
            currMonsterIndex = stg3DTime.time.AddTimer(levelConfigs[gameStutasData.gameData.gameLevel - 1].subLevelConfigs[gameStutasData.gameData.gameSubLevel - 1].bossEnemyConfigs[i].spawnTimeDelay, 1, (int index) => { showLevelMonster(index); });
            levelShowMonsterAtrribDic.Add(currMonsterIndex, levelConfigs[gameStutasData.gameData.gameLevel - 1].subLevelConfigs[gameStutasData.gameData.gameSubLevel - 1].bossEnemyConfigs[i]);
        }
    }

    /// <summary>
    /// Raises the wall level and restarts the upgrade particle effect; Stop comes before Play so it
    /// replays even while running. Ink is then recomputed at +4% of baseInkWallNum per level: base
    /// 14 at level 5 gives 14 * 1200 / 1000 = 16.8, which also becomes the cap.
    /// </summary>
    public void updateInkLevel()
    {
        gameStutasData.gameData.wallLevel++;
        gameScenes[gameStutasData.gameData.gameLevel - 1].transform.Find("wallBuilding/updateEffect").gameObject.SetActive(true);
        gameScenes[gameStutasData.gameData.gameLevel - 1].transform.Find("wallBuilding/updateEffect").gameObject.GetComponent<ParticleSystem>().Stop();
        gameScenes[gameStutasData.gameData.gameLevel - 1].transform.Find("wallBuilding/updateEffect").gameObject.GetComponent<ParticleSystem>().Play();
        currInkWallNum = baseInkWallNum * (1000f + gameStutasData.gameData.wallLevel * 40f) / 1000f;
        currMaxInkNum = currInkWallNum;
    }

    /// <summary>
    /// Unlocks the next area. The outlines are redrawn, the new-area effect plays on index
    /// unlockedAreaNum - 1, and the camera moves using the same thresholds as setMainMenuCameraPos.
    /// </summary>
    public void buyMoreArea()
    {
        gameStutasData.gameData.unlockedAreaNum++;       
        for (int i = 0; i < maxMergeAreaNum; i++)
        {
            if (i < gameStutasData.gameData.unlockedAreaNum)
            {
                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaOutline").gameObject.GetComponent<SpriteRenderer>().color = Color.black;
                if (i == gameStutasData.gameData.unlockedAreaNum - 1)
                {                   
                    PoolBoss.Spawn(newAreaEffect.transform, sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString()).position, newAreaEffect.transform.rotation);
                }
            }
            else
            {
                sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/areaOutline").gameObject.GetComponent<SpriteRenderer>().color = Color.gray;
            }         
        }

        if (gameStutasData.gameData.unlockedAreaNum <= 5)
        {
            heroMainCamera.position = mainMenuCameraPos[0];
        }
        else if (gameStutasData.gameData.unlockedAreaNum > 5 && gameStutasData.gameData.unlockedAreaNum <= 10)
        {
            heroMainCamera.position = mainMenuCameraPos[1];
        }
        else
        {
            heroMainCamera.position = mainMenuCameraPos[2];
        }
    }

    /// <summary>
    /// First empty unlocked area found by addNewHero; showNewHeroPutEffect reads it later from the
    /// tween callback. When no area is empty, it keeps its previous value. isHasEmptyArea scans the
    /// same way, so it tells whether there is room.
    /// </summary>
    private int lastNewHeroPutAreaID;
    /// <summary>
    /// Weighted draw over all army entries. Each entry in turn gets a roll from 0 to the remaining
    /// weight and wins if the roll is below its own weight; otherwise its weight is taken off.
    /// Weights 6, 3 and 1 give 60%, then 3 of the remaining 4 for 30% of the rest, and 10% for the
    /// last. If every roll fails, entry 0 is used. While heroLevel is 1, the result is
    /// heroArmyConfigs[0].armyAttribs[0].
    /// </summary>
    public heroArmyAttrib getNewHero()
    {
        heroArmyAttrib newHeroTemp = null;
        heroBuyRandomList.Clear();
        float currMaxRate = 0f;
        int buyID = 0;
        for(int i=0; i< heroArmyConfigs.Length; i++)
        {
            for(int j=0; j< heroArmyConfigs[i].armyAttribs.Length; j++)
            {
                currMaxRate += heroArmyConfigs[i].armyAttribs[j].showRate;
                heroBuyRandomList.Add(heroArmyConfigs[i].armyAttribs[j]);
            }
        }

        for(int i=0; i < heroBuyRandomList.Count; i++)
        {
            if (UnityEngine.Random.Range(0f, currMaxRate) < heroBuyRandomList[i].showRate)
            {
                buyID = i;
                break;
            }
            else
            {
                currMaxRate -= heroBuyRandomList[i].showRate;
            }
        }

        newHeroTemp = heroBuyRandomList[buyID];
        if(gameStutasData.gameData.heroLevel == 1)
        {
            newHeroTemp = heroArmyConfigs[0].armyAttribs[0];
        }

        return newHeroTemp;
    }

    /// <summary>
    /// Puts the drawn hero into the first empty unlocked area. It spawns one soldier per level,
    /// adds a matching heroAreaList entry, and drops the group in from 1 unit up, with a 0.4 s
    /// delay and a 0.3 s fall. The effect plays on landing. The fall ends at local y 0, the same
    /// resting height that HandleTouch uses.
    /// </summary>
    public void addNewHero(heroArmyAttrib heroAttrib)
    {
        Transform heroControllerTran = null;
        
        for (int i = 0; i < maxMergeAreaNum; i++)
        {
            if (i < gameStutasData.gameData.unlockedAreaNum)
            {
                idleHuntHeroController heroController = sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/heroGrp").gameObject.GetComponentInChildren<idleHuntHeroController>();
                if (heroController == null)
                {
                    lastNewHeroPutAreaID = i;
                    break;
                }
            }
        }

        {
            gameSaveData.heroAreaAttribute newHeroAttrib = null;

            for (int j = 0; j < heroAttrib.level; j++)
            {
                heroControllerTran = PoolBoss.Spawn(heroPrefabs[heroAttrib.heroType].heroPrefab[heroAttrib.level - 1].transform, heroPrefabs[heroAttrib.heroType].heroPrefab[heroAttrib.level - 1].transform.position,
                    heroPrefabs[heroAttrib.heroType].heroPrefab[heroAttrib.level - 1].transform.rotation,
                    sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + lastNewHeroPutAreaID.ToString() + "/heroGrp"));

                heroControllerTran.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = heroPosAttribs[heroAttrib.level - 1].heroPos[j].transform.localPosition;
                heroControllerTran.gameObject.GetComponent<idleHuntHeroController>().belongedToAreaID = lastNewHeroPutAreaID;
                heroControllerTran.localScale = new Vector3(2.857143f, 0.2f, 2.857143f);
                currHeroList.Add(heroControllerTran.gameObject.GetComponent<idleHuntHeroController>());
            }                        
            
            newHeroAttrib = new gameSaveData.heroAreaAttribute();
            newHeroAttrib.areaID = lastNewHeroPutAreaID;
            newHeroAttrib.heroAreaLevel = heroAttrib.level;
            newHeroAttrib.heroType = heroAttrib.heroType;
            gameStutasData.gameData.heroAreaList.Add(newHeroAttrib);

            Vector3 mergeOriPos = sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + lastNewHeroPutAreaID.ToString() + "/heroGrp").localPosition;
            sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + lastNewHeroPutAreaID.ToString() + "/heroGrp").localPosition = new Vector3(mergeOriPos.x, mergeOriPos.y+1f, mergeOriPos.z);
            sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + lastNewHeroPutAreaID.ToString() + "/heroGrp").DOLocalMoveY(0f, 0.3f).SetDelay(0.4f).SetEase(Ease.InExpo).OnComplete(()=> 
            {
                showNewHeroPutEffect();
            });
        }
    }

    public void showNewHeroPutEffect()
    {
        PoolBoss.Spawn(heroUpdateEffect.transform,
                                      sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + lastNewHeroPutAreaID.ToString()).position, heroUpdateEffect.transform.rotation);
    }

    /// <summary>
    /// heroLevel feeds both the first-draw rule in getNewHero and the amount from
    /// currLevelUpMoney(0).
    /// </summary>
    public void buyMoreHeros()
    {
        gameStutasData.gameData.heroLevel++;
        uiController.showGetArmyMenu();
    }

    /// <summary>
    /// True if some unlocked area has no soldier under its heroGrp.
    /// </summary>
    public bool isHasEmptyArea()
    {
        bool result = false;
        for (int i = 0; i < maxMergeAreaNum; i++)
        {
            if (i < gameStutasData.gameData.unlockedAreaNum)
            {
                idleHuntHeroController heroController = sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i.ToString() + "/heroGrp").gameObject.GetComponentInChildren<idleHuntHeroController>();
                if (heroController == null)
                {
                    result = true;
                    break;
                }
            }            
        }

        return result;
    }

    public void finishLevelDelay()
    {
        levelDelayFinished = true;
    }

    /// <summary>
    /// Starts the fight: the camera tween plays and the menu hides. Shots stay off until
    /// finishedCameraFight sets isCameraToFightPos.
    /// </summary>
    public void startCurrGame()
    {
        isGameStarted = true;

        heroMainCamera.GetComponent<DOTweenAnimation>().DOPlay();
        uiController.mainMunGrp.SetActive(false);
    }

    /// <summary>
    /// Advances the sub-level, rolling from 5 back to 1 into the next level, and past the last
    /// level back to level 1. Level 2 sub 5 becomes level 3 sub 1; with 3 levels, level 3 sub 5
    /// becomes level 1 sub 1. The wrap runs before creatLevel, which indexes the config arrays with
    /// these values.
    /// </summary>
    public void nextLevel()
    {
        gameStutasData.gameData.gameSubLevel++;
        if (gameStutasData.gameData.gameSubLevel > 5)
        {
            gameStutasData.gameData.gameSubLevel = 1;
            gameStutasData.gameData.gameLevel++;
        }
        if (gameStutasData.gameData.gameLevel > levelConfigs.Length)
        {
            gameStutasData.gameData.gameLevel = 1;
        }
        setMainMenuCameraPos();
        resetHeroPos();
        creatLevel(gameStutasData.gameData.gameLevel);
        isGameStarted = false;
        isCameraToFightPos = false;
        isReloading = false;
        uiController.resetUI();
        uiController.showMainMenu();
        // Restarting and then pausing parks the camera tween at its start, ready for the next
        // startCurrGame to play it.
        heroMainCamera.GetComponent<DOTweenAnimation>().DORestart();
        heroMainCamera.GetComponent<DOTweenAnimation>().DOPause();

        for (int i = 0; i < currHeroList.Count; i++)
        {
            currHeroList[i].victoryStop();
        }
    }

    /// <summary>
    /// Returns to the main menu on the same level and sub-level, rebuilding its spawn schedule.
    /// </summary>
    public void backToMenuLevel()
    {
        if (gameStutasData.gameData.gameLevel > levelConfigs.Length)
        {
            gameStutasData.gameData.gameLevel = 1;
        }
        resetHeroPos();
        creatLevel(gameStutasData.gameData.gameLevel);
        setMainMenuCameraPos();
        isGameStarted = false;
        isCameraToFightPos = false;
        uiController.resetUI();
        uiController.showMainMenu();
        heroMainCamera.GetComponent<DOTweenAnimation>().DORestart();
        heroMainCamera.GetComponent<DOTweenAnimation>().DOPause();
    }


    /// <summary>
    /// Replays the current level straight into the fight, skipping the menu and camera move by
    /// setting both fight flags at once.
    /// </summary>
    public void restartLevel()
    {
        if (gameStutasData.gameData.gameLevel > levelConfigs.Length)
        {
            gameStutasData.gameData.gameLevel = 1;
        }

        resetHeroPos();
        creatLevel(gameStutasData.gameData.gameLevel);
        isGameStarted = true;
        isCameraToFightPos = true;
        uiController.resetUI();
        uiController.showFightStartMenu();
    }

    /// <summary>
    /// Saves, returns every pooled object and reloads the scene, so the board and level are rebuilt
    /// from the save through Start.
    /// </summary>
    public void restartScene()
    {
        saveGame();
        PoolBoss.DespawnAllPrefabs();
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Set by showLevelResult and cleared by creatLevel; while it is true, shots and further
    /// results are ignored.
    /// </summary>
    public bool isWaitingForResult;
    public bool isStartShot;
    /// <summary>
    /// Brings the fight back after a loss. It marks the revive, restores currHero, sets
    /// isGameStarted, and hides the result and low-life UI. The aim icon is switched on so its
    /// position can be reset, then hidden again.
    /// </summary>
    public void reviveHero()
    {
        isRevived = true;
        currHero.heroRecovery();
        isGameStarted = true;
        uiController.resultMenu.SetActive(false);
        uiController.gamestateGrp.SetActive(false);
        uiController.aimIcon.SetActive(true);
        uiController.aimIcon.transform.localPosition = Vector3.zero;
        uiController.aimIcon.SetActive(false);
        uiController.lowBloodEffect.SetActive(false);
        uiController.refreshGameStatusUI();
    }

    /// <summary>
    /// Thin wrappers that forward UI actions to currHero.
    /// </summary>
    public void heroShowSpear()
    {
        currHero.showSpear();
    }

    public void heroRunbackStart()
    {
        currHero.backwardStart();
    }

    public void heroRunbackStop()
    {
        currHero.backwardStop();
    }

    public void heroRunforwardStart()
    {
        currHero.forwardStart();
    }

    public void heroRunforwardStop()
    {
        currHero.forwardStop();
    }

    /// <summary>
    /// Manual shots are ignored while fury is active.
    /// </summary>
    public void heroShotSpear()
    {
        if (!isFuryStart)
        {
            currHero.shotSpear();
        }
    }

    /// <summary>
    /// Runs once per result; a pending result or a visible result menu stops it. A win starts the
    /// victory animation on every soldier, and in both cases the menu comes after 2 seconds. Invoke
    /// finds showResultMenu by its name, so renaming that method breaks the delay.
    /// </summary>
    public void showLevelResult(bool isWin)
    {
        if (isWaitingForResult)
        {
            return;
        }
        if (uiController.resultMenu.activeSelf)
        {
            return;
        }
        currLevelSucceed = isWin;
        isWaitingForResult = true;
        CancelInvoke("showResultMenu");
        CancelInvoke("showResultMenu");

        currAttackMonster = null;
        if (currLevelSucceed)
        {
            Instance.allHuntsVictory();
            Instance.Invoke("showResultMenu", 2f);
        }
        else
        {
            Instance.Invoke("showResultMenu", 2f);
        }
    }

    /// <summary>
    /// Ends the fight, despawns every live monster before clearing the list, and shows the result
    /// for currLevelSucceed.
    /// </summary>
    public void showResultMenu()
    {
        isGameStarted = false;

        for (int i = 0; i < currMonsterList.Count; i++)
        {
            PoolBoss.Despawn(currMonsterList[i].transform);
        }
        currMonsterList.Clear();

        uiController.showBattleResultMenu(currLevelSucceed);
    }

    /// <summary>
    /// Win check: no live monsters and no timers left. Between waves the list can be empty while
    /// spawn timers remain, which is why both are checked.
    /// </summary>
    public bool judgeAllMonsterDeath()
    {
        bool result = false;
        if (currMonsterList.Count == 0 && stg3DTime.time.getTimersCount() == 0)
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Lose check: true once no soldier remains in currHeroList.
    /// </summary>
    public bool judgeAllHeroDeath()
    {
        bool result = false;
        if (currHeroList.Count == 0)
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Amount for the two upgrades. Index 0 grows by 5 per heroLevel above 1, and index 1 grows by
    /// 10 per unlocked area above 3. heroLevel 4 gives 115, and 5 unlocked areas give 120. Any
    /// other index gives 0.
    /// </summary>
    public int currLevelUpMoney(int index)
    {
        int result = 0;
        if (index == 0)
        {
            result = 100 + (gameStutasData.gameData.heroLevel - 1) * 5;
        }
        else if (index == 1)
        {
            result = 100 + (gameStutasData.gameData.unlockedAreaNum - 3) * 10;
        }

        return result;
    }

    /// <summary>
    /// Collects treasure money for the level; creatLevel resets it.
    /// </summary>
    public void addTreasureLevelReward(float hitMoney)
    {
        levelTreasureReward += hitMoney;
    }

    /// <summary>
    /// Pays levelCurrReward once, or multiplied by levelAdsBonus for the ad option: a reward of 50
    /// with bonus 3 pays 150.
    /// </summary>
    public void getLevelReward(bool isAdsBonus)
    {
        int bonusMulti = 1;
        if (isAdsBonus)
        {
            bonusMulti = levelAdsBonus;
        }

        gameAddMoney(levelCurrReward * bonusMulti, false);
        uiController.refreshGameStatusUI();
    }

    public void allHuntsRun()
    {
    }

    public void leaderRun()
    {
    }

    public void leaderStop()
    {
    }

    /// <summary>
    /// Reaches the followers through the LeaderFollow task in heroGrp's behaviour tree. It switches
    /// on each follower's own tree and shows its spear. Nothing happens if the tree has no task
    /// named Leader Follow.
    /// </summary>
    public void allFollowHuntsAttack()
    {
        if (heroGrp.GetComponent<BehaviorTree>().FindTaskWithName("Leader Follow") != null)
        {
            if (heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length != 0)
            {
                for (int j = 0; j < heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length; j++)
                {
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[j].Value.GetComponent<BehaviorTree>().enabled = true;
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[j].Value.GetComponent<idleHuntHeroController>().showSpear();
                }
            }
        }
    }

    public void allFollowHuntsAttackStop()
    {
    }

    public void allHuntsStop()
    {
    }

    /// <summary>
    /// Clears the attack target and starts the victory animation on every soldier.
    /// </summary>
    public void allHuntsVictory()
    {
        currAttackMonster = null;
        for (int i = 0; i < currHeroList.Count; i++)
        {
            currHeroList[i].victoryStart();
        }
    }

    /// <summary>
    /// Sets the leader's and each follower's animator speed to 2 and shows their fury effect child,
    /// then starts countFury every 0.1 seconds.
    /// </summary>
    public void allHuntsFuryStart()
    {
        if (heroGrp.GetComponent<BehaviorTree>().FindTaskWithName("Leader Follow") != null)
        {
            if (heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value != null)
            {
                heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value.transform.Find("Stickman_01.c/furyEffect").gameObject.SetActive(true);
                heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value.GetComponent<idleHuntHeroController>().heroAnimatior.speed = 2f;
            }

            if (heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length != 0)
            {
                for (int j = 0; j < heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length; j++)
                {
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[j].Value.transform.Find("Stickman_01.c/furyEffect").gameObject.SetActive(true);
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[j].Value.GetComponent<idleHuntHeroController>().heroAnimatior.speed = 2f;
                }
            }
        }
        InvokeRepeating("countFury", 0.1f, 0.1f);
    }
    /// <summary>
    /// Drains a full fury bar over furyDurationTime: a max of 100 and 5 s give 50 ticks of 2. At
    /// zero it clamps and stops its own repeat, and the UI refreshes on each tick.
    /// </summary>
    public void countFury()
    {
        currentFuryValue -= (baseFuryMaxValue/(furyDurationTime/0.1f) );
        if(currentFuryValue <= 0f)
        {
            currentFuryValue = 0f;
            CancelInvoke("countFury");
        }
        uiController.refreshGameStatusUI();
    }

    /// <summary>
    /// Reverses allHuntsFuryStart by hiding the fury effect and setting animator speed back to 1.
    /// </summary>
    public void allHuntsFuryStop()
    {
        if (heroGrp.GetComponent<BehaviorTree>().FindTaskWithName("Leader Follow") != null)
        {
            if (heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value != null)
            {
                heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value.transform.Find("Stickman_01.c/furyEffect").gameObject.SetActive(false);
                heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().leader.Value.GetComponent<idleHuntHeroController>().heroAnimatior.speed = 1f;
            }

            if (heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length != 0)
            {
                for (int j = 0; j < heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents.Length; j++)
                {
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[j].Value.transform.Find("Stickman_01.c/furyEffect").gameObject.SetActive(false);
                    heroGrp.GetComponent<BehaviorTree>().FindTask<LeaderFollow>().agents[j].Value.GetComponent<idleHuntHeroController>().heroAnimatior.speed = 1f;
                }
            }
        }

    }

    public float heroRandomRadius = 1f;
    public float heroMaxLifeNum = 500f;

    #region ink

    public int maxUpdateLevel = 100;
    public float baseHeroAttack = 50f;
    #endregion ink

    #region move

    /// <summary>
    /// While true, a tap in the fight does not shoot; nextLevel clears it.
    /// </summary>
    public bool isReloading;

    #endregion move
}
