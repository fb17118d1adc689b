/*
 * Tests the fury gauge that damage fills and its timed effect on soldiers, then the single-hero
 * shooting mode: shot and power buttons, running, life, aiming and upgrade stats. Fury tests use
 * ToughAnimal so damage lands without killing anything. The hero tests act on Game.currHero
 * without starting a fight.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tactical;
using BehaviorDesigner.Runtime.Tasks.Movement;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FuryAndHeroTests : GameTest
{
    /// <summary>
    /// The bar fills as fury over its maximum of 300, so 120 fury reads 0.4.
    /// </summary>
    static float FuryBar => Canvas("gamestateGrp/furyBtn/furyBar").GetComponent<Image>().fillAmount;
    static Color MoneyColor => Canvas("gamestateGrp/coinTxtGrp/moneyNum").GetComponent<TextMeshProUGUI>().color;

    static idleHuntMonsterController ToughAnimal()
    {
        StartFight();
        var animal = WaitForAnimal();
        // 100000 health keeps the animal alive however much damage the fury tests deal.
        animal.currentHealth = 100000f;
        return animal;
    }

    [Fact]
    public void DamageFillsTheFuryBarUpToItsMaximum()
    {
        var animal = ToughAnimal();
        animal.Damage(120f);
        Assert.Equal(120f, Game.currentFuryValue);
        Assert.Equal(0.4f, FuryBar, 3);
        Assert.False(Canvas("gamestateGrp/furyBtn/hand").activeSelf);
        // 500 more would make 620, but fury stops at 300; the full bar shows the hand and plays
        // its tween.
        animal.Damage(500f);
        Assert.StartsWith("money 0 diamond 0 level 1-1 heroLevel 0 areas 3 fury 300", Player.Show());
        Assert.Equal(1f, FuryBar);
        Assert.True(Canvas("gamestateGrp/furyBtn/hand").activeSelf);
        Assert.True(Canvas("gamestateGrp/furyBtn/furyBar").GetComponent<DOTweenAnimation>().tween.IsPlaying());
    }

    [Fact]
    public void FuryStartsOnlyFromAFullBar()
    {
        var animal = ToughAnimal();
        // 299 is one short, so the click is ignored; at exactly 300, fury starts.
        animal.Damage(299f);
        Ok(Player.Click("furyBtn"));
        Assert.False(Game.isFuryStart);
        animal.Damage(1f);
        Ok(Player.Click("furyBtn"));
        Assert.True(Game.isFuryStart);
        Assert.True(Canvas("gamestateGrp/furyBtn/furyEffect").activeSelf);
        Assert.False(Canvas("gamestateGrp/furyBtn/hand").activeSelf);
        Player.Wait(0.2f);
        Assert.Equal(Color.red, MoneyColor);
        float fury = Game.currentFuryValue;
        // While fury runs, damage adds no fury.
        animal.Damage(50f);
        Assert.Equal(fury, Game.currentFuryValue);
    }

    [Fact]
    public void FuryDrainsOverItsDurationThenEndsAndRefills()
    {
        var animal = ToughAnimal();
        animal.Damage(300f);
        Ok(Player.Click("furyBtn"));
        // Fury drains 300 over about 5 s: 150 is left at 2.5 s and none by 5.2 s, when the effect
        // ends and the money text turns white again; later damage refills the bar from 0.
        Player.Wait(2.5f);
        Assert.Equal(150f, Game.currentFuryValue, 0);
        Player.Wait(2.7f);
        Assert.Contains("fury 0\n", Player.Show());
        Assert.False(Game.isFuryStart);
        Assert.False(Canvas("gamestateGrp/furyBtn/furyEffect").activeSelf);
        Assert.Equal(Color.white, MoneyColor);
        animal.Damage(30f);
        Assert.Equal(30f, Game.currentFuryValue);
    }

    [Fact]
    public void FurySpeedsUpTheLeaderAndItsFollowers()
    {
        Game.addNewHero(Game.heroArmyConfigs[0].armyAttribs[0]);
        var leader = Game.currHeroList[0];
        var follower = Game.currHeroList[1];
        // A Leader Follow task added to the behavior tree of the hero group lets fury reach both
        // the leader and the listed agent.
        Game.heroGrp.GetComponent<BehaviorTree>().tasks.Add(new LeaderFollow
        {
            FriendlyName = "Leader Follow",
            leader = new SharedGameObject { Value = leader.gameObject },
            agents = new[] { new SharedGameObject { Value = follower.gameObject } },
        });
        ToughAnimal().Damage(300f);
        Ok(Player.Click("furyBtn"));
        foreach (var hero in new[] { leader, follower })
        {
            Assert.True(hero.transform.Find("Stickman_01.c/furyEffect").gameObject.activeSelf);
            // During fury each soldier shows its effect and animates at speed 2; after 5.5 s both
            // are back to speed 1.
            Assert.Equal(2f, hero.heroAnimatior.speed);
        }
        Player.Wait(5.5f);
        foreach (var hero in new[] { leader, follower })
        {
            Assert.False(hero.transform.Find("Stickman_01.c/furyEffect").gameObject.activeSelf);
            Assert.Equal(1f, hero.heroAnimatior.speed);
        }
    }

    [Fact]
    public void TheShotButtonStartsTheMatchThenThrowsSpears()
    {
        Game.showLevelTutorialMonster(0, new Vector3(0f, 0f, 20f));
        // The first press only starts the match and switches panels, allowing a run back and
        // hiding run forward; the second press throws.
        Ok(Player.Click("shotButton"));
        Assert.True(Game.isGameStarted);
        Assert.Equal("panels: gamestateGrp fightStateGrp", Player.Show().Split('\n').First(l => l.StartsWith("panels")));
        Assert.True(Canvas("fightStateGrp/runBackButton").activeSelf);
        Assert.False(Canvas("fightStateGrp/runForwardButton").activeSelf);
        Ok(Player.Click("shotButton"));
        var hero = Game.currHero;
        var spear = Assert.Single(Game.spearList);
        Assert.Equal("spear", spear.name);
        Assert.Equal(hero.shotPos.position, spear.position);
        // A plain throw flies at speed 6 from the shot point and uses one of five spears; the hand
        // spear returns within 0.4 s.
        Assert.Equal(6f, spear.GetComponent<Bullets>().speed);
        Assert.Equal(4, hero.attrib.currSpearNum);
        Assert.False(hero.handSpear.activeSelf);
        Player.Wait(0.4f);
        Assert.True(hero.handSpear.activeSelf);
        // With no spears left the press throws nothing, so only the first spear stays in the list.
        hero.attrib.currSpearNum = 0;
        Ok(Player.Click("shotButton"));
        Player.Wait(0.4f);
        Assert.Single(Game.spearList);
    }

    [Fact]
    public void HoldingThePowerButtonChargesTheShot()
    {
        var bar = Ui.powerIcon.GetComponent<Image>();
        // Holding charges the shot: red at 0.2 s, yellow and about 18 at 1 s, green and capped at
        // 30 with a full bar by 2.2 s; releasing empties the bar.
        Ok(Player.Press("powerButton", true));
        Player.Wait(0.2f);
        Assert.Equal(Color.red, bar.color);
        Player.Wait(0.8f);
        Assert.Equal(18f, Game.currHero.currShotSpeed, 0);
        Assert.Equal(Color.yellow, bar.color);
        Player.Wait(1.2f);
        Assert.Equal(30f, Game.currHero.currShotSpeed);
        Assert.Equal(Color.green, bar.color);
        Assert.Equal(1f, bar.fillAmount);
        Ok(Player.Press("powerButton", false));
        Assert.Equal(0f, bar.fillAmount);
    }

    [Fact]
    public void TheHeroRunsUntilReleaseOrAnEnd()
    {
        var hero = Game.currHero.transform;
        // The hero starts at z 20 and runs 5 units per second: back to 25 in 1 s, forward to the
        // end at 9, then back to 14; it stops on release.
        Ok(Player.Press("runBackButton", true));
        Player.Wait(1f);
        Ok(Player.Press("runBackButton", false));
        float z = hero.position.z;
        Assert.Equal(25f, z, 0);
        Player.Wait(1f);
        Assert.Equal(z, hero.position.z);
        Ok(Player.Press("runForwardButton", true));
        Player.Wait(5f);
        Assert.True(Game.currHero.isReachEnd);
        Assert.Equal(9f, hero.position.z, 0);
        Assert.False(Game.currHero.heroAnimatior.GetBool("forwardRun"));
        Ok(Player.Press("runForwardButton", false));
        // At the forward end, pressing forward again does not move the hero.
        Ok(Player.Press("runForwardButton", true));
        Player.Wait(0.5f);
        Assert.Equal(9f, hero.position.z, 0);
        Ok(Player.Press("runForwardButton", false));
        Ok(Player.Press("runBackButton", true));
        Player.Wait(1f);
        Assert.Equal(14f, hero.position.z, 0);
    }

    [Fact]
    public void TheHeroIsHurtDiesAndIsRevived()
    {
        var hero = Game.currHero;
        // Life starts at 100; 50 left is not low but 10 is, and the next hit of 40 stops life at 0
        // instead of going below.
        hero.reduceHeroLife(50f);
        Assert.Equal(50f, hero.attrib.currLife);
        Assert.False(Ui.lowBloodEffect.activeSelf);
        hero.reduceHeroLife(40f);
        Assert.True(Ui.lowBloodEffect.activeSelf);
        hero.reduceHeroLife(40f);
        Assert.Equal(0f, hero.attrib.currLife);
        Player.Wait(2.1f);
        Assert.Contains("looseGrp", Player.Show());
        hero.attrib.currSpearNum = 0;
        // Revive restores full life and all five spears and clears the low-life effect and the
        // result menu.
        Ok(Player.Click("reviveButton"));
        Assert.Equal(100f, hero.attrib.currLife);
        Assert.Equal(5, hero.attrib.currSpearNum);
        Assert.False(Ui.lowBloodEffect.activeSelf);
        Assert.False(Ui.resultMenu.activeSelf);
        Assert.True(hero.transform.Find("reviveEffect").gameObject.activeSelf);
    }

    [Fact]
    public void TheAimPointTintsByTargetFiresInFuryAndStaysOnScreen()
    {
        Game.showLevelTutorialMonster(0, new Vector3(0f, 0f, 20f));
        var animal = Game.currMonsterList[0];
        var aim = Ui.aimIcon;
        var image = aim.GetComponent<Image>();
        aim.SetActive(true);
        // These are screen points for the body and for a spot 0.9 units further in z, which counts
        // as the head.
        Vector3 body = Camera.main.WorldToScreenPoint(animal.transform.position);
        Vector3 head = Camera.main.WorldToScreenPoint(animal.transform.position + new Vector3(0f, 0f, 0.9f));
        aim.transform.position = body;
        Player.Frame();
        // Over the body the aim is green and the hit point of the hero follows the animal's x;
        // over the head it is red, and 200 pixels off it is white.
        Assert.Equal(Color.green, image.color);
        Assert.Equal(animal.transform.position.x, Game.currHero.hitPointPos.x, 3);
        aim.transform.position = head;
        Player.Frame();
        Assert.Equal(Color.red, image.color);
        aim.transform.position = body + new Vector3(200f, 0f, 0f);
        Player.Frame();
        Assert.Equal(Color.white, image.color);
        // Off-screen positions are clamped into the screen, here to x 0 and the top edge.
        aim.transform.position = new Vector3(-50f, 5000f, 0f);
        Player.Frame();
        Assert.Equal(new Vector3(0f, Screen.height, 0f), aim.transform.position);
        Ok(Player.Click("shotButton"));
        // The click only started the match; during fury the aim on the body then fires by itself
        // within two frames, costing 30 fury and no spear.
        Game.isFuryStart = true;
        Game.currentFuryValue = 300f;
        aim.transform.position = body;
        Player.Frame();
        Player.Frame();
        Assert.Single(Game.spearList);
        Assert.Equal(5, Game.currHero.attrib.currSpearNum);
        Assert.Equal(270f, Game.currentFuryValue);
    }

    [Fact]
    public void HeroStatsGrowWithTheUpgradeLevels()
    {
        // Blood level 3 gives 140 life, spear level 2 gives six spears, run level 3 gives speed 6
        // and power level 5 gives a maximum of 36; the hero's attrib and the manager's must match.
        Data.bloodLevel = 3;
        Data.spearNumLevel = 2;
        Data.runSpeedLevel = 3;
        Data.spearPowerLevel = 5;
        Game.currHero.updateHeroStatus();
        Game.updateHerosStatus();
        foreach (var attrib in new[] { Game.currHero.attrib, Game.attrib })
        {
            Assert.Equal(140f, attrib.MaxLife);
            Assert.Equal(6, attrib.currSpearNum);
            Assert.Equal(6f, attrib.runSpeed, 3);
        }
        Assert.Equal(36f, Game.currMaxPower, 3);
    }
}
