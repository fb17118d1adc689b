/*
 * Drives the in-game UI of a touch game from one MonoBehaviour. It reads and writes shared state
 * on the idleHeroGameManager singleton and switches named children that it finds by Transform.Find
 * paths. Screen changes (fight, main menu, results, shop, settings) show or hide group objects,
 * then call refreshGameStatusUI, which updates only the groups that are currently active. Timed
 * flows run as Invoke chains: charging repeats increaseShotPower until cancelled, a timing stop
 * runs getPowerMultiNum, then startReloadPower, then finishReloadPower, and a won battle runs
 * showBattleResultMenu, then getScoreMultiResult two seconds later. Purchases, hero claiming and
 * settings toggles write saved game data directly, and many button handlers end by passing a fixed
 * string to CallAndroidUtil.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using BehaviorDesigner.Runtime.Tactical;
using DarkTonic.CoreGameKit;

/// <summary>
/// 游戏界面ui控制器
/// </summary>
public class UIController : MonoBehaviour
{
    // 页面内可用组件
    public GameObject powerIcon;
    public GameObject heroLifeTxt;
    public GameObject spearNumTxt;
    public GameObject levleNumTxt;
    public GameObject monsterBloodBar;
    public GameObject lowBloodEffect;
    public GameObject scratchEffect;
    public GameObject resultMenu;
    public GameObject furyBtn;
    

    public GameObject canvasGrp;
    // UI组件群组
    public GameObject gamestateGrp;
    public GameObject fightStateGrp;
    public GameObject mainMunGrp;
    public GameObject shopMenuGrp;
    public GameObject settingMenuObj;

    // 关联物体
    public GameObject aimIcon;
    public GameObject joystick;
    public GameObject newHeroCameraUI;

    // 设定菜单开关
    public GameObject musicOptionBtn;
    public GameObject soundOptionBtn;
    public GameObject vibrateOptionBtn;

    // 动画控制
    public bool isRaisingPower;
    /// <summary>
    /// Seconds between increaseShotPower ticks. It is also the delay before the first tick and the
    /// divisor that turns the full-charge time into a tick count.
    /// </summary>
    float powerInterval = 0.03f;
    /// <summary>
    /// Speed added on each tick, set by startRaisePower so that charging from basePower reaches
    /// currMaxPower in about currFullPowrTime seconds.
    /// </summary>
    float powerAdd;

    //  ui刷新参数
    // 颜色变化
    public Color normalUpdateColor;
    /// <summary>
    /// Tint for the hero and area buttons when a purchase is not possible; normalUpdateColor is
    /// used when it is.
    /// </summary>
    public Color disableUpdateColor;

    // 结算的数值
    public int currUIResultMoney;

    // 英雄控制
    idleHeroGameManager.heroArmyAttrib newHeroAttribUI;


    // Start is called before the first frame update
    void Start()
    {
        // 初始化操作
        isRaisingPower = false;

        // Listeners are attached in code, so every change to a toggle reaches the matching option
        // handler below, including a change caused by setting isOn in refreshSettingUI.
        musicOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(musicOptionClick));
        soundOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(soundEffectOptionClick));
        vibrateOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(vibrateOptionClick));
        // Music stays paused until showFightStartMenu resumes it, so the first screen starts
        // silent whatever the saved music setting is.
        idleHeroGameManager.Instance.bgmController.Pause();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // 显示战斗开始界面
    public void showFightStartMenu()
    {
        // Hides the result panel and shows the fight HUD before the refresh at the end, because
        // refreshGameStatusUI only updates groups whose activeSelf is true.
        resultMenu.SetActive(false);
        gamestateGrp.SetActive(true);
        // The canvas-level coin display is hidden during a fight; the HUD group has its own money
        // text.
        canvasGrp.transform.Find("coinTxtGrp").gameObject.SetActive(false);
        // 播放游戏bgm
        if (idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn)
        {
            // Checking isPlaying first keeps Play from restarting the track when music is already
            // running.
            if (!idleHeroGameManager.Instance.bgmController.isPlaying)
            {
                idleHeroGameManager.Instance.bgmController.Play();
            }
        }
        else
        {
            idleHeroGameManager.Instance.bgmController.Pause();
        }
        refreshGameStatusUI();
    }

    public void showAimIcon()
    {
    }

    // 释放游戏界中的操作
    public bool getMobileTouched()
    {
        // Scans every current touch and returns true as soon as one that began this frame is over
        // a UI object. Touches in other phases or away from the UI are ignored, and no touches
        // gives false.
        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch currTouch = Input.GetTouch(i);
            if (currTouch.phase == TouchPhase.Began)
            {
                // The finger id is passed so each touch is tested as its own pointer.
                if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(currTouch.fingerId))
                    return true;
            }
        }
        return false;
    }

    // 开始蓄力
    public void startRaisePower()
    {
        // Starts only when the bar is empty. increaseShotPower makes the fill non-zero and only
        // stopRaisePower sets it back to 0, so a second press during a charge does nothing.
        if (powerIcon.GetComponent<Image>().fillAmount == 0) // 防止中途点击
        {
            isRaisingPower = true;
            InvokeRepeating("increaseShotPower", powerInterval, powerInterval);
            // The gain per tick is the power range divided by the number of ticks in a full
            // charge. Example: base 10, max 30, full time 3 s and interval 0.03 s give 100 ticks
            // and 0.2 per tick. The first tick fires one interval later, after this value and the
            // starting speed below are set.
            powerAdd = (idleHeroGameManager.Instance.currMaxPower - idleHeroGameManager.Instance.basePower) / (idleHeroGameManager.Instance.currFullPowrTime / powerInterval);
            // 修改飞镖速度
            idleHeroGameManager.Instance.currHero.currShotSpeed = idleHeroGameManager.Instance.basePower;
        }
    }

    // 提高射出的力度
    public void increaseShotPower()
    {
        // 随时间增加力
        idleHeroGameManager.Instance.currHero.currShotSpeed += powerAdd;
        // Clamps at the maximum and stops the repeating call, so a held charge stays full instead
        // of overshooting; isRaisingPower stays true until stopRaisePower.
        if (idleHeroGameManager.Instance.currHero.currShotSpeed  > idleHeroGameManager.Instance.currMaxPower)
        {
            idleHeroGameManager.Instance.currHero.currShotSpeed = idleHeroGameManager.Instance.currMaxPower;
            CancelInvoke("increaseShotPower");
        }
        // 刷新力量ui
        powerIcon.GetComponent<Image>().fillAmount = idleHeroGameManager.Instance.currHero.currShotSpeed / idleHeroGameManager.Instance.currMaxPower;
        // The fill is speed over max, so the bar starts near basePower/currMaxPower (10/30 ≈ 0.33
        // above), not at zero. The colours split the range into thirds: up to max/3 is red, up to
        // 2·max/3 is yellow, and above that is green. After the clamp every value falls in one
        // band; with max 30, speed 12 is yellow and 25 is green.
        if (idleHeroGameManager.Instance.currHero.currShotSpeed <= idleHeroGameManager.Instance.currMaxPower / 3)
        {
            powerIcon.GetComponent<Image>().color = Color.red;
        }
        else if (idleHeroGameManager.Instance.currHero.currShotSpeed <= 2 * idleHeroGameManager.Instance.currMaxPower / 3 && idleHeroGameManager.Instance.currHero.currShotSpeed > idleHeroGameManager.Instance.currMaxPower / 3)
        {
            powerIcon.GetComponent<Image>().color = Color.yellow;
        }
        else if (idleHeroGameManager.Instance.currHero.currShotSpeed > 2 * idleHeroGameManager.Instance.currMaxPower / 3 && idleHeroGameManager.Instance.currHero.currShotSpeed <= idleHeroGameManager.Instance.currMaxPower)
        {
            powerIcon.GetComponent<Image>().color = Color.green;
        }
        
    }

    // 当蓄力不满3秒，并且将手指放开
    public void stopRaisePower()
    {
        // Cancels the ticks, empties the bar and clears the flag. Resetting fillAmount to 0 is
        // what lets startRaisePower accept the next press. currShotSpeed keeps its last value.
        CancelInvoke("increaseShotPower");
        powerIcon.GetComponent<Image>().fillAmount = 0;
        isRaisingPower = false;
    }

    // 显示主菜单
    public void showMainMenu()
    {
        // Shows the main menu and the canvas coin display and always pauses music, unlike the
        // fight screen, which follows the music setting.
        resultMenu.SetActive(false);
        mainMunGrp.SetActive(true);
        canvasGrp.transform.Find("coinTxtGrp").gameObject.SetActive(true);
        idleHeroGameManager.Instance.bgmController.Pause();
        // The upgrade tutorial overlay appears only in one exact save state: tutorial 1
        // unfinished, hero level 0, stage 1-2.
        if ((!idleHeroGameManager.Instance.isTutorialFinished(1)) && (idleHeroGameManager.Instance.gameStutasData.gameData.heroLevel == 0 && idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel == 1 && idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel == 2))
        {
            mainMunGrp.transform.Find("tutorialUpdateGrp").gameObject.SetActive(true);
        }
        refreshGameStatusUI();
    }
    // 改变怒气
    public void refreshFuryUI()
    {
        // The bar fill is the current fury value over its maximum.
        furyBtn.transform.Find("furyBar").gameObject.GetComponent<Image>().fillAmount = idleHeroGameManager.Instance.currentFuryValue / idleHeroGameManager.Instance.baseFuryMaxValue;
        // While fury is active, a value of zero or below ends it: the flag is cleared, the effect
        // is hidden and the manager's allHuntsFuryStop is called. Nothing here lowers the value
        // itself.
        if (idleHeroGameManager.Instance.isFuryStart)
        {
            if (idleHeroGameManager.Instance.currentFuryValue <= 0)
            {
                idleHeroGameManager.Instance.isFuryStart = false;
                furyBtn.transform.Find("furyEffect").gameObject.SetActive(false);
                idleHeroGameManager.Instance.allHuntsFuryStop();
            }
        }
        else
        {
            if(idleHeroGameManager.Instance.currentFuryValue>= idleHeroGameManager.Instance.baseFuryMaxValue)
            {
                // Outside fury, a full gauge plays the bar tween and shows the hand hint. The
                // furyEffect check skips this while the effect object is still showing.
                if(!furyBtn.transform.Find("furyEffect").gameObject.activeSelf)
                {

                    furyBtn.transform.Find("furyBar").gameObject.GetComponent<DOTweenAnimation>().DOPlay();
                    furyBtn.transform.Find("hand").gameObject.SetActive(true);
                }
            }
        }
        // Money and diamond counts turn red for the whole fury period and white otherwise. This
        // runs on every refresh, so the colour follows isFuryStart.
        if (idleHeroGameManager.Instance.isFuryStart)
        {
            gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
            gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
        }
        else
        {
            gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
            gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        }
    }
    public void clickFuryBtn()
    {
        // Fury starts only when the gauge is full and fury is not already running; otherwise the
        // click only reaches the Android call at the end.
        if (idleHeroGameManager.Instance.currentFuryValue >= idleHeroGameManager.Instance.baseFuryMaxValue)
        {
            if (!idleHeroGameManager.Instance.isFuryStart)
            {
                furyBtn.transform.Find("hand").gameObject.SetActive(false);
                idleHeroGameManager.Instance.isFuryStart = true;
                idleHeroGameManager.Instance.allHuntsFuryStart();
                furyBtn.transform.Find("furyEffect").gameObject.SetActive(true);

                // Pausing the bar tween stops the full-gauge animation that refreshFuryUI started,
                // for as long as fury runs.
                furyBtn.transform.Find("furyBar").gameObject.GetComponent<DOTweenAnimation>().DOPause();
            }
        }
        // Every click passes the same fixed string to the Android bridge, whether or not fury
        // starts.
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    // 用于控制金币和钻石有所变化
    public void showMoneyEffect(bool isDiamond)
    {
        if(isDiamond)
        {
            // DORestart replays the counter tween from its start on each call, so rapid gains
            // restart the effect rather than queue it.
            gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        }
        else
        {
            gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        }
    }
    //  关闭英雄显示等级信息
    public void closeHeroLevelInfor()
    {
        mainMunGrp.transform.Find("heroLevelInforGrp").gameObject.SetActive(false);
    }

    public void heroLevelInforShockEffect(bool isStop)
    {
        // With isStop, restarting and then pausing leaves the tween paused at its starting pose
        // instead of wherever it was mid-shake.
        if(isStop)
        {
            // 播放晃动动画
            mainMunGrp.transform.Find("heroLevelInforGrp/levelBg").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            mainMunGrp.transform.Find("heroLevelInforGrp/levelBg").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        }
        else
        {
            // Otherwise the tween restarts only when it is not already playing, so repeated calls
            // during a shake don't snap it back to the beginning.
            if (!mainMunGrp.transform.Find("heroLevelInforGrp/levelBg").gameObject.GetComponent<DOTweenAnimation>().tween.IsPlaying())
            {
                mainMunGrp.transform.Find("heroLevelInforGrp/levelBg").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            }
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    // 显示英雄的级数 传入的级数说明有几个星星显示出来
    public void showHeroLevelInfor(int heroLevel, Transform heroGrp)
    {
        mainMunGrp.transform.Find("heroLevelInforGrp").gameObject.SetActive(true);
        // Converts the hero's world position to screen pixels and puts the panel above it. The 120
        // offset is in canvas units times the canvas scaleFactor, so at scale 2 the panel sits 240
        // pixels higher.
        Vector3 pos = Camera.main.WorldToScreenPoint(heroGrp.position);
        mainMunGrp.transform.Find("heroLevelInforGrp").position = new Vector3(pos.x, pos.y + 120 * canvasGrp.GetComponent<Canvas>().scaleFactor, pos.z);
        // There are five star slots, star0 to star4, and slot i is lit when i < heroLevel. Level 3
        // lights star0 to star2 and hides star3 and star4; a level of 5 or more lights all of
        // them, and 0 or less lights none.
        for (int i = 0; i < 5; i++)
        {
            if (i < heroLevel)
            {
                mainMunGrp.transform.Find("heroLevelInforGrp/levelBg/star" + i.ToString() + "/star").gameObject.SetActive(true);
            }
            else
            {
                mainMunGrp.transform.Find("heroLevelInforGrp/levelBg/star" + i.ToString() + "/star").gameObject.SetActive(false);
            }
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    // 获得新英雄
    public void getNewHero()
    {
        // Switches the new-army panel from its question-mark state to the reveal state and turns
        // on the separate camera view that shows the spawned model.
        canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp").gameObject.SetActive(true);
        canvasGrp.transform.Find("newArmyMenu/panel_bg/questionMark1").gameObject.SetActive(false);
        canvasGrp.transform.Find("newArmyMenu/claimButton").gameObject.SetActive(true);
        newHeroCameraUI.SetActive(true);
        // 随机获得对应的英雄
        newHeroAttribUI = idleHeroGameManager.Instance.getNewHero();
        // Only types 0, 1 and 2 set a name; any other type leaves whatever text the label already
        // had. The result is kept in newHeroAttribUI so clickClaimHeroBtn can pass the same hero
        // to addNewHero, so this must run before claiming.
        if(newHeroAttribUI.heroType == 0)
        {
            canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp/heroName").gameObject.GetComponent<Text>().text = "超人";
        }
        else if(newHeroAttribUI.heroType == 1)
        {
            canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp/heroName").gameObject.GetComponent<Text>().text = "弓箭手";
        }
        else if (newHeroAttribUI.heroType == 2)
        {
            canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp/heroName").gameObject.GetComponent<Text>().text = "强人";
        }
        // The level label and the count label both show the level value.
        canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp/LvlNum").gameObject.GetComponent<Text>().text = "级数：" + newHeroAttribUI.level.ToString();
        canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp/heroNum").gameObject.GetComponent<Text>().text = "x" + newHeroAttribUI.level.ToString();
        // 显示对应的英雄物体
        Transform newHero = PoolBoss.Spawn(idleHeroGameManager.Instance.heroPrefabs[newHeroAttribUI.heroType].heroPrefab[newHeroAttribUI.level - 1].transform, Vector3.zero, idleHeroGameManager.Instance.heroPrefabs[newHeroAttribUI.heroType].heroPrefab[newHeroAttribUI.level - 1].transform.rotation, newHeroCameraUI.transform.Find("newHeroArmyGrp"));
        // The prefab is picked by type and by level - 1, so level must be at least 1 and within
        // that type's prefab list. After spawning under newHeroArmyGrp, the position is forced to
        // the parent's origin, and the controller's stored original position is set to match.
        newHero.localPosition = Vector3.zero;
        newHero.gameObject.GetComponent<idleHuntHeroController>().oriLocalPostion = Vector3.zero;
        // Scale is copied from the prefab so the preview model keeps the prefab's own size under
        // its new parent.
        newHero.localScale = idleHeroGameManager.Instance.heroPrefabs[newHeroAttribUI.heroType].heroPrefab[newHeroAttribUI.level - 1].transform.localScale;
    }

    public void clickClaimHeroBtn()
    {
        // Puts the panel back in its question-mark state for the next reveal.
        canvasGrp.transform.Find("newArmyMenu/panel_bg/heroInforGrp").gameObject.SetActive(false);
        canvasGrp.transform.Find("newArmyMenu/panel_bg/questionMark1").gameObject.SetActive(true);
        // 把newHeroArmyGrp 中得物体给delete 掉
        idleHuntHeroController oldNewHero = newHeroCameraUI.transform.Find("newHeroArmyGrp").gameObject.GetComponentInChildren<idleHuntHeroController>();
        // Only the first idleHuntHeroController found under newHeroArmyGrp goes back to the pool;
        // if nothing was spawned, this step is skipped.
        if(oldNewHero != null)
        {
            PoolBoss.Despawn(oldNewHero.transform, false);
        }
        // The preview view is hidden, the stored hero is added to the game, and then the panel and
        // its claim button are closed.
        newHeroCameraUI.SetActive(false);
        // 关闭界面
        idleHeroGameManager.Instance.addNewHero(newHeroAttribUI);
        canvasGrp.transform.Find("newArmyMenu/claimButton").gameObject.SetActive(false);
        canvasGrp.transform.Find("newArmyMenu").gameObject.SetActive(false);
        // 如果是第一次获得英雄
        if(idleHeroGameManager.Instance.gameStutasData.gameData.heroLevel == 1 && !idleHeroGameManager.Instance.isTutorialFinished(0))
        {
            // Reaching hero level 1 with tutorial 0 unfinished opens the merge tutorial;
            // refreshGameStatusUI applies the same test on every main-menu refresh.
            mainMunGrp.transform.Find("tutorialMergeGrp").gameObject.SetActive(true);
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    // 强制显示获得新英雄
    public void showGetArmyMenu()
    {
        canvasGrp.transform.Find("newArmyMenu").gameObject.SetActive(true);
    }

    /// <summary>
    /// Grades where the timing arrow stopped, stores the matching multiplier on the manager and
    /// begins the reload sequence.
    /// </summary>
    public void getPowerMultiNum()
    {
        // start的时候将反馈感信息关闭
        if (gamestateGrp.transform.Find("powerGrp/Des").gameObject.activeSelf)
        {
            gamestateGrp.transform.Find("powerGrp/Des").gameObject.SetActive(false);
        }
        // Pausing the tween freezes the arrow, so the anchoredPosition read below is the stop
        // point.
        gamestateGrp.transform.Find("powerGrp/arrow").gameObject.GetComponent<DOTweenAnimation>().DOPause();

        // Reload chain: after 0.2 s startReloadPower shows the mask, and after another
        // reloadInterval finishReloadPower clears isReloading and restarts the arrow, so the next
        // shot waits 0.2 + reloadInterval seconds. isReloading is set now so the wait applies at
        // once.
        Invoke("startReloadPower", 0.2f);
        idleHeroGameManager.Instance.isReloading = true;
        // 显示发射力道的数值
        Vector2 arrowPos = gamestateGrp.transform.Find("powerGrp/arrow").gameObject.GetComponent<RectTransform>().anchoredPosition;
        float redWidth = gamestateGrp.transform.Find("powerGrp/red").gameObject.GetComponent<RectTransform>().rect.width;
        float orangeWidth = gamestateGrp.transform.Find("powerGrp/orange1").gameObject.GetComponent<RectTransform>().rect.width;
        // Zones are measured from x = 0: inside half the red width is perfect, one orange width
        // further on either side is good, and everything else is a miss. With red 100 and orange
        // 50, x = 30 is perfect, x = -60 is good and x = 80 is a miss; the edges x = ±50 count as
        // good.
        if (arrowPos.x < redWidth / 2 && arrowPos.x > -redWidth / 2)
        {
            // PowerMultiNum holds the three multipliers in the order perfect, good, miss.
            idleHeroGameManager.Instance.currPowerMultiNum = idleHeroGameManager.Instance.PowerMultiNum[0];
            // 显示perfect
            gamestateGrp.transform.Find("powerGrp/PerfectInfor").gameObject.SetActive(true);
        }
        else if ((arrowPos.x < redWidth / 2 + orangeWidth && arrowPos.x >= redWidth / 2) || (arrowPos.x > -(redWidth / 2 + orangeWidth) && arrowPos.x <= -redWidth / 2))
        {
            idleHeroGameManager.Instance.currPowerMultiNum = idleHeroGameManager.Instance.PowerMultiNum[1];
            // 显示good
            gamestateGrp.transform.Find("powerGrp/GoodInfor").gameObject.SetActive(true);
        }
        else
        {
            idleHeroGameManager.Instance.currPowerMultiNum = idleHeroGameManager.Instance.PowerMultiNum[2];
            // 显示miss
            gamestateGrp.transform.Find("powerGrp/MissInfor").gameObject.SetActive(true);
        }
    }

    public void startReloadPower()
    {
        // Shows the mask over the power bar for the reload period.
        gamestateGrp.transform.Find("powerGrp/powerIntervalMask").gameObject.SetActive(true);
        Invoke("finishReloadPower", idleHeroGameManager.Instance.reloadInterval);
    }

    public void finishReloadPower()
    {
        // Clears isReloading and isStartShot and restarts the arrow, which ends the sequence that
        // getPowerMultiNum began.
        idleHeroGameManager.Instance.isReloading = false;

        gamestateGrp.transform.Find("powerGrp/arrow").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        gamestateGrp.transform.Find("powerGrp/powerIntervalMask").gameObject.SetActive(false);
        idleHeroGameManager.Instance.isStartShot = false;
    }

    // 刷新ui
    public void refreshGameStatusUI()
    {
        // The canvas coin text is always updated, even when its group is hidden; every other
        // section below runs only for groups that are active.
        canvasGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney.ToString();
        if (gamestateGrp.activeSelf)
        {
            // The label uses the 1-based stage and sub-stage, for example "关卡 2-3".
            gamestateGrp.transform.Find("LvelNum").gameObject.GetComponent<TextMeshProUGUI>().text = "关卡 " + idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel.ToString() + "-" + idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel;
            // 设定进度条
            int allEnemyNum = idleHeroGameManager.Instance.levelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].subLevelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel - 1].enemyConfigs.Length + idleHeroGameManager.Instance.levelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].subLevelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel - 1].bossEnemyConfigs.Length;
            // Progress is (enemy count minus the active timer count from stg3DTime) divided by the
            // enemy count, where the count adds regular and boss entries. For example, 8 enemies
            // plus 2 bosses with 4 timers gives (10 - 4) / 10 = 0.6. Stage and sub-stage are
            // 1-based, hence the - 1 indexes; with no entries the float division gives 0/0, which
            // is NaN.
            gamestateGrp.transform.Find("progressGrp/progrssBg").gameObject.GetComponent<EnergyBar>().ValueF = (float)(allEnemyNum - stg3DTime.time.getTimersCount()) / allEnemyNum;
            // Fury UI is refreshed from here only while the HUD is active.
            refreshFuryUI();
        }
        if (mainMunGrp.activeSelf)
        {
            // 刷新价格
            mainMunGrp.transform.Find("getHeroButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.currLevelUpMoney(0).ToString();
            // Index 0 prices a new hero and index 1 a new area, matching the indexes that
            // clickUpdateBtn uses.
            mainMunGrp.transform.Find("getAreaButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.currLevelUpMoney(1).ToString();

            // 改变不同ui颜色
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= idleHeroGameManager.Instance.currLevelUpMoney(0) && idleHeroGameManager.Instance.isHasEmptyArea())
            {
                // A hero is buyable only with enough money and a free area. clickUpdateBtn uses
                // the same two tests, so the button's look and its action agree.
                mainMunGrp.transform.Find("getHeroButton").gameObject.GetComponent<Image>().color = normalUpdateColor;
                mainMunGrp.transform.Find("getHeroButton/iconUpdateNotice").gameObject.SetActive(true);
                mainMunGrp.transform.Find("getHeroButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
            }
            else
            {
                mainMunGrp.transform.Find("getHeroButton").gameObject.GetComponent<Image>().color = disableUpdateColor;
                mainMunGrp.transform.Find("getHeroButton/iconUpdateNotice").gameObject.SetActive(false);
                mainMunGrp.transform.Find("getHeroButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
            }
            // The area button needs enough money and fewer unlocked areas than maxMergeAreaNum.
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= idleHeroGameManager.Instance.currLevelUpMoney(1) && idleHeroGameManager.Instance.gameStutasData.gameData.unlockedAreaNum < idleHeroGameManager.Instance.maxMergeAreaNum)
            {
                mainMunGrp.transform.Find("getAreaButton").gameObject.GetComponent<Image>().color = normalUpdateColor;
                mainMunGrp.transform.Find("getAreaButton/iconUpdateNotice").gameObject.SetActive(true);
                mainMunGrp.transform.Find("getAreaButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
            }
            else
            {
                mainMunGrp.transform.Find("getAreaButton").gameObject.GetComponent<Image>().color = disableUpdateColor;
                mainMunGrp.transform.Find("getAreaButton/iconUpdateNotice").gameObject.SetActive(false);
                mainMunGrp.transform.Find("getAreaButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
                // Once every area is unlocked the button still looks disabled, but its price turns
                // white rather than red, so red price text means only that money is short.
                if(idleHeroGameManager.Instance.gameStutasData.gameData.unlockedAreaNum>= idleHeroGameManager.Instance.maxMergeAreaNum)
                {
                    mainMunGrp.transform.Find("getAreaButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
                }
            }
            // 如果是第一次开启合并阵地
            if (idleHeroGameManager.Instance.gameStutasData.gameData.heroLevel == 1 && !idleHeroGameManager.Instance.isTutorialFinished(0))
            {
                mainMunGrp.transform.Find("tutorialMergeGrp").gameObject.SetActive(true);
            }
        }
        // The shop has its own money text, which is refreshed only while the shop is open.
        if (shopMenuGrp.activeSelf)
        {
            // 刷新价格
            shopMenuGrp.transform.Find("moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney.ToString();
        }
    }
    

    public void refreshResultMenu()
    {
        
    }

    public void clickAdsBonusBtn()
    {
        
    }
    // 游戏界面升级和购买按钮
    public void clickUpdateBtn(int index)
    {
        // The price is read before the index test, so any index other than 0 or 1 buys nothing but
        // still reaches the Android call at the end.
        int Money = idleHeroGameManager.Instance.currLevelUpMoney(index);
        if (index == 0)
        {
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= Money && idleHeroGameManager.Instance.isHasEmptyArea())
            {
                // Money is deducted here before buyMoreHeros runs. The refresh that follows
                // updates the menu while it is still active, and only then is the menu hidden.
                idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= Money;
                idleHeroGameManager.Instance.buyMoreHeros();
                refreshGameStatusUI();
                mainMunGrp.SetActive(false);

                // The first hero purchase marks tutorial 1 finished and hides its overlay, so
                // showMainMenu won't show it again.
                if (!idleHeroGameManager.Instance.isTutorialFinished(1))
                {
                    mainMunGrp.transform.Find("tutorialUpdateGrp").gameObject.SetActive(false);
                    idleHeroGameManager.Instance.tutorialSetFinished(1);
                }
            }
        }
            
        else if (index == 1)
        {
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= Money && idleHeroGameManager.Instance.gameStutasData.gameData.unlockedAreaNum < idleHeroGameManager.Instance.maxMergeAreaNum)
            {
                // The same gates as the area button in refreshGameStatusUI; unlike a hero
                // purchase, the menu stays open.
                idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= Money;
                idleHeroGameManager.Instance.buyMoreArea();
                refreshGameStatusUI();
            }
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
    // 显示抓痕
    public void showScrach()
    {
        // A scratch that is already showing is left as it is; resetUI hides it so the next call
        // can show a new one with a fresh random roll about the z axis.
        if (!scratchEffect.activeSelf)
        {
            float randomAngle = Random.Range(0f, 360f);
            scratchEffect.SetActive(true);
            scratchEffect.transform.localEulerAngles = new Vector3(0f, 0f, randomAngle);
        }
    }
    // 关闭商店菜单
    public void clickShopCloseMenu()
    {
        // Closing the shop goes back to the HUD only when the fight group is not active.
        if (!fightStateGrp.activeSelf)
        {
            gamestateGrp.SetActive(true);
        }
        shopMenuGrp.SetActive(false);
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    // 显示每次战斗结束后的结果
    public void showBattleResultMenu(bool isSucceed)
    {
        // Shows the coin display and result panel, hides the HUD, and clears both the win and lose
        // groups before one is chosen below.
        canvasGrp.transform.Find("coinTxtGrp").gameObject.SetActive(true);
        resultMenu.SetActive(true);
        gamestateGrp.SetActive(false);
        resultMenu.transform.Find("looseGrp").gameObject.SetActive(false);
        resultMenu.transform.Find("winGrp").gameObject.SetActive(false);
        idleHeroGameManager.Instance.bgmController.Pause();
        resultMenu.transform.Find("levelProcessGrp/levelNumBg/levelTxt").gameObject.GetComponent<Text>().text = idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel.ToString();
        // Five sub-stage markers: earlier sub-stages show as passed, the current one only on
        // success, and later ones never. On sub-stage 3, a loss lights markers 1 and 2, and a win
        // lights 1 to 3.
        for (int i = 0; i < 5; i++)
        {
            if (i + 1 == idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel)
            {
                if (isSucceed)
                {
                    resultMenu.transform.Find("levelProcessGrp/levelNumSubBg" + (i + 1).ToString() + "/passInforGrp").gameObject.SetActive(true);
                }
                else
                {
                    resultMenu.transform.Find("levelProcessGrp/levelNumSubBg" + (i + 1).ToString() + "/passInforGrp").gameObject.SetActive(false);
                }
            }
            else if (i + 1 < idleHeroGameManager.Instance.gameStutasData.gameData.gameSubLevel)
            {
                resultMenu.transform.Find("levelProcessGrp/levelNumSubBg" + (i + 1).ToString() + "/passInforGrp").gameObject.SetActive(true);
            }
            else
            {
                resultMenu.transform.Find("levelProcessGrp/levelNumSubBg" + (i + 1).ToString() + "/passInforGrp").gameObject.SetActive(false);
            }
        }
        if (isSucceed)
        {
            // 播放preview的动画
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            resultMenu.transform.Find("winGrp").gameObject.SetActive(true);
            // The base reward is baseCoinNum plus 20 for each stage after the first; with
            // baseCoinNum 100 on stage 4, the text reads +160.
            resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = "+" + (idleHeroGameManager.Instance.baseCoinNum + (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1) * 20).ToString();
            // The three slot tweens spin for 2 seconds before getScoreMultiResult picks the
            // multiplier.
            Invoke("getScoreMultiResult", 2f);
            // Restarting and then pausing parks the money tween at its start until
            // getScoreMultiResult plays it.
            resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        }
        else
        { 
            resultMenu.transform.Find("looseGrp").gameObject.SetActive(true);
        }
    }

    public void getScoreMultiResult()
    {
        // 回复动画状态
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        float randomValue = Random.Range(0f, 1f);
        int defaultResultMoney = idleHeroGameManager.Instance.baseCoinNum + (idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1) * 20;
        // Both tests use the same roll, so coinBonusRate works as cumulative thresholds: with [2]
        // = 0.1 and [1] = 0.4, triple pays 10% of the time, double 30% and single 60%. If [1] is
        // not above [2], double can't be picked.
        if (randomValue < idleHeroGameManager.Instance.coinBonusRate[2])
        {
            // 获得3倍
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").localPosition = new Vector3(0f, 0f, 0f);
            // The winning slot sits at y = 0, and the other two sit at +102.5 and -102.5, one
            // above it and one below.
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").localPosition = new Vector3(0f, 102.5f, 0f);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").localPosition = new Vector3(0f, -102.5f, 0f);
            currUIResultMoney = 3 * defaultResultMoney;
        }
        else if (randomValue < idleHeroGameManager.Instance.coinBonusRate[1])
        {
            // 获得2倍
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").localPosition = new Vector3(0f, 0f, 0f);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").localPosition = new Vector3(0f, 102.5f, 0f);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").localPosition = new Vector3(0f, -102.5f, 0f);
            currUIResultMoney = 2 * defaultResultMoney;
        }
        else
        {
            // 获得1倍
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score1").localPosition = new Vector3(0f, 0f, 0f);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score2").localPosition = new Vector3(0f, 102.5f, 0f);
            resultMenu.transform.Find("winGrp/scoreSlotGrp/slotBg/score3").localPosition = new Vector3(0f, -102.5f, 0f);
            currUIResultMoney = 1 * defaultResultMoney;
        }
        // The continue button is revealed here and hidden again by resetUI. The amount is only
        // stored in currUIResultMoney; it is added to the player's money by uiAddMoneyEffect.
        resultMenu.transform.Find("winGrp/continueButton").gameObject.SetActive(true);
        resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = "+" + currUIResultMoney.ToString();
        resultMenu.transform.Find("winGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DOPlay();
        refreshGameStatusUI();
    }
    // 添加金钱的效果
    public void uiAddMoneyEffect()
    {
        // Adds the amount picked by getScoreMultiResult. currUIResultMoney isn't cleared here, so
        // each call adds the last stored amount.
        idleHeroGameManager.Instance.gameAddMoney(currUIResultMoney, false);
        refreshGameStatusUI();
    }

    // 重置ui 用于重新开始
    public void resetUI()
    {
        // Hides the continue button, boss info and scratch so a new round starts without leftovers
        // from the last one.
        resultMenu.transform.Find("winGrp/continueButton").gameObject.SetActive(false);
        gamestateGrp.transform.Find("bossInfor").gameObject.SetActive(false);
        scratchEffect.SetActive(false);
    }

    // 展示设带你UI界面
    public void openSettingMenu()
    {
        // The menu is shown before refreshing because refreshSettingUI does nothing while the menu
        // is inactive.
        settingMenuObj.SetActive(true);
        refreshSettingUI();
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    public void refreshSettingUI()
    {
        if (settingMenuObj.activeSelf)
        {
            // The toggles are inverted: isOn means the option is off. Setting isOn to a different
            // value fires the listeners added in Start, so the handlers write back the same saved
            // flag and call the Android bridge.
            musicOptionBtn.GetComponent<Toggle>().isOn = !idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn;
            soundOptionBtn.GetComponent<Toggle>().isOn = !idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn;
            vibrateOptionBtn.GetComponent<Toggle>().isOn = !idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn;
        }
    }

    // 点击音乐按钮
    public void musicOptionClick(bool isOn)
    {
        // 选中关闭音乐
        if (!isOn)
        {
            // Unchecked means music on. The track starts only if it is not already playing and the
            // fight group is active, but the saved flag is set either way.
            if (!idleHeroGameManager.Instance.bgmController.isPlaying && fightStateGrp.activeSelf)
            {
                idleHeroGameManager.Instance.bgmController.Play();
            }
            idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn = true;
        }
        else
        {
            // Checked means music off: the track is paused and the saved flag cleared.
            idleHeroGameManager.Instance.bgmController.Pause();
            idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn = false;
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    // 点击音效按钮
    public void soundEffectOptionClick(bool isOn)
    {
        // 选中关闭音效
        if (!isOn)
        {
            // Unpausing AudioListener resumes game audio, and the Background_on child mirrors the
            // on state.
            AudioListener.pause = false;
            soundOptionBtn.transform.Find("Background_on").gameObject.SetActive(true);
            idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn = true;
        }
        else
        {
            AudioListener.pause = true;
            soundOptionBtn.transform.Find("Background_on").gameObject.SetActive(false);
            idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn = false;
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    // 点击震动按钮
    public void vibrateOptionClick(bool isOn)
    {
        // 选中关闭震动
        if (!isOn)
        {
            // Both the runtime vibration flag and the saved flag are updated, so the current
            // session and the saved data agree.
            idleHeroGameManager.Instance.isPhoneVibrate = true;
            idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn = true;
        }
        else
        {
            idleHeroGameManager.Instance.isPhoneVibrate = false;
            idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn = false;
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }
}
