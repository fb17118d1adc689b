/*
 * Drives the base screen through Player clicks and drags, then checks money, unlocked areas,
 * squads, tutorial hints and highlights through the Player.Show text and the scene objects. Each
 * test starts from the GameTest setup. The assertions expect that setup to have one type-0 level-1
 * squad in area0, three unlocked areas and zero money. Tests set money first, then act, then read
 * state. BuySquad performs the three clicks a purchase needs, in order.
 */
using System.Linq;
using BehaviorDesigner.Runtime.Tactical;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class BaseScreenTests : GameTest
{
    /// <summary>
    /// Opens the draw menu, reveals the card and claims it; each click must succeed, so the caller
    /// needs enough money and an empty unlocked area.
    /// </summary>
    static void BuySquad()
    {
        Ok(Player.Click("getHeroButton"));
        Ok(Player.Click("questionMark1"));
        Ok(Player.Click("claimButton"));
    }

    [Fact]
    public void BuyingASquadPaysDrawsAndPlacesIt()
    {
        SetMoney(300);
        Ok(Player.Click("getHeroButton"));
        Assert.True(Canvas("newArmyMenu").activeSelf);
        Assert.False(Ui.mainMunGrp.activeSelf);
        Ok(Player.Click("questionMark1"));
        // Seed 7 fixes the draw, so the name and level labels of the first buy are known texts.
        Assert.Equal("超人", Canvas("newArmyMenu/panel_bg/heroInforGrp/heroName").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("级数：1", Canvas("newArmyMenu/panel_bg/heroInforGrp/LvlNum").GetComponent<UnityEngine.UI.Text>().text);
        Ok(Player.Click("claimButton"));
        // The squad drops into area1 from above: at 0.3 s it is still above 0.5, and by 1 s it has
        // landed at local y 0.
        Player.Wait(0.3f);
        Assert.True(Area(1).Find("heroGrp").localPosition.y > 0.5f);
        Player.Wait(0.7f);
        Assert.Equal(0f, Area(1).Find("heroGrp").localPosition.y);
        Assert.Contains(Engine.FindAll<Transform>(), t => t.name == "heroUpdateEffect" && t.gameObject.activeInHierarchy && t.position == Area(1).position);
        string shown = Player.Show();
        // Money falls from 300 to 205 and the button then asks 100, so the price rises after a
        // buy; heroLevel moves from 0 to 1 and the new squad sits in area1 beside the starting one
        // in area0.
        Assert.StartsWith("money 205 diamond 0 level 1-1 heroLevel 1 areas 3 fury 0\nsquad area0 type0 level1 soldiers 1\nsquad area1 type0 level1 soldiers 1\n", shown);
        Assert.Contains("mainMunGrp/getHeroButton/moneyNum = 100", shown);
        Assert.Contains("tutorialMergeGrp", shown);
    }

    [Fact]
    public void BuyingAnAreaUnlocksTheNextAndMovesTheCamera()
    {
        SetMoney(1000);
        Ok(Player.Click("getAreaButton"));
        // One area costs 100 and the count goes from 3 to 4; area3 takes the black outline, area4
        // the gray one, and the camera stays at the first menu position.
        Assert.StartsWith("money 900 diamond 0 level 1-1 heroLevel 0 areas 4 fury 0", Player.Show());
        Assert.Equal(Color.black, Area(3).Find("areaOutline").GetComponent<SpriteRenderer>().color);
        Assert.Equal(Color.gray, Area(4).Find("areaOutline").GetComponent<SpriteRenderer>().color);
        Assert.Equal(Game.mainMenuCameraPos[0], Game.heroMainCamera.position);
        Ok(Player.Click("getAreaButton"));
        Ok(Player.Click("getAreaButton"));
        // Each area costs 10 more than the one before: 100, 110 and 120 leave 670, and after three
        // buys the camera moves to the second menu position.
        Assert.Equal(1000 - 100 - 110 - 120, Data.gameMoney);
        Assert.Equal(Game.mainMenuCameraPos[1], Game.heroMainCamera.position);
    }

    [Fact]
    public void TheUpgradeHintShowsOnLevel1_2UntilASquadIsBoughtAndTheMergeHintUntilAMerge()
    {
        // Sub-level 2 is level 1-2; showMainMenu recomputes which hints are shown.
        Data.gameSubLevel = 2;
        SetMoney(300);
        Ui.showMainMenu();
        Assert.Contains("tutorialUpdateGrp", Player.Show());
        BuySquad();
        string shown = Player.Show();
        Assert.DoesNotContain("tutorialUpdateGrp", shown);
        Assert.Contains("tutorialMergeGrp", shown);
        // Merging the starting squad with the bought one finishes the merge tutorial, and a fresh
        // menu then shows no hint at all.
        Ok(Player.Drag("area1", "area0"));
        Assert.DoesNotContain("tutorialMergeGrp", Player.Show());
        Ui.showMainMenu();
        Assert.DoesNotContain("tutorial", Player.Show());
    }

    [Fact]
    public void TheDrawIsWeightedByShowRateExceptTheFirstBuy()
    {
        // Zeroing every rate leaves weights 1 and 3. At heroLevel 1 the rates are ignored and the
        // first squad of the first config comes out; later, the strong squad should win 3 of every
        // 4 draws, about 3000 of 4000, checked within 2800 to 3200.
        foreach (var attrib in Game.heroArmyConfigs.SelectMany(c => c.armyAttribs)) attrib.showRate = 0f;
        Game.heroArmyConfigs[1].armyAttribs[0].showRate = 1f;
        Game.heroArmyConfigs[2].armyAttribs[3].showRate = 3f;
        Data.heroLevel = 1;
        Assert.Same(Game.heroArmyConfigs[0].armyAttribs[0], Game.getNewHero());
        Data.heroLevel = 2;
        int strong = Enumerable.Range(0, 4000).Count(_ => Game.getNewHero() == Game.heroArmyConfigs[2].armyAttribs[3]);
        Assert.InRange(strong, 2800, 3200);
    }

    [Fact]
    public void NothingIsBoughtWithTooLittleMoney()
    {
        // 20 is below both the squad and the area price, so neither click changes money, areas or
        // panels, though the clicks themselves still succeed.
        SetMoney(20);
        Ok(Player.Click("getHeroButton"));
        Assert.StartsWith("money 20 diamond 0 level 1-1 heroLevel 0 areas 3", Player.Show());
        Assert.False(Canvas("newArmyMenu").activeSelf);
        Ok(Player.Click("getAreaButton"));
        Assert.Equal(3, Data.unlockedAreaNum);
    }

    [Fact]
    public void NoSquadIsBoughtWithoutAnEmptyArea()
    {
        SetMoney(1000);
        // Area0 holds the starting squad and these two buys fill areas 1 and 2, leaving no empty
        // unlocked area.
        BuySquad();
        BuySquad();
        int money = Data.gameMoney;
        Ok(Player.Click("getHeroButton"));
        Assert.Equal(money, Data.gameMoney);
        Assert.False(Canvas("newArmyMenu").activeSelf);
    }

    [Fact]
    public void NoAreaIsBoughtOnceAllAreUnlocked()
    {
        // With every area unlocked, the button takes no money and unlocks nothing.
        Data.unlockedAreaNum = GameScene.AreaCount;
        SetMoney(1000);
        Ok(Player.Click("getAreaButton"));
        Assert.Equal(1000, Data.gameMoney);
        Assert.Equal(GameScene.AreaCount, Data.unlockedAreaNum);
    }

    [Fact]
    public void ASquadDroppedOnAnEmptyAreaMovesThere()
    {
        // Dragging into an empty area moves the squad and its soldier; the group in the source
        // area stays at rest.
        Ok(Player.Drag("area0", "area2"));
        Assert.StartsWith("money 0 diamond 0 level 1-1 heroLevel 0 areas 3 fury 0\nsquad area2 type0 level1 soldiers 1\nhero", Player.Show());
        var soldier = Assert.Single(Game.currHeroList);
        Assert.True(soldier.gameObject.activeInHierarchy);
        Assert.Equal(2, soldier.belongedToAreaID);
        Assert.Equal(Vector3.zero, Area(0).Find("heroGrp").localPosition);
    }

    [Fact]
    public void TwoSquadsOfOneTypeAndLevelMergeOneLevelHigher()
    {
        // Adds a second type-0 level-1 squad in area1; the drop merges both soldiers into area0 at
        // level 2 and marks tutorial 0 as done.
        Game.addNewHero(Game.heroArmyConfigs[0].armyAttribs[0]);
        Ok(Player.Drag("area1", "area0"));
        Assert.Contains("squad area0 type0 level2 soldiers 2\nhero", Player.Show());
        Assert.Equal(2, Game.currHeroList.Count);
        Assert.All(Game.currHeroList, h => Assert.Equal(0, h.belongedToAreaID));
        Assert.True(Game.isTutorialFinished(0));
    }

    [Fact]
    public void ASquadOfAnotherLevelRefusesTheDropAndShowsWhy()
    {
        // area1 gets the attribs[1] squad and area2 another attribs[0] squad matching the dragged
        // one; the 1 s wait lets both land before the snapshot.
        Game.addNewHero(Game.heroArmyConfigs[0].armyAttribs[1]);
        Game.addNewHero(Game.heroArmyConfigs[0].armyAttribs[0]);
        Player.Wait(1f);
        string before = Player.Show();
        Vector3 from = Player.AreaScreenPoint("area0"), over = Player.AreaScreenPoint("area1");
        // Pressing on area0 lights area2, which holds a matching squad, with areaMode[2], and
        // shows one star for the level of the dragged squad.
        Player.Mouse(from.x, from.y, true);
        Assert.Same(Game.areaMode[2], Area(2).Find("areaBg").GetComponent<MeshRenderer>().material);
        Assert.True(Canvas("mainMunGrp/heroLevelInforGrp/levelBg/star0/star").activeSelf);
        Assert.False(Canvas("mainMunGrp/heroLevelInforGrp/levelBg/star1/star").activeSelf);
        // Hovering over the mismatched area1 tints the dragged soldier red and animates the level
        // panel; releasing there leaves the state as it was.
        Player.Mouse(over.x, over.y, true);
        var dragged = Area(0).GetComponentInChildren<idleHuntHeroController>();
        var block = new MaterialPropertyBlock();
        dragged._renderer.GetPropertyBlock(block);
        Assert.Equal(Color.red, block.GetColor("_Color"));
        Assert.True(Canvas("mainMunGrp/heroLevelInforGrp/levelBg").GetComponent<DOTweenAnimation>().tween.IsPlaying());
        Player.Mouse(over.x, over.y, false);
        Assert.Equal(before, Player.Show());
    }

    [Fact]
    public void ALockedAreaIsIgnored()
    {
        string before = Player.Show();
        // area5 lies past the three unlocked areas, so the drop changes nothing.
        Ok(Player.Drag("area0", "area5"));
        Assert.Equal(before, Player.Show());
    }
}
