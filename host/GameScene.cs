// The host's part of the Unity scene: builds in code every object, child and component the game's
// scripts look up, with plain values for the Inspector data. No art: objects have no meshes.
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tactical;
using DG.Tweening;
using DG.Tweening.Core;
using EnergyBarToolkit;
using TextFx;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene in code through the helpers below. Object names and paths matter because
/// Player and the game's scripts find objects by them; for example, Player.AreaScreenPoint looks up
/// BaseTribeGrp/mergeArea/area3 under sceneGrp.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Number of merge areas laid out three to a row, so 15 gives five rows. Area i sits in column
    /// i % 3 and row i / 3.
    /// </summary>
    public const int AreaCount = 15;

    /// <summary>
    /// The components are attached when the GameObject is constructed. SetParent with
    /// worldPositionStays false keeps the object's local position relative to the new parent, which
    /// is zero at this point. A null parent leaves the object at the scene root.
    /// </summary>
    static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The position is set after parenting, so it is local to the parent rather than a world
    /// position.
    /// </summary>
    static GameObject Obj(string name, Transform parent, Vector3 localPosition, params Type[] components)
    {
        var go = Obj(name, parent, components);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// Returns the same object so a creation call can be wrapped inline. The object, and everything
    /// under it, stays inactive in the hierarchy, so Player.Shown cannot find it and
    /// Player.PlayAnimators skips its animators.
    /// </summary>
    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Appends RectTransform after the requested components, so every object made through Ui gets
    /// one.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        var list = new List<Type>(components) { typeof(RectTransform) };
        return Obj(name, parent, list.ToArray());
    }

    /// <summary>
    /// Player.Show reads this text through TMP_Text and prints it when it is not empty.
    /// </summary>
    static GameObject Label(string name, Transform parent) => Ui(name, parent, typeof(TextMeshProUGUI));

    /// <summary>
    /// The collider size is in local units. The trigger flag separates trigger boxes (walls and run
    /// ends) from solid ones (area backgrounds and animal parts). The tag is set last, on the
    /// finished object.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 localPosition, Vector3 size, string tag, bool trigger, params Type[] components)
    {
        var go = Obj(name, parent, localPosition, components);
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        go.tag = tag;
        return go;
    }

    /// <summary>Builds the scene and runs Awake and OnEnable, the manager first.</summary>
    public static void Build()
    {
        // Raised before the first component is added, so every AddComponent below happens with the
        // flag up. The Awake and OnEnable calls named in the summary come from Engine.Awaken at
        // the end of Build.
        Engine.building = true;
        var managerObj = new GameObject("GameManager");
        // The manager is created first. Every later step stores what it builds in its fields, or
        // in the fields of objects reachable from it.
        var gm = managerObj.AddComponent<idleHeroGameManager>();
        managerObj.AddComponent<stg3DTime>();
        gm.bgmController = managerObj.AddComponent<AudioSource>();
        gm.gameAudioListerner = managerObj.AddComponent<AudioListener>();
        // The fight music field gets an empty clip so that it is not null.
        gm.bgmFightScene = new AudioClip();

        // camera: looks down on the base; its tween stands for the move to the fight
        var cam = new GameObject("Main Camera", typeof(Camera), typeof(DOTweenAnimation));
        cam.tag = "MainCamera";
        cam.GetComponent<Camera>().orthographicSize = 20f;
        cam.GetComponent<DOTweenAnimation>().duration = 1f;
        // The listener reaches the manager through idleHeroGameManager.Instance when the tween
        // completes, not through the local gm, so it calls whichever instance is current at that
        // moment.
        cam.GetComponent<DOTweenAnimation>().onComplete.AddListener(() => idleHeroGameManager.Instance.finishedCameraFight());
        gm.heroMainCamera = cam.transform;
        // Three camera positions at height 30, each 2 units further back in z. The camera starts
        // at the first one, (0, 30, 0).
        gm.mainMenuCameraPos = new[] { new Vector3(0f, 30f, 0f), new Vector3(0f, 30f, -2f), new Vector3(0f, 30f, -4f) };
        cam.transform.position = gm.mainMenuCameraPos[0];

        gm.mapCenter = new GameObject("mapCenter").transform;
        // Area materials indexed by mode: 0 normal, 1 selected, 2 can merge. Every area background
        // below starts with index 0.
        gm.areaMode = new[] { new Material("areaNormal"), new Material("areaSelected"), new Material("areaCanMerge") };

        // the base: 15 merge areas, 3 a row, the first row nearest the wall
        gm.sceneGrp = new GameObject("sceneGrp");
        // This nesting produces the path sceneGrp/BaseTribeGrp/mergeArea/areaN that Player.Drag
        // and Player.Show look up.
        var mergeArea = Obj("mergeArea", Obj("BaseTribeGrp", gm.sceneGrp.transform).transform).transform;
        for (int i = 0; i < AreaCount; i++)
        {
            // Worked example: area7 is in column 7 % 3 = 1, so x = -4 + 4 = 0, and in row 7 / 3 =
            // 2, so z = 8 - 8 = 0, placing it at the origin. area0 is at (-4, 0, 8) and area14 is
            // at (4, 0, -8).
            var area = Obj("area" + i, mergeArea, new Vector3(-4f + 4f * (i % 3), 0f, 8f - 4f * (i / 3))).transform;
            Obj("areaOutline", area, typeof(SpriteRenderer));
            // Holds a squad's soldiers. Player.Show counts the idleHuntHeroController components
            // under area{id}/heroGrp.
            Obj("heroGrp", area);
            // A 3 by 3 solid box on a 4-unit grid, which leaves a 1-unit gap between neighbouring
            // areas. Its tag and collider are what mergeArea hits are found by.
            var bg = Box("areaBg", area, Vector3.zero, new Vector3(3f, 0.2f, 3f), "mergeArea", false, typeof(MeshRenderer));
            bg.GetComponent<MeshRenderer>().material = gm.areaMode[0];
        }

        var spawn = new GameObject("monsterSpawenGrp");
        gm.monsterSpawenGrp = spawn;
        var spawnPos = Obj("spawnPosGrp", spawn.transform).transform;
        // Five points on the line z = 36 and one nearer, at (-8, 0, 28). They are named pos1 to
        // pos6 in array order.
        Vector3[] spawnPoints = { new Vector3(-8f, 0f, 36f), new Vector3(8f, 0f, 36f), new Vector3(-4f, 0f, 36f), new Vector3(0f, 0f, 36f), new Vector3(4f, 0f, 36f), new Vector3(-8f, 0f, 28f) };
        for (int i = 0; i < spawnPoints.Length; i++) Obj("pos" + (i + 1), spawnPos, spawnPoints[i]);

        // one scene a level, each with its wall between the spawn line and mapCenter
        gm.gameScenes = new GameObject[2];
        // Two level scenes. Each wall is a trigger tagged wallBrick at z = 14, 24 wide, so it
        // spans x from -12 to 12 and covers all the spawn points' x values from -8 to 8.
        for (int i = 0; i < gm.gameScenes.Length; i++)
        {
            gm.gameScenes[i] = new GameObject("gameScene" + (i + 1));
            var wall = Box("wallBuilding", gm.gameScenes[i].transform, new Vector3(0f, 0f, 14f), new Vector3(24f, 4f, 1f), "wallBrick", true);
            // Each wall's effect child starts hidden.
            Hidden(Obj("updateEffect", wall.transform, typeof(ParticleSystem)));
        }
        // Points only at the first scene's wall. Find looks for a direct child with that name.
        gm.wallBrickModle = gm.gameScenes[0].transform.Find("wallBuilding").gameObject;

        gm.heroGrp = new GameObject("heroGrp", typeof(BehaviorTree));
        // The hidden parent keeps every template below inactive in the hierarchy, so their
        // animators are skipped by Player. BuildSpearHero has to run after BuildPrefabs because it
        // finds spear and rabbitSpear under this parent.
        var prefabs = Hidden(new GameObject("Prefabs")).transform;
        BuildPrefabs(gm, prefabs);
        BuildSpearHero(gm, prefabs);
        // Built last among the objects, and its result is stored on the manager for Player's Ui
        // accessor.
        gm.uiController = BuildUi(gm);

        // Inspector values
        gm.basePower = 6f;
        gm.baseMaxPower = 30f;
        gm.basePowerUpdatePercent = 0.05f;
        gm.heroBaseBlood = 100;
        gm.heroBaseBloodUpdateAdd = 20;
        gm.heroBaseSpearNum = 5;
        gm.heroBaseSpearNumUpdateAdd = 1;
        gm.heroBaseRunSpeed = 5f;
        gm.heroBaseRunSpeedUpdatePercent = 0.1f;
        gm.levelConstantBonus = 1;
        gm.levelAdsBonus = 3;
        gm.levelUpBase = 100;
        gm.levelUpAdd = 5;
        gm.baseFuryMaxValue = 300f;
        gm.furySpearBonusMaxNum = 10;
        gm.furyDurationTime = 5f;
        gm.drawMinRadius = 1f;
        gm.coinBonusRate = new[] { 1f, 0.5f, 0.2f };
        gm.PowerMultiNum = new[] { 3f, 2f, 1f };
        gm.levelConfigs = Levels();
        gm.heroArmyConfigs = new idleHeroGameManager.heroArmyConfig[3];
        // Show rates by hero level: levels 1, 2 and 3 get 6, 3 and 1, and levels 4 and 5 get 0.
        float[] showRates = { 6f, 3f, 1f, 0f, 0f };
        for (int t = 0; t < 3; t++)
        {
            gm.heroArmyConfigs[t] = new idleHeroGameManager.heroArmyConfig { armyAttribs = new idleHeroGameManager.heroArmyAttrib[5] };
            for (int l = 1; l <= 5; l++)
                gm.heroArmyConfigs[t].armyAttribs[l - 1] = new idleHeroGameManager.heroArmyAttrib { heroType = t, level = l, Atk = (50f + 10f * t) * l, showRate = showRates[l - 1] };
        }
        // Runs only after every field above is filled, so the Awake and OnEnable calls see a
        // complete scene.
        Engine.Awaken();
    }

    /// <summary>2 levels of 5 sub-levels, a few animals each and a boss in the last.</summary>
    static idleHeroGameManager.levelConfig[] Levels()
    {
        // Two levels of five sub-levels, each with three ordinary enemies.
        var levels = new idleHeroGameManager.levelConfig[2];
        for (int l = 0; l < levels.Length; l++)
        {
            levels[l] = new idleHeroGameManager.levelConfig { subLevelConfigs = new idleHeroGameManager.subLevelConfig[5] };
            for (int s = 0; s < 5; s++)
            {
                var enemies = new idleHeroGameManager.enemyConfig[3];
                for (int e = 0; e < enemies.Length; e++)
                    enemies[e] = new idleHeroGameManager.enemyConfig { enemyType = (ENEMY_TYPE)((l * 2 + s + e) % 6), spawnTimeDelay = 1.5f * e + 0.5f };
                // Only the fifth sub-level, s = 4, gets a boss: a TIGER at 5 seconds. The others
                // get an empty array rather than null.
                var bosses = s == 4
                    ? new[] { new idleHeroGameManager.enemyConfig { enemyType = ENEMY_TYPE.TIGER, spawnTimeDelay = 5f, isBoss = true } }
                    : new idleHeroGameManager.enemyConfig[0];
                levels[l].subLevelConfigs[s] = new idleHeroGameManager.subLevelConfig { enemyConfigs = enemies, bossEnemyConfigs = bosses };
            }
        }
        return levels;
    }

    static void BuildPrefabs(idleHeroGameManager gm, Transform prefabs)
    {
        // These three templates are shared by every hero built below. Only spear and arrow carry
        // Bullets.
        var spear = Obj("spear", prefabs, typeof(Bullets));
        var arrow = Obj("arrow", prefabs, typeof(Bullets));
        var rabbitSpear = Obj("rabbitSpear", prefabs);
        gm.monsterDmgNormalTxtEffect = Obj("dmgTxtNormal", prefabs, typeof(TextMeshPro)).transform;
        gm.monsterDmgCriticalTxtEffect = Obj("dmgTxtCritical", prefabs, typeof(TextMeshPro)).transform;
        gm.rabbitConinBlastPrefab = Obj("coinBlast", prefabs);
        gm.boosCrownEffectPrefab = Obj("crownBlast", prefabs);
        gm.heroUpdateEffect = Obj("heroUpdateEffect", prefabs);
        gm.newAreaEffect = Obj("newAreaEffect", prefabs);
        gm.diamondBlastPrefab = new[] { Obj("diamondBlast", prefabs) };

        // an animal: body and head parts to hit, its crown and dizzy effect, a health bar
        gm.monsterPrefabs = new GameObject[Enum.GetValues(typeof(ENEMY_TYPE)).Length];
        for (int i = 0; i < gm.monsterPrefabs.Length; i++)
        {
            var type = (ENEMY_TYPE)i;
            var m = Obj(type.ToString(), prefabs, typeof(Animator), typeof(NavMeshAgent), typeof(EnergyBarSpawnerUGUI));
            // Besides this root collider, each animal gets a solid body tagged animalsBody and a
            // head tagged animalsHead, both with a Rigidbody. The body's MeshRenderer becomes the
            // controller's _renderer.
            m.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
            m.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 1.6f);
            m.GetComponent<NavMeshAgent>().speed = 3.5f;
            var body = Box("body", m.transform, new Vector3(0f, 0.6f, 0f), new Vector3(0.8f, 1f, 1.2f), "animalsBody", false, typeof(Rigidbody), typeof(MeshRenderer));
            Box("head", m.transform, new Vector3(0f, 0.8f, 0.8f), new Vector3(0.5f, 0.5f, 0.5f), "animalsHead", false, typeof(Rigidbody));
            // Only the boar and tiger kinds get an extra model child with a CG child of its own.
            if (type == ENEMY_TYPE.BOAR || type == ENEMY_TYPE.BOAR_2) Obj("CG", Obj("Boar", m.transform).transform);
            if (type == ENEMY_TYPE.TIGER || type == ENEMY_TYPE.TIGER_2) Obj("CG", Obj("TigerCasual", m.transform).transform);
            var c = m.AddComponent<idleHuntMonsterController>();
            c.enemyType = type;
            c.startHealth = 100f;
            c.baseAttkNum = 10f;
            c.baseDizzyTime = 2f;
            // The crown and the dizzy effect start hidden.
            c.boosCrown = Hidden(Obj("boosCrown", m.transform));
            c.dizzyEffect = Hidden(Obj("dizzyEffect", m.transform));
            c._renderer = body.GetComponent<MeshRenderer>();
            gm.monsterPrefabs[i] = m;
        }

        // 3 hero types of 5 levels
        gm.heroPrefabs = new idleHeroGameManager.heroPrefabAttrib[3];
        for (int t = 0; t < 3; t++)
        {
            gm.heroPrefabs[t] = new idleHeroGameManager.heroPrefabAttrib { heroPrefab = new GameObject[5] };
            for (int l = 1; l <= 5; l++)
            {
                var h = Obj("hero" + t + "_" + l, prefabs, typeof(Animator), typeof(NavMeshAgent));
                var c = h.AddComponent<idleHuntHeroController>();
                c.attrib.type = (HERO_TYPE)t;
                c.heroLevel = l;
                // Every hero template shares the one attack distance and the same three projectile
                // templates.
                c.attackDistance = 50f;
                c.spearPrefab = spear;
                c.arrowPrefab = arrow;
                c.rabbitSpearPrefab = rabbitSpear;
                c.shotPos = Obj("shotPos", h.transform, new Vector3(0f, 1.5f, 0f)).transform;
                c.handSpear = Obj("handSpear", h.transform);
                // Only type 0 gets shields. shieldBack starts shown and shieldHand starts hidden.
                if (t == 0)
                {
                    c.shieldBack = Obj("shieldBack", h.transform);
                    c.shieldHand = Hidden(Obj("shieldHand", h.transform));
                }
                // The skin object carries the renderer, and the hidden fury effect sits under it.
                var skin = Obj("Stickman_01.c", h.transform, typeof(MeshRenderer));
                Hidden(Obj("furyEffect", skin.transform));
                c._renderer = skin.GetComponent<MeshRenderer>();
                gm.heroPrefabs[t].heroPrefab[l - 1] = h;
            }
        }

        // soldier places for each squad level: level L has L places
        gm.heroPosAttribs = new idleHeroGameManager.heroPosAttrib[5];
        for (int l = 1; l <= 5; l++)
        {
            // Level L gets L places evenly spaced on a circle of radius 0.8. For L = 4 the angles
            // are 0°, 90°, 180° and 270°, giving (0.8, 0, 0), (0, 0, 0.8), (-0.8, 0, 0) and (0, 0,
            // -0.8). For L = 1 the single place is the centre rather than (0.8, 0, 0).
            gm.heroPosAttribs[l - 1] = new idleHeroGameManager.heroPosAttrib { heroPos = new GameObject[l] };
            for (int j = 0; j < l; j++)
            {
                double a = 2 * Math.PI * j / l;
                gm.heroPosAttribs[l - 1].heroPos[j] = Obj("heroPos" + l + "_" + j, prefabs, l == 1 ? Vector3.zero : new Vector3((float)Math.Cos(a) * 0.8f, 0f, (float)Math.Sin(a) * 0.8f));
            }
        }
    }

    /// <summary>The older single spear hero, with the ends of its run.</summary>
    static void BuildSpearHero(idleHeroGameManager gm, Transform prefabs)
    {
        var hero = new GameObject("hero", typeof(Animator));
        // The hero starts at z = 20, between the frontEnd trigger at z = 8 and the backEnd trigger
        // at z = 32, all three at x = -20.
        hero.transform.position = new Vector3(-20f, 0f, 20f);
        hero.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        var hand = Obj("handSpear", hero.transform);
        Obj("CandyCane", hand.transform);
        Obj("Spear", hand.transform);
        Hidden(Obj("reviveEffect", hero.transform));
        var c = hero.AddComponent<heroController>();
        c.handSpear = hand;
        c.shotPos = Obj("shotPos", hero.transform, new Vector3(0f, 1.5f, 0f)).transform;
        // Find returns null if BuildPrefabs has not run first, and the .gameObject access then
        // fails.
        c.spearPrefab = prefabs.Find("spear").gameObject;
        c.rabbitSpearPrefab = prefabs.Find("rabbitSpear").gameObject;
        // Player.Show reads this hero's life, spears and z position.
        gm.currHero = c;
        // A null parent leaves both run-end triggers at the scene root.
        Box("frontEnd", null, new Vector3(-20f, 0f, 8f), new Vector3(4f, 4f, 1f), "frontEnd", true);
        Box("backEnd", null, new Vector3(-20f, 0f, 32f), new Vector3(4f, 4f, 1f), "backEnd", true);
    }

    static UIController BuildUi(idleHeroGameManager gm)
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        // Centred using the screen size at build time.
        canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        var ui = canvas.AddComponent<UIController>();
        var root = canvas.transform;
        ui.canvasGrp = canvas;
        ui.normalUpdateColor = Color.white;
        ui.disableUpdateColor = Color.gray;
        // Several labels share the name moneyNum. Player.Shown returns the first shown one, while
        // Show prints each with its full path so they can still be told apart.
        Label("moneyNum", Ui("coinTxtGrp", root).transform);

        // the base menu
        var main = Ui("mainMunGrp", root).transform;
        ui.mainMunGrp = main.gameObject;
        // Both upgrade buttons get the same children: a price label and a notice icon.
        foreach (var name in new[] { "getHeroButton", "getAreaButton" })
        {
            var b = Ui(name, main, typeof(Image)).transform;
            Label("moneyNum", b);
            Ui("iconUpdateNotice", b);
        }
        Ui("startButton", main);
        Ui("settingButton", main);
        Hidden(Ui("tutorialUpdateGrp", main));
        Hidden(Ui("tutorialMergeGrp", main));
        // Hidden at start. Its background tween runs for 0.3 seconds, and it holds star0 to star4,
        // each with a star child.
        var levelInfo = Hidden(Ui("heroLevelInforGrp", main)).transform;
        var levelBg = Ui("levelBg", levelInfo, typeof(DOTweenAnimation)).transform;
        levelBg.GetComponent<DOTweenAnimation>().duration = 0.3f;
        for (int i = 0; i < 5; i++) Ui("star", Ui("star" + i, levelBg).transform);

        // the fight's status
        var state = Hidden(Ui("gamestateGrp", root)).transform;
        ui.gamestateGrp = state.gameObject;
        Label("LvelNum", state);
        Ui("progrssBg", Ui("progressGrp", state).transform, typeof(EnergyBar));
        Label("moneyNum", Ui("coinTxtGrp", state).transform).AddComponent<DOTweenAnimation>();
        Label("diamondNum", Ui("diamondTxtGrp", state).transform).AddComponent<DOTweenAnimation>();
        var power = Ui("powerGrp", state).transform;
        Ui("Des", power);
        // the arrow sweeps from beyond one orange band to beyond the other and back, a second a sweep
        var arrow = Ui("arrow", power, typeof(DOTweenAnimation));
        ((RectTransform)arrow.transform).anchoredPosition = new Vector2(-180f, 0f);
        var sweep = arrow.GetComponent<DOTweenAnimation>();
        sweep.animationType = DOTweenAnimationType.Move;
        sweep.endValueV3 = new Vector3(180f, 0f, 0f);
        sweep.duration = 1f;
        sweep.loops = -1;
        sweep.loopType = LoopType.Yoyo;
        sweep.autoPlay = true;
        ((RectTransform)Ui("red", power).transform).sizeDelta = new Vector2(100f, 20f);
        ((RectTransform)Ui("orange1", power).transform).sizeDelta = new Vector2(80f, 20f);
        Hidden(Ui("PerfectInfor", power));
        Hidden(Ui("GoodInfor", power));
        Hidden(Ui("MissInfor", power));
        Hidden(Ui("powerIntervalMask", power));
        Hidden(Ui("bossInfor", state, typeof(TextFxUGUI)));
        var fury = Ui("furyBtn", state).transform;
        ui.furyBtn = fury.gameObject;
        // Fill starts empty, and loops = -1 repeats the tween without end.
        var furyBar = Ui("furyBar", fury, typeof(Image), typeof(DOTweenAnimation));
        furyBar.GetComponent<Image>().fillAmount = 0f;
        furyBar.GetComponent<DOTweenAnimation>().loops = -1;
        Hidden(Ui("furyEffect", fury));
        Hidden(Ui("hand", fury));

        // the spear hero's controls
        var fight = Ui("fightStateGrp", root).transform;
        ui.fightStateGrp = fight.gameObject;
        Ui("shotButton", fight);
        var powerButton = Ui("powerButton", fight).transform;
        // Fill starts at 0. Player.Show prints this value as the charge.
        ui.powerIcon = Ui("powerIcon", powerButton, typeof(Image));
        ui.powerIcon.GetComponent<Image>().fillAmount = 0f;
        foreach (var name in new[] { "runBackButton", "runBackButton2", "runForwardButton", "runForwardButton2" }) Ui(name, fight);
        ui.heroLifeTxt = Ui("heroLifeTxt", fight);
        ui.spearNumTxt = Ui("spearNumTxt", fight);
        ui.levleNumTxt = Ui("levleNumTxt", fight);
        ui.monsterBloodBar = Ui("monsterBloodBar", fight);
        ui.joystick = Ui("joystick", fight);

        // the result menu
        var result = Hidden(Ui("resultMenu", root)).transform;
        ui.resultMenu = result.gameObject;
        var loose = Ui("looseGrp", result).transform;
        Ui("retryButton", loose);
        Ui("homeButton", loose);
        Ui("reviveButton", loose);
        var win = Ui("winGrp", result).transform;
        var slot = Ui("slotBg", Ui("scoreSlotGrp", win).transform).transform;
        // Three score slots, score1 to score3, each with its own tween.
        for (int i = 1; i <= 3; i++) Ui("score" + i, slot, typeof(DOTweenAnimation));
        Label("moneyNum", win).AddComponent<DOTweenAnimation>();
        Hidden(Ui("continueButton", win));
        var process = Ui("levelProcessGrp", result).transform;
        Ui("levelTxt", Ui("levelNumBg", process).transform, typeof(Text));
        // Five sub-level marks, levelNumSubBg1 to 5, each with a hidden passInforGrp.
        for (int i = 1; i <= 5; i++) Hidden(Ui("passInforGrp", Ui("levelNumSubBg" + i, process).transform));

        // the army menu
        var army = Hidden(Ui("newArmyMenu", root)).transform;
        var panel = Ui("panel_bg", army).transform;
        var info = Hidden(Ui("heroInforGrp", panel)).transform;
        foreach (var name in new[] { "heroName", "LvlNum", "heroNum" }) Ui(name, info, typeof(Text));
        Ui("questionMark1", panel);
        Hidden(Ui("claimButton", army));
        // Built outside the canvas, so Player.Shown never finds it or its child.
        ui.newHeroCameraUI = Hidden(new GameObject("newHeroCameraUI"));
        Obj("newHeroArmyGrp", ui.newHeroCameraUI.transform);

        // settings and shop
        var settings = Hidden(Ui("settingMenuObj", root)).transform;
        ui.settingMenuObj = settings.gameObject;
        // Player.Flip and Player.Show read and write these toggles through Toggle.isOn.
        ui.musicOptionBtn = Ui("musicOptionBtn", settings, typeof(Toggle));
        ui.soundOptionBtn = Ui("soundOptionBtn", settings, typeof(Toggle));
        Ui("Background_on", ui.soundOptionBtn.transform);
        ui.vibrateOptionBtn = Ui("vibrateOptionBtn", settings, typeof(Toggle));
        var shop = Hidden(Ui("shopMenuGrp", root)).transform;
        ui.shopMenuGrp = shop.gameObject;
        Label("moneyNum", shop);
        Ui("shopCloseButton", shop);

        ui.scratchEffect = Hidden(Ui("scratchEffect", root));
        ui.lowBloodEffect = Hidden(Ui("lowBloodEffect", root));
        // The aim icon starts hidden and carries aimPointController.
        ui.aimIcon = Hidden(Ui("aimIcon", root, typeof(Image), typeof(aimPointController)));
        return ui;
    }
}
