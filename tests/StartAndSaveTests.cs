/*
 * Tests starting a new game, saving on pause or quit, resuming at the next start, and
 * round-tripping save data through ES3 files. Each test drives the game through Player calls and
 * checks the text Show returns, or fields on Data, Game and Ui.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using ES3Types;
using UnityEngine;
using Xunit;

public class StartAndSaveTests : GameTest
{
    [Fact]
    public void NewGameStartsOnBaseScreenWithOneSquadAndPrices()
    {
        string shown = Player.Show();
        // Show's text is expected to open with a status line of counters, then one line per squad.
        Assert.StartsWith("money 0 diamond 0 level 1-1 heroLevel 0 areas 3 fury 0\nsquad area0 type0 level1 soldiers 1\n", shown);
        Assert.Contains("panels: mainMunGrp", shown);
        Assert.Contains("mainMunGrp/getHeroButton/moneyNum = 95", shown);
        Assert.Contains("mainMunGrp/getAreaButton/moneyNum = 100", shown);
    }

    [Fact]
    public void LeavingSavesAndTheNextStartResumes()
    {
        Ok(Player.Drag("area0", "area2"));
        SetMoney(250);
        Data.gameSubLevel = 3;
        // Only the status and single squad lines are kept, so the check after restart ignores the
        // panel and price lines that follow.
        string before = string.Join("\n", Player.Show().Split('\n').Take(2));
        // Pause must save; the next Start must restore the money, the sub level and the area the
        // squad was dragged to.
        Player.Pause();
        Player.Start();
        Assert.StartsWith(before + "\n", Player.Show());
        Assert.Equal(2, Game.currHeroList.Single().belongedToAreaID);
    }

    [Fact]
    public void OptionsAreSavedAndAppliedAtTheNextStart()
    {
        Ok(Player.Click("settingButton"));
        Ok(Player.Click("musicOptionBtn"));
        Ok(Player.Click("vibrateOptionBtn"));
        Assert.False(Data.isMusicOn);
        Player.Quit();
        Player.Start();
        Assert.False(Game.isPhoneVibrate);
        Ok(Player.Click("settingButton"));
        string shown = Player.Show();
        Assert.Contains("settingMenuObj/musicOptionBtn on", shown);
        // Sound was never clicked, so its label differs from the two toggled options.
        Assert.Contains("settingMenuObj/soundOptionBtn off", shown);
        Assert.Contains("settingMenuObj/vibrateOptionBtn on", shown);
        StartFight();
        Assert.True(Ui.gamestateGrp.activeSelf);
        // Starting a fight must honour the saved music-off choice, so background music stays
        // silent.
        Assert.False(Game.bgmController.isPlaying);
    }

    [Fact]
    public void SaveDataRoundTripsThroughAFileWithEveryField()
    {
        var saved = new GameObject("save").AddComponent<gameSaveData>();
        saved.initGameSaveData();
        var status = saved.gameData;
        // Each int or string field gets a distinct value counting up from 2, and each bool is
        // flipped, so any field the writer drops fails the comparison; for example, the first int
        // field gets 2 and a following string gets "text3".
        int n = 2;
        foreach (var f in typeof(gameSaveData.gameSaveStatus).GetFields())
        {
            if (f.FieldType == typeof(int)) f.SetValue(status, n++);
            else if (f.FieldType == typeof(bool)) f.SetValue(status, !(bool)f.GetValue(status));
            else if (f.FieldType == typeof(string)) f.SetValue(status, "text" + n++);
        }
        status.heroAreaList.Add(new gameSaveData.heroAreaAttribute { areaID = 4, heroType = 2, heroAreaLevel = 3 });
        status.heroAreaList.Add(new gameSaveData.heroAreaAttribute { areaID = 7, heroType = 1, heroAreaLevel = 5 });
        using (var writer = ES3Writer.Create("roundtrip.es3", new ES3Settings()))
        {
            writer.Write<gameSaveData>("data", saved);
            writer.Save();
        }
        gameSaveData.gameSaveStatus read;
        using (var reader = ES3Reader.Create("roundtrip.es3"))
            read = reader.Read<gameSaveData>("data").gameData;
        // The hero list holds objects compared by reference, so it is compared below as tuples
        // instead.
        foreach (var f in typeof(gameSaveData.gameSaveStatus).GetFields().Where(f => f.Name != "heroAreaList"))
            Assert.Equal(f.GetValue(status), f.GetValue(read));
        Assert.Equal(new[] { (4, 2, 3), (7, 1, 5) }, read.heroAreaList.Select(a => (a.areaID, a.heroType, a.heroAreaLevel)));
    }

    [Fact]
    public void ASaveWithUnknownAndMissingPropertiesStillLoads()
    {
        Engine.Reset();
        // The JSON adds unknown properties (owner, futureField, skin) and omits others such as
        // wallLevel; loading must skip the extras and leave missing fields at their defaults.
        File.WriteAllText(Path.Combine(SaveFolder, "idleheroBigHunterMergeTribeGameDataFile202011.es3"),
            "{\"idleheroBigHunterMergeTribeGameData2020\": {\"owner\": 3, \"gameData\": {\"gameLevel\": 2, \"gameSubLevel\": 4, \"gameMoney\": 77, " +
            "\"unlockedAreaNum\": 4, \"isMusicOn\": true, \"isSoundOn\": true, \"isVibrateOn\": true, \"futureField\": [1, {\"a\": 2}], " +
            "\"heroAreaList\": [{\"areaID\": 3, \"heroType\": 1, \"heroAreaLevel\": 2, \"skin\": 9}]}}}");
        Player.Start();
        Assert.StartsWith("money 77 diamond 0 level 2-4 heroLevel 0 areas 4 fury 0\nsquad area3 type1 level2 soldiers 2\n", Player.Show());
        // wallLevel is absent from the file, so it keeps its default of 0.
        Assert.Equal(0, Data.wallLevel);
    }
}
