// The host's part of the Unity player for this one scene: the frame loop with a fixed step, the
// animator controllers' events, the scene's button wiring, and the player's typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BehaviorDesigner.Runtime.Tactical;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the built scene in fixed frames and keeps two pieces of state across frames: the last
/// seen animator bools and the throws waiting to end. Start must run before any other call, because
/// it builds the scene these calls read.
/// </summary>
public static class Player
{
    /// <summary>
    /// Each frame advances game time by 0.02 seconds, which is 50 frames per game second.
    /// </summary>
    public const float FrameTime = 0.02f;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// Keyed by Animator alone, so for each animator it holds the last value of whichever parameter
    /// Rose read or the throw end recorded.
    /// </summary>
    static readonly Dictionary<Animator, bool> lastBool = new Dictionary<Animator, bool>();
    /// <summary>
    /// Throws whose finishShot is still due, each with its due time, animator and hero.
    /// </summary>
    static readonly List<(float time, Animator animator, Component hero)> shotEnds = new List<(float, Animator, Component)>();

    /// <summary>
    /// Both resolve through Instance at each call, so they follow whatever manager is current at
    /// the time.
    /// </summary>
    static idleHeroGameManager Game => idleHeroGameManager.Instance;
    static UIController Ui => idleHeroGameManager.Instance.uiController;

    /// <summary>What the scene's buttons call when clicked.</summary>
    static readonly Dictionary<string, Action> clicks = new Dictionary<string, Action>
    {
        ["getHeroButton"] = () => Ui.clickUpdateBtn(0),
        ["getAreaButton"] = () => Ui.clickUpdateBtn(1),
        ["startButton"] = () => Game.startCurrGame(),
        ["questionMark1"] = () => Ui.getNewHero(),
        ["claimButton"] = () => { Ui.clickClaimHeroBtn(); Ui.mainMunGrp.SetActive(true); },
        ["furyBtn"] = () => Ui.clickFuryBtn(),
        ["continueButton"] = () => { Ui.uiAddMoneyEffect(); Game.nextLevel(); },
        ["retryButton"] = () => Game.restartLevel(),
        ["homeButton"] = () => Game.backToMenuLevel(),
        ["settingButton"] = () => Ui.openSettingMenu(),
        ["musicOptionBtn"] = () => Flip(Ui.musicOptionBtn),
        ["soundOptionBtn"] = () => Flip(Ui.soundOptionBtn),
        ["vibrateOptionBtn"] = () => Flip(Ui.vibrateOptionBtn),
        ["shopCloseButton"] = () => Ui.clickShopCloseMenu(),
        ["reviveButton"] = () => Game.reviveHero(),
        ["shotButton"] = () => Game.heroShotSpear(),
    };

    /// <summary>What the scene's hold buttons call on press and on release.</summary>
    static readonly Dictionary<string, (Action press, Action release)> holds = new Dictionary<string, (Action, Action)>
    {
        // Press runs the first action of a pair when down is true and the second when it is false.
        // Nothing pairs them automatically, so a press without a release keeps running or raising.
        ["runBackButton"] = (() => Game.heroRunbackStart(), () => Game.heroRunbackStop()),
        ["runForwardButton"] = (() => Game.heroRunforwardStart(), () => Game.heroRunforwardStop()),
        ["powerButton"] = (() => Ui.startRaisePower(), () => Ui.stopRaisePower()),
    };

    /// <summary>
    /// Reads the toggle's current isOn value and writes back the opposite.
    /// </summary>
    static void Flip(GameObject toggle) => toggle.GetComponent<Toggle>().isOn = !toggle.GetComponent<Toggle>().isOn;

    /// <summary>Resets the engine, builds the scene and runs its first frame.</summary>
    public static void Start()
    {
        // Per-run state is cleared along with the engine, so edges and pending throws from an
        // earlier run do not carry over.
        Engine.Reset();
        lastBool.Clear();
        shotEnds.Clear();
        // The builder ignores the scene name and always rebuilds this one scene.
        SceneManager.sceneBuilder = name => GameScene.Build();
        GameScene.Build();
        Frame();
    }

    public static void Frame()
    {
        // The animators are read after the step, so their events react to bools the scripts set
        // during that same step.
        Engine.Step(FrameTime);
        PlayAnimators();
    }

    public static void Wait(float seconds)
    {
        // Wait(1) runs 50 frames, with t going 0, 0.02, … while t < 0.9999. The small margin
        // absorbs the drift from adding 0.02 repeatedly, which could otherwise leave t just under
        // 1 and run a 51st frame. Wait(0.01) runs one frame, and Wait(0) runs none.
        for (float t = 0f; t < seconds - 1e-4f; t += FrameTime) Frame();
    }

    /// <summary>The animator controllers' events: a throw sends startShotSpear, then finishShot; an animal's attack sends attackHero.</summary>
    static void PlayAnimators()
    {
        // Iterates a snapshot, so messages that add or remove animators do not disturb this pass.
        foreach (var animator in Engine.FindAll<Animator>().ToList())
        {
            if (!animator.gameObject.activeInHierarchy) continue;
            // Prefers heroController, then idleHuntHeroController. hero stays null for objects
            // with neither.
            Component hero = (Component)animator.GetComponent<heroController>() ?? animator.GetComponent<idleHuntHeroController>();
            var animal = animator.GetComponent<idleHuntMonsterController>();
            // Fires only on a rising edge, so a bool held true starts one throw, not one per
            // frame.
            if (hero != null && Rose(animator, "attackThrow"))
            {
                animator.Play("attack");
                Messages.Send(hero, "startShotSpear");
                // finishShot becomes due 0.3 seconds later, which is about 15 frames at 0.02
                // seconds each.
                shotEnds.Add((Time.time + 0.3f, animator, hero));
            }
            if (animal != null && Rose(animator, "isAttacking")) animal.attackHero();
        }
        // Loops over a copy so entries can be removed inside the loop.
        foreach (var end in shotEnds.Where(e => e.time <= Time.time).ToList())
        {
            shotEnds.Remove(end);
            // An inactive hero's entry is dropped without the idle pose or finishShot.
            if (!end.hero.gameObject.activeInHierarchy) continue;
            end.animator.Play("idle");
            Messages.Send(end.hero, "finishShot");
            // Records attackThrow as it stands after the throw, so a bool still true here is not
            // seen as a new rise. It must go false and then true again to start another throw.
            lastBool[end.animator] = end.animator.GetBool("attackThrow");
        }
    }

    static bool Rose(Animator animator, string parameter)
    {
        // An animator not seen before counts as previously false, so a bool that is already true
        // on the first check counts as a rise.
        bool now = animator.GetBool(parameter), was = lastBool.TryGetValue(animator, out var v) && v;
        lastBool[animator] = now;
        return now && !was;
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive objects, so anything hidden,
    /// or under a hidden parent, gives null. The first match by name wins among duplicates.
    /// </summary>
    static GameObject Shown(string name) =>
        Ui.canvasGrp.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;

    /// <summary>Clicks a shown button; returns what went wrong, or null.</summary>
    public static string Click(string name)
    {
        // The name is checked before visibility, and both failures return a message without
        // running the action. On success the action is followed by one frame.
        if (!clicks.TryGetValue(name, out var action)) return "no button " + name;
        if (Shown(name) == null) return name + " is not shown";
        action();
        Frame();
        return null;
    }

    public static string Press(string name, bool down)
    {
        if (!holds.TryGetValue(name, out var hold)) return "no hold button " + name;
        if (Shown(name) == null) return name + " is not shown";
        if (down) hold.press(); else hold.release();
        Frame();
        return null;
    }

    /// <summary>Mouse button 0 at a screen point for one frame: pressed (down or move) or released.</summary>
    public static void Mouse(float x, float y, bool pressed)
    {
        // Each call sets the mouse and runs exactly one frame.
        Input.SetMouse(new Vector3(x, y, 0f), pressed);
        Frame();
    }

    public static Vector3 AreaScreenPoint(string area) =>
        Camera.main.WorldToScreenPoint(Game.sceneGrp.transform.Find("BaseTribeGrp/mergeArea/" + area).position);

    /// <summary>Down on one area's screen point, moves over to the other's, up there.</summary>
    public static string Drag(string from, string to)
    {
        // Both names are checked before any mouse event, so a bad name sends nothing.
        if (Game.sceneGrp.transform.Find("BaseTribeGrp/mergeArea/" + from) == null || Game.sceneGrp.transform.Find("BaseTribeGrp/mergeArea/" + to) == null)
            return "no such area";
        Vector3 a = AreaScreenPoint(from), b = AreaScreenPoint(to);
        Mouse(a.x, a.y, true);
        // Five moves at fractions 0.2 to 1.0 of the way, so the last move lands on b. A drag takes
        // seven frames: one down, five moves and one up.
        for (int i = 1; i <= 5; i++)
        {
            Vector3 p = a + (b - a) * (i / 5f);
            Mouse(p.x, p.y, true);
        }
        Mouse(b.x, b.y, false);
        return null;
    }

    /// <summary>
    /// Invariant culture with at most two decimals: 3.456 prints as 3.46 and 2 prints as 2.
    /// </summary>
    static string F(float v) => v.ToString("0.##", Inv);

    /// <summary>What a player would see.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        var data = Game.gameStutasData.gameData;
        sb.AppendLine($"money {data.gameMoney} diamond {data.gameDiamond} level {data.gameLevel}-{data.gameSubLevel} heroLevel {data.heroLevel} areas {data.unlockedAreaNum} fury {F(Game.currentFuryValue)}");
        // Squads are printed in areaID order, and each squad's soldiers are counted from its
        // area's heroGrp in the scene.
        foreach (var squad in data.heroAreaList.OrderBy(s => s.areaID))
        {
            var grp = Game.sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + squad.areaID + "/heroGrp");
            sb.AppendLine($"squad area{squad.areaID} type{squad.heroType} level{squad.heroAreaLevel} soldiers {grp.GetComponentsInChildren<idleHuntHeroController>().Length}");
        }
        var hero = Game.currHero;
        sb.AppendLine($"hero life {F(hero.attrib.currLife)} spears {hero.attrib.currSpearNum} charge {F(Ui.powerIcon.GetComponent<Image>().fillAmount)} z {F(hero.transform.position.z)}");
        foreach (var animal in Game.currMonsterList.Where(m => m.IsAlive()))
            sb.AppendLine($"animal {animal.enemyType} health {F(animal.currentHealth)}/{F(animal.startHealth)}");
        // Only the panels that are currently shown are listed.
        var panels = new[] { "mainMunGrp", "gamestateGrp", "fightStateGrp", "winGrp", "looseGrp", "newArmyMenu", "settingMenuObj", "shopMenuGrp", "tutorialUpdateGrp", "tutorialMergeGrp", "heroLevelInforGrp" }
            .Where(n => Shown(n) != null);
        sb.AppendLine("panels: " + string.Join(" ", panels));
        var canvas = Ui.canvasGrp.transform;
        foreach (var t in canvas.GetComponentsInChildren<Transform>())
        {
            // Uses the TMP text first, falling back to the legacy Text. Empty texts are skipped.
            string text = t.GetComponent<TMP_Text>()?.text ?? t.GetComponent<Text>()?.text;
            if (text != null && text != "") sb.AppendLine(PathOf(t, canvas) + " = " + text);
            var toggle = t.GetComponent<Toggle>();
            if (toggle != null) sb.AppendLine(PathOf(t, canvas) + (toggle.isOn ? " on" : " off"));
        }
        return sb.ToString().TrimEnd('\n');
    }

    static string PathOf(Transform t, Transform root)
    {
        var parts = new List<string>();
        // Walks up from t to, but not including, root, so t must sit under root.
        for (; t != root; t = t.parent) parts.Insert(0, t.name);
        return string.Join("/", parts);
    }

    public static void Pause() => Engine.Broadcast("OnApplicationPause", true);
    public static void Quit() => Engine.Broadcast("OnApplicationQuit");

    /// <summary>Runs one typed command; returns what to print, or null.</summary>
    public static string Command(string line)
    {
        // A null separator splits on whitespace, and RemoveEmptyEntries drops empty pieces, so
        // runs of spaces and blank lines give no extra words.
        var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return null;
        // A missing word raises IndexOutOfRangeException and an unreadable number raises
        // FormatException. Both are caught below and reported as a bad command.
        float N(int i) => float.Parse(w[i], Inv);
        try
        {
            switch (w[0])
            {
                case "show": return Show();
                case "wait": Wait(N(1)); return null;
                case "click": return Click(w[1]);
                case "press": return Press(w[1], true);
                case "release": return Press(w[1], false);
                // down and move send the same pressed mouse event.
                case "down": case "move": Mouse(N(1), N(2), true); return null;
                case "up": Mouse(N(1), N(2), false); return null;
                case "drag": return Drag(w[1], w[2]);
                case "pause": Pause(); return null;
                default: return "unknown command: " + w[0];
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            return "bad command: " + line;
        }
    }

    /// <summary>Reads commands a line at a time until quit or the end of input, then quits the game.</summary>
    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        // Stops at the end of input or at a line that reads quit once trimmed. Quit is broadcast
        // in either case.
        while ((line = input.ReadLine()) != null && line.Trim() != "quit")
        {
            string said = Command(line);
            if (said != null) output.WriteLine(said);
        }
        Quit();
    }
}
