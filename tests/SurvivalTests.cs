/*
 * Checks the survival zone across a relaunch, a night and a deleted character, all in single
 * player. EnterSurvival walks to the portal at x 10 and swings. Play relaunches, picks slot 0 and
 * runs a second, so a test calls Play after EnterSurvival to see where the saved run resumes.
 */
using UnityEngine;
using Xunit;

// The survival zone behind the town's portal at x 10: offline its run is saved, nights bring waves, death ends it.
public class SurvivalTests : InGameTest
{
    static Zone Survival
    {
        get { return Game.map.Zone(Catalogue.Survival.zoneId); }
    }

    static void EnterSurvival()
    {
        WalkTo(10f);
        Swing();
        Assert.True(Game.map.InSurvivalZone);
    }

    void Play()
    {
        Launch();
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/Menu/Ready/Singleplayer Click");
        Host.Run(1f);
    }

    [Fact]
    public void ARelaunchResumesInTheSurvivalZone()
    {
        StartSinglePlayer();
        EnterSurvival();
        Play();
        Assert.True(Game.map.InSurvivalZone);
        Assert.Equal(Survival.entry.position, Player.Position);
    }

    [Fact]
    public void NightfallBringsTheDaysWaveAndDeathPostsTheDayAndEndsTheRun()
    {
        StartSinglePlayer();
        EnterSurvival();
        int before = Survival.GetComponentsInChildren<Unit>().Length;
        // Seven tenths of a day length counts as night here. A single frame later the zone holds
        // exactly enemyCount more units, all of them slimes.
        Game.time.SetTime(Game.time.dayLength * 0.7f, 1);
        Host.Frame();
        Assert.Equal(before + Survival.enemyCount, Survival.GetComponentsInChildren<Unit>().Length);
        Assert.All(Survival.GetComponentsInChildren<Unit>(), u => Assert.Equal(Catalogue.Slime, u.unitAsset));

        // Left alone, the wave chases him down.
        string board = StoreTests.Log(() => Host.Run(40f));
        Assert.Contains("score 1 posted", board);
        // After the death CheckSavedZone reports -1, the value these tests also use for the town.
        Assert.Equal(-1, Game.CheckSavedZone());
    }

    [Fact]
    public void ACharacterDeletedAfterARunMakesWayForOneStartingInTown()
    {
        StartSinglePlayer();
        EnterSurvival();
        Launch();
        Input("HUD/Menu/Main/Slot0/Delete Click");
        Input("HUD/YesNo/Panel/Yes Click");
        StartSinglePlayer();
        Assert.Equal(-1, Game.map.myCurrentZone);
        Assert.Equal(Game.map.townEntry.position, Player.Position);
    }
}
