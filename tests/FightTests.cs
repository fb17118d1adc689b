/*
 * Plays fights through the start button and taps, checking wave timing, the boss, target choice,
 * the multiplier bands of the power arrow, reloads, win and loss results, and level advance. Most
 * tests begin with StartFight and rely on Player.Wait for time. TwoAnimalsAt and ArrowAt pin
 * animals and the arrow in place so damage and multipliers come out exact.
 */
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tactical;
using TMPro;
using UnityEngine;
using Xunit;

public class FightTests : GameTest
{
    [Fact]
    public void StartButtonMovesTheCameraThenShowsTheFight()
    {
        Ok(Player.Click("startButton"));
        Assert.False(Ui.mainMunGrp.activeSelf);
        // The camera move takes about 1.1 s; only after it do the fight flag, the level label and
        // the music appear.
        Assert.False(Game.isCameraToFightPos);
        Player.Wait(1.1f);
        Assert.True(Game.isCameraToFightPos);
        Assert.Contains("gamestateGrp/LvelNum = 关卡 1-1", Player.Show());
        Assert.True(Game.bgmController.isPlaying);
    }

    [Fact]
    public void TheWaveComesAtItsDelaysAndWalksToTheWall()
    {
        StartFight();
        var progress = Canvas("gamestateGrp/progressGrp/progrssBg").GetComponent<EnergyBar>();
        // Level 1-1 sends three animals: one at once, the second by 1 s and the third by 2.5 s;
        // the progress bar counts spawned animals, 1/3 and then 1.
        Assert.Single(Game.currMonsterList);
        Assert.Equal(1f / 3f, progress.ValueF, 3);
        var first = Game.currMonsterList[0];
        Assert.InRange(first.transform.position.x, -8f, 8f);
        float z = first.transform.position.z;
        Player.Wait(1f);
        Assert.Equal(2, Game.currMonsterList.Count);
        // The first animal walks 3.5 units per second toward lower z, checked to one decimal.
        Assert.Equal(z - 3.5f, first.transform.position.z, 1);
        Player.Wait(1.5f);
        Assert.Equal(3, Game.currMonsterList.Count);
        Assert.Equal(1f, progress.ValueF);
    }

    [Fact]
    public void TheBossIsLargerSlowerTougherAndAnnounced()
    {
        Game.backToMenuLevel();
        Data.gameSubLevel = 5;
        // Sub-level 5 is the boss level; creatLevel(1) rebuilds the wave after the return to the
        // menu.
        Game.creatLevel(1);
        StartFight();
        Player.Wait(4f);
        var boss = Game.currMonsterList.Single(m => m.isBoss);
        // The boss is 1.3 times larger, has 200 health and moves at 0.75 of the 3.5 walking speed.
        Assert.Equal(1.3f, boss.transform.localScale.x, 3);
        Assert.Equal(200f, boss.currentHealth);
        Assert.Equal(3.5f * 0.75f, boss.navMeshAgent.speed, 3);
        Assert.True(boss.boosCrown.activeSelf);
        Assert.True(Canvas("gamestateGrp/bossInfor").activeSelf);
    }

    /// <summary>Starts the fight and holds its first two animals at the given places.</summary>
    static (idleHuntMonsterController, idleHuntMonsterController) TwoAnimalsAt(Vector3 first, Vector3 second)
    {
        StartFight();
        // 1.6 s is past the second spawn at 1 s, so two animals exist; stopping their agents keeps
        // them at the given places.
        Player.Wait(1.6f);
        var animals = Game.currMonsterList.Take(2).ToArray();
        animals[0].transform.position = first;
        animals[1].transform.position = second;
        animals[0].navMeshAgent.isStopped = animals[1].navMeshAgent.isStopped = true;
        return (animals[0], animals[1]);
    }

    [Fact]
    public void ATapMakesEverySquadThrowAtItsNearestAnimal()
    {
        // Area1 gets a second squad; near sits closer to every area than far, which is at x 8, z
        // 34.
        Game.addNewHero(Game.heroArmyConfigs[1].armyAttribs[1]);
        var (near, far) = TwoAnimalsAt(new Vector3(-4f, 0f, 24f), new Vector3(8f, 0f, 34f));
        near.currentHealth = far.currentHealth = 1000f;
        // x 0 is in the perfect band, so the tap sets multiplier 3 and starts a reload.
        ArrowAt(0f);
        Tap();
        Assert.True(Game.isReloading);
        Assert.Equal(3f, Game.currPowerMultiNum);
        Assert.True(Canvas("gamestateGrp/powerGrp/PerfectInfor").activeSelf);
        Assert.All(Game.currHeroList, h => Assert.Same(near.gameObject, h.currHeroAtkMonster));
        Player.Wait(1.5f);
        // area0: one type-0 level-1 soldier (3 x 50 / 1); area1: two type-1 level-2 soldiers (3 x 120 / 2 each)
        Assert.Equal(1000f - 150f - 2 * 180f, near.currentHealth, 2);
        Assert.Equal(1000f, far.currentHealth);
        // The hit from the area0 squad shows as the text 150.00, and every spear ends up stuck
        // under near.
        Assert.Contains(Engine.FindAll<TextMeshPro>(), t => t.gameObject.activeInHierarchy && t.text == "150.00");
        Assert.True(Game.currentFuryValue > 0f);
        Assert.All(Game.spearList, s => Assert.Same(near.transform, s.parent.parent));
    }

    [Fact]
    public void TheNearestAnimalIsPickedForEachArea()
    {
        Game.addNewHero(Game.heroArmyConfigs[0].armyAttribs[0]);
        Game.addNewHero(Game.heroArmyConfigs[0].armyAttribs[0]);
        var (left, right) = TwoAnimalsAt(new Vector3(-4f, 0f, 30f), new Vector3(4f, 0f, 30f));
        // With squads in areas 0, 1 and 2 and animals at equal z and x -4 and 4, areas 0 and 1
        // target the left animal and area 2 the right one.
        Game.getNearestMonster();
        Assert.Same(left.gameObject, Game.currHeroList.Single(h => h.belongedToAreaID == 0).currHeroAtkMonster);
        Assert.Same(left.gameObject, Game.currHeroList.Single(h => h.belongedToAreaID == 1).currHeroAtkMonster);
        Assert.Same(right.gameObject, Game.currHeroList.Single(h => h.belongedToAreaID == 2).currHeroAtkMonster);
    }

    static RectTransform Arrow => (RectTransform)Canvas("gamestateGrp/powerGrp/arrow").transform;

    /// <summary>
    /// The tap reads this arrow position to choose the multiplier.
    /// </summary>
    static void ArrowAt(float x) => Arrow.anchoredPosition = new Vector2(x, 0f);

    [Fact]
    public void TheArrowSweepsStopsAtATapAndStartsOverAfterTheReload()
    {
        StartFight();
        Tap();
        var multipliers = new List<float>();
        foreach (float delay in new[] { 0.5f, 0.3f })
        {
            // After a tap the arrow stays put through the reload, then restarts at -180 and sweeps
            // again.
            Vector2 stopped = Arrow.anchoredPosition;
            Player.Wait(1f);
            Assert.Equal(stopped, Arrow.anchoredPosition);
            while (Game.isReloading) Player.Frame();
            Assert.Equal(-180f, Arrow.anchoredPosition.x);
            Player.Wait(delay);
            Tap();
            multipliers.Add(Game.currPowerMultiNum);
        }
        // A tap 0.5 s after the restart lands in the perfect band and one after 0.3 s in the good
        // band.
        Assert.Equal(new[] { 3f, 2f }, multipliers);
    }

    /// <summary>
    /// By the data, an |x| below 50 gives 3 and Perfect, 50 up to 129 gives 2 and Good, and 130
    /// gives 1 and Miss.
    /// </summary>
    [Theory]
    [InlineData(0f, 3f, "PerfectInfor")]
    [InlineData(-49f, 3f, "PerfectInfor")]
    [InlineData(50f, 2f, "GoodInfor")]
    [InlineData(-129f, 2f, "GoodInfor")]
    [InlineData(130f, 1f, "MissInfor")]
    public void TheArrowsPlaceSetsTheMultiplier(float x, float multiplier, string shown)
    {
        StartFight();
        ArrowAt(x);
        Tap();
        Assert.Equal(multiplier, Game.currPowerMultiNum);
        Assert.True(Canvas("gamestateGrp/powerGrp/" + shown).activeSelf);
    }

    [Fact]
    public void TapsWhileReloadingOrWaitingForTheResultDoNothing()
    {
        StartFight();
        ArrowAt(0f);
        Tap();
        // The second tap comes during the reload and is ignored even with the arrow far off, so
        // the multiplier stays 3; the reload ends within 1.8 s.
        ArrowAt(300f);
        Tap();
        Assert.Equal(3f, Game.currPowerMultiNum);
        Player.Wait(1.8f);
        Assert.False(Game.isReloading);
        // Once the level result is shown, taps neither set a multiplier nor start a reload.
        Game.showLevelResult(false);
        Tap();
        Assert.Equal(3f, Game.currPowerMultiNum);
        Assert.False(Game.isReloading);
    }

    [Fact]
    public void KillingTheWholeWaveWinsRolledCoinsAndTheNextSubLevel()
    {
        StartFight();
        // Winning marks the first sub-level node as passed and sets victory on every soldier.
        TapUntilResult();
        Assert.Contains("winGrp", Player.Show());
        Assert.True(Canvas("resultMenu/levelProcessGrp/levelNumSubBg1/passInforGrp").activeSelf);
        Assert.False(Canvas("resultMenu/levelProcessGrp/levelNumSubBg2/passInforGrp").activeSelf);
        Assert.All(Game.currHeroList, h => Assert.True(h.heroAnimatior.GetBool("victory")));
        Ok(Player.Click("continueButton"));
        string shown = Player.Show();
        // The win reward is rolled, so money is one of 100, 200 or 300 and the level moves on to
        // 1-2.
        Assert.Contains(Data.gameMoney, new[] { 100, 200, 300 });
        Assert.Contains("level 1-2", shown);
        Assert.Contains("panels: mainMunGrp", shown);
        Ok(Player.Click("startButton"));
        Player.Wait(1.2f);
        // Animals from the first fight are reused; this one must walk again rather than stay
        // stopped from the last fight.
        var reused = WaitForAnimal();
        float z = reused.transform.position.z;
        Player.Wait(0.5f);
        Assert.True(reused.transform.position.z < z);
        for (int i = 0; i < 30 && !Ui.resultMenu.activeSelf; i++)
        {
            Tap();
            Player.Wait(0.5f);
        }
        // Right after the second result the roll is still running and the continue button is
        // hidden; 2.2 s later it shows, and continuing reaches sub-level 3.
        Assert.Equal("continueButton is not shown", Player.Click("continueButton"));
        Player.Wait(2.2f);
        Ok(Player.Click("continueButton"));
        Assert.Equal(3, Data.gameSubLevel);
    }

    [Fact]
    public void NoWinWhileAnAnimalIsStillToCome()
    {
        StartFight();
        // Killing the only spawned animal empties the list, but the wave still has animals to
        // come, so no win is judged.
        WaitForAnimal().Damage(1000f);
        Assert.Empty(Game.currMonsterList);
        Assert.False(Game.judgeAllMonsterDeath());
        Player.Wait(3f);
        Assert.False(Ui.resultMenu.activeSelf);
    }

    [Fact]
    public void AnAnimalAtTheWallLosesTheLevelThenRetryAndHome()
    {
        StartFight();
        // Ten seconds without taps let the first animal reach the wall, which shows the scratch
        // and the lost panel.
        Player.Wait(10f);
        Assert.True(Ui.scratchEffect.activeSelf);
        Assert.Contains("looseGrp", Player.Show());
        // Retry restarts the fight at once with a new wave; home after another loss returns to the
        // menu still on 1-1, since a loss does not advance.
        Ok(Player.Click("retryButton"));
        Assert.False(Ui.scratchEffect.activeSelf);
        Assert.True(Ui.gamestateGrp.activeSelf);
        Assert.NotNull(WaitForAnimal());
        Player.Wait(10f);
        Ok(Player.Click("homeButton"));
        string shown = Player.Show();
        Assert.Contains("panels: mainMunGrp", shown);
        Assert.Contains("level 1-1", shown);
    }

    /// <summary>
    /// Sub-levels run from 1 to 5; after 5 the level rises, and after level 2 sub-level 5 it wraps
    /// to 1-1.
    /// </summary>
    [Theory]
    [InlineData(1, 4, 1, 5)]
    [InlineData(1, 5, 2, 1)]
    [InlineData(2, 5, 1, 1)]
    public void NextLevelGoesOnAndWraps(int level, int sub, int nextLevel, int nextSub)
    {
        Data.gameLevel = level;
        Data.gameSubLevel = sub;
        Game.nextLevel();
        Assert.Equal((nextLevel, nextSub), (Data.gameLevel, Data.gameSubLevel));
    }
}
