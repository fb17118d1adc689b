/*
 * Calls game-manager and controller methods directly, outside the normal button flow, and checks
 * their effects on animals, soldiers, the wall, money, the ad log and scene restarts. Timing
 * checks rely on Player.Wait advancing the game clock, so pairs of waits bracket each expected
 * duration.
 */
using System;
using System.IO;
using System.Linq;
using BehaviorDesigner.Runtime.Tactical;
using UnityEngine;
using Xunit;

public class CallTests : GameTest
{
    [Fact]
    public void DizzyStopsTheAnimalForItsTimeThenItGoesOn()
    {
        Data.dizzyLevel = 5;
        StartFight();
        var animal = WaitForAnimal();
        Player.Wait(0.2f);
        // dizzyStart halts the agent and shows the effect; at dizzy level 5 the stop lasts between
        // 2.1 and 2.3 s, after which the animal walks toward lower z again.
        animal.dizzyStart();
        Assert.True(animal.navMeshAgent.isStopped);
        Assert.True(animal.dizzyEffect.activeSelf);
        float z = animal.transform.position.z;
        Player.Wait(2.1f);
        Assert.Equal(z, animal.transform.position.z);
        Player.Wait(0.2f);
        Assert.False(animal.dizzyEffect.activeSelf);
        Assert.True(animal.transform.position.z < z);
        var other = Game.currMonsterList[1];
        other.dizzyStart();
        // An animal killed while dizzy must end dead and not running, even after its dizzy time
        // runs out.
        other.Damage(1000f);
        Player.Wait(2.5f);
        Assert.True(other.animator.GetBool("isDead"));
        Assert.False(other.animator.GetBool("isRunning"));
        // Losing the level hides the animals after about 2 s and clears the stopped flag, so a
        // reused animal starts able to move.
        Game.showLevelResult(false);
        Player.Wait(2.1f);
        Assert.False(animal.gameObject.activeSelf);
        Assert.False(animal.navMeshAgent.isStopped);
    }

    [Fact]
    public void TheWallUpgradeRaisesItsLevelAndInk()
    {
        Data.wallLevel = 4;
        // Raises the wall from level 4 to 5, sets both current and maximum ink to 16.8, and plays
        // the upgrade effect.
        Game.updateInkLevel();
        Assert.Equal(5, Data.wallLevel);
        Assert.Equal(16.8f, Game.currInkWallNum, 3);
        Assert.Equal(16.8f, Game.currMaxInkNum, 3);
        var effect = Game.gameScenes[0].transform.Find("wallBuilding/updateEffect");
        Assert.True(effect.gameObject.activeSelf);
        Assert.True(effect.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void RewardsPayCoinsWithTheAdBonusAndDiamonds()
    {
        Game.levelCurrReward = 50;
        // Both payouts from a 50-coin base add up to 200, so the ad payout is larger than the
        // plain one; the 7 passed with true goes to diamonds only.
        Game.getLevelReward(false);
        Game.getLevelReward(true);
        Game.gameAddMoney(7, true);
        Assert.StartsWith("money 200 diamond 7", Player.Show());
        Assert.Contains("coinTxtGrp/moneyNum = 200", Player.Show());
    }

    [Fact]
    public void TheTutorialSpiderComesBeyondThePointOrOnTheSpawnLines()
    {
        // For the point (2, 0, 20), index 0 places its spider at (3, 0, 30), further along both
        // axes; a second index-0 call adds nothing.
        Game.showLevelTutorialMonster(0, new Vector3(2f, 0f, 20f));
        var spider = Assert.Single(Game.currMonsterList);
        Assert.Equal(new Vector3(3f, 0f, 30f), spider.transform.position);
        Game.showLevelTutorialMonster(0, new Vector3(0f, 0f, 10f));
        Assert.Single(Game.currMonsterList);
        var spawn = Game.monsterSpawenGrp.transform;
        Vector3 pos1 = spawn.Find("spawnPosGrp/pos1").position;
        // Index 1 spawns on the segment from pos1 to pos2 when it shares the z of pos1, otherwise
        // on the one from pos1 to pos6, at most 95% along; ten draws exercise the range.
        for (int i = 0; i < 10; i++)
        {
            Game.showLevelTutorialMonster(1, Vector3.zero);
            Vector3 p = Game.currMonsterList.Last().transform.position;
            Vector3 end = p.z == pos1.z ? spawn.Find("spawnPosGrp/pos2").position : spawn.Find("spawnPosGrp/pos6").position;
            float share = (p - pos1).magnitude / (end - pos1).magnitude;
            Assert.InRange(share, 0f, 0.95f);
            Assert.Equal(pos1 + (end - pos1) * share, p);
        }
    }

    [Fact]
    public void ASoldierDiesAtZeroLifeAndTheLastOneLosesTheLevel()
    {
        var soldier = Game.currHeroList.Single();
        // Soldier life is 500: a hit of 100 leaves 400, and the next 400 kills the soldier and
        // removes it from the list at once; it hides within 1.6 s and the lost panel follows about
        // 2 s later.
        soldier.Damage(100f);
        Assert.Equal(400f, soldier.attrib.currLife);
        soldier.Damage(400f);
        Assert.Empty(Game.currHeroList);
        Player.Wait(1.6f);
        Assert.False(soldier.gameObject.activeSelf);
        Assert.True(Game.isWaitingForResult);
        Player.Wait(2f);
        Assert.Contains("looseGrp", Player.Show());
    }

    [Fact]
    public void RestartSceneSavesAndBuildsTheSceneAgain()
    {
        var old = Game;
        Ok(Player.Drag("area0", "area1"));
        Data.gameMoney = 42;
        // restartScene saves first, so money 42 and the squad moved to area1 come back in the
        // rebuilt scene; the old manager compares equal to null once Unity has destroyed it.
        Game.restartScene();
        Player.Frame();
        Assert.True(old == null);
        Assert.NotSame(old, Game);
        Assert.StartsWith("money 42 diamond 0 level 1-1 heroLevel 0 areas 3 fury 0\nsquad area1 type0 level1 soldiers 1\nhero life 100 spears 5 charge 0 z 20\npanels: mainMunGrp", Player.Show());
    }

    [Fact]
    public void AdRequestsAreOnlyLogged()
    {
        // Console output is captured and then restored in finally, so a failing click cannot leave
        // later tests writing into this buffer.
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try { Ok(Player.Click("settingButton")); }
        finally { Console.SetOut(console); }
        Assert.Equal("CallAndroid chaping", log.ToString().Trim());
    }
}
