/*
 * Gives each test a fresh game: a new temp save folder published through PERSISTENT_DATA_PATH, a
 * fixed random seed and a started Player, all torn down by Engine.Reset and deleting the folder.
 * Parallel runs are off, since every test shares the static manager instance and the environment
 * variable. The helpers read that instance and wrap common inputs and waits.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using BehaviorDesigner.Runtime.Tactical;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays a new game in a new save folder, through the scene the host builds.</summary>
public abstract class GameTest : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "idlehunt-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        // Seed 7 makes draws and spawns repeat from run to run, which the exact-value assertions
        // rely on.
        UnityEngine.Random.InitState(7);
        Player.Start();
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(folder, true);
    }

    protected string SaveFolder => folder;
    protected static idleHeroGameManager Game => idleHeroGameManager.Instance;
    protected static UIController Ui => Game.uiController;
    protected static gameSaveData.gameSaveStatus Data => Game.gameStutasData.gameData;
    protected static GameObject Canvas(string path) => Ui.canvasGrp.transform.Find(path).gameObject;
    protected static Transform Area(int i) => Game.sceneGrp.transform.Find("BaseTribeGrp/mergeArea/area" + i);
    /// <summary>
    /// Player actions return null on success and a message otherwise, such as "continueButton is
    /// not shown".
    /// </summary>
    protected static void Ok(string said) => Assert.Null(said);

    protected static void SetMoney(int money)
    {
        Data.gameMoney = money;
        Ui.refreshGameStatusUI();
    }

    protected static void Tap()
    {
        Player.Mouse(500f, 500f, true);
        Player.Mouse(500f, 500f, false);
    }

    /// <summary>startButton, then the camera move.</summary>
    protected static void StartFight()
    {
        Ok(Player.Click("startButton"));
        // 1.2 s covers the 1.1 s camera move.
        Player.Wait(1.2f);
    }

    /// <summary>Taps until the result menu shows and its roll is done.</summary>
    protected static void TapUntilResult()
    {
        // At most 30 taps, each followed by a 1.8 s reload; the final 2.2 s lets the reward roll
        // finish.
        for (int i = 0; i < 30 && !Ui.resultMenu.activeSelf; i++)
        {
            Tap();
            Player.Wait(1.8f);
        }
        Player.Wait(2.2f);
    }

    protected static idleHuntMonsterController WaitForAnimal()
    {
        // Waits at most 300 frames; First throws if no animal has come by then.
        for (int i = 0; i < 300 && Game.currMonsterList.Count == 0; i++) Player.Frame();
        return Game.currMonsterList.First();
    }
}
