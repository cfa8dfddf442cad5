/*
 * Checks the game's outside services from a launched scene: the server check and its retries, the
 * promo banner, rewarded ads and the ad chest, cloud saves, the leaderboard, sharing, sound
 * settings, screenshots and the day/night cycle. A server reply is a line of comma-separated
 * fields written to a file in the test's save folder; ServerReplies points ServerCheck at that
 * file once and runs 120 s so the check's next retry reads it. WithoutServer relaunches with
 * GAME_SERVER cleared so the check starts out not updated. Several tests relaunch to prove what
 * the saves or PlayerPrefs keep, and service results are read from logs captured with
 * StoreTests.Log.
 */
using System;
using System.Globalization;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests : InGameTest
{
    /// <summary>
    /// Found again on each use, because every Launch rebuilds the scene and with it the ServerCheck
    /// component.
    /// </summary>
    static ServerCheck Check
    {
        get { return Program.Find("ServerCheck").GetComponent<ServerCheck>(); }
    }

    // Launches with no server reachable (GAME_SERVER unset; the next test sets it again).
    void WithoutServer()
    {
        // Cleared before Launch so the new scene's check finds no server and UPDATED stays false.
        Environment.SetEnvironmentVariable("GAME_SERVER", null);
        Launch();
    }

    // The server's reply, read from a file the next time the check runs (it retries every 120 s until it gets one).
    void ServerReplies(string reply)
    {
        string file = Path.Combine(dataPath, "check.txt");
        File.WriteAllText(file, reply);
        // The url is switched to a file URI only on the first reply; later replies rewrite the
        // same file, and the ?a=game query stays on it.
        if (!Check.url.StartsWith("file:"))
        {
            Check.url = new Uri(file).AbsoluteUri + "?a=game";
        }
        // 120 s is the retry period, so exactly one retry reads the new reply.
        Host.Run(120f);
    }

    /// <summary>
    /// The game's timestamp in whole seconds, the scale used by the replies and the adChest save
    /// (7200 is two hours, 86400 a day).
    /// </summary>
    static long Now
    {
        get { return (long)Helpers.GetTimeStamp(); }
    }

    static int PngWidth(byte[] png)
    {
        // A PNG's width is the big-endian 32-bit integer at bytes 16 to 19, inside the IHDR chunk
        // after the 8-byte signature and the chunk's length and type; bytes 00 00 01 90 give 400.
        return png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
    }

    static int PngHeight(byte[] png)
    {
        // The height follows the width as the next big-endian 32-bit integer, at bytes 20 to 23.
        return png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
    }

    [Fact]
    public void TheServerCheckAtLaunchSetsTimeVersionsAndFlags()
    {
        // The launch's check was answered by the loopback server that SceneTest starts, so these
        // are that server's reply values.
        Assert.True(ServerCheck.UPDATED);
        Assert.InRange(ServerCheck.TS, Now - 5, Now);
        Assert.Equal(1f, ServerCheck.SERVERVER);
        Assert.Equal(1f, ServerCheck.SERVERBUILDVER);
        Assert.False(ServerCheck.NEEDUPDATE);
        Assert.Equal(1, PlayerPrefs.GetInt("dds"));
        Assert.Equal("127.0.0.1", ServerCheck.MYIP);
        Assert.True(ServerCheck.CUSTOMLOG);
        Assert.True(ServerCheck.GOOGLEREQUIRED);
        // "dds" on: the launch uploads the save, named by the player's uid.
        Launch();
        // The uploaded copy under server/saves is named by the uid and must match the local raw
        // save byte for byte.
        Assert.Equal(ES2.LoadRaw(Definitions.m_CharacterSavePath), File.ReadAllBytes(Path.Combine(dataPath, "server", "saves", Game.uid)));
    }

    [Fact]
    public void AReplyWithARequiredUpdateSetsItsFlagsAndKeepsTheBuildVersion()
    {
        WithoutServer();
        Assert.False(ServerCheck.UPDATED);
        long ts = Now;
        // On a device whose numbers take a decimal comma, the server's versions read the same.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // In de-DE, 1.5 is written 1,5; the reply's 1.5 and 2.25 must still read as 1.5 and 2.25,
        // and the finally block restores the culture for the asserts and later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // Fields in the order the asserts read them: timestamp, server version 1.5, update
            // required 1, build version 2.25, dds 7, IP, custom log 0, google required 0.
            ServerReplies(ts + ",1.5,1,2.25,7,127.0.0.1,0,0");
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        Assert.True(ServerCheck.UPDATED);
        Assert.Equal(ts, ServerCheck.TS);
        Assert.Equal(1.5f, ServerCheck.SERVERVER);
        Assert.True(ServerCheck.NEEDUPDATE);
        Assert.Equal(2.25f, ServerCheck.SERVERBUILDVER);
        Assert.Equal(7, PlayerPrefs.GetInt("dds"));
        Assert.Equal("127.0.0.1", ServerCheck.MYIP);
        Assert.False(ServerCheck.CUSTOMLOG);
        Assert.False(ServerCheck.GOOGLEREQUIRED);

        // A required update keeps the server's build version for the next launches.
        Launch();
        // Relaunched without a server, UPDATED is false again, while MANVER keeps the 2.25 stored
        // because the update was required.
        Assert.False(ServerCheck.UPDATED);
        Assert.Equal(2.25f, ServerCheck.MANVER);
    }

    [Fact]
    public void AnEmptyReplyRetriesAndAnUpdateNotRequiredKeepsNoBuildVersion()
    {
        WithoutServer();
        // An empty reply sets nothing, and the check keeps retrying.
        ServerReplies("");
        Assert.False(ServerCheck.UPDATED);

        // The same fields with update required 0 and both flags 1: NEEDUPDATE is false, so the
        // relaunch stores no build version and MANVER stays 0.
        ServerReplies(Now + ",1.5,0,2.25,7,127.0.0.1,1,1");
        Assert.True(ServerCheck.UPDATED);
        Assert.False(ServerCheck.NEEDUPDATE);
        Assert.True(ServerCheck.CUSTOMLOG);
        Assert.True(ServerCheck.GOOGLEREQUIRED);
        Launch();
        Assert.Equal(0f, ServerCheck.MANVER);
    }

    [Fact]
    public void ThePromoReplyShowsItsBannerOnTheGameoverAndMenu()
    {
        // The server's promo names an image it serves itself (64 x 32).
        Sprite shown = Program.Find("HUD/Gameover/Panel/Promo").GetComponent<Image>().sprite;
        // The banner image comes from the launch's promo reply, and the game-over and menu banners
        // share one sprite.
        Assert.Equal(64, shown.texture.width);
        Assert.Equal(32, shown.texture.height);
        Assert.Same(shown, Program.Find("HUD/Menu/Main/Promo").GetComponent<Image>().sprite);
        string log = StoreTests.Log(() => Input("HUD/Menu/Main/Promo Click"));
        Assert.Contains("OpenURL: ", log);
    }

    [Fact]
    public void ARewardedAdForGemsPaysTwoGemsOnceAndCountsTheView()
    {
        // The button shows when the main menu is shown again after the server check.
        Assert.False(Active("HUD/Menu/Main/AdForGems"));
        // Opening and leaving character creation shows the main menu again, and the button now
        // appears.
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/CharacterCreate/Back Click");
        Input("HUD/Menu/Main/AdForGems Click");
        Host.Run(0.2f);

        // One reward: 2 gems, one view counted and saved under fixed_ad_view, the button hidden
        // and time scale back at 1.
        Assert.Equal(2, Game.goods.Gems);
        Assert.Equal(1, AdManager.instance.ViewCount);
        Assert.Equal(1, ES2.Load<int>(Definitions.m_CharacterSavePath + "&tag=fixed_ad_view"));
        Assert.False(Game.hud.adForGemButton.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // The next video (loaded after the first closed) rewards no one: the callback ran once.
        Assert.True(RewardBasedVideoAd.Instance.IsLoaded());
        // The video loaded after the first one closed is shown directly; it pays nothing more and
        // adds no view.
        RewardBasedVideoAd.Instance.Show();
        Host.Run(0.2f);
        Assert.Equal(2, Game.goods.Gems);
        Assert.Equal(1, AdManager.instance.ViewCount);

        Launch();
        // After a relaunch the view count and the gems are read back from the save.
        Assert.Equal(1, AdManager.instance.ViewCount);
        Assert.Equal(2, Game.goods.Gems);
    }

    [Fact]
    public void TheAdChestAppearsInOfflineTownWhenDueAndItsAdOpensIt()
    {
        // The last chest was opened two hours ago: the next one is due.
        ES2.Save(Helpers.GetTimeStamp() - 7200, Definitions.m_CharacterSavePath + "&tag=adChest");
        // Launch follows the save so the chest's due time is read from it.
        Launch();
        CreateCharacter(0, "Alice");
        // Seeding before the town loads fixes the chest's later loot draw.
        UnityEngine.Random.InitState(6);
        Input("HUD/Menu/Ready/Singleplayer Click");

        // The local clock agrees with the server, so timeCheat is false and the chest stands at
        // the town's other entry.
        Assert.False(Game.goods.timeCheat);
        GameObject chest = Game.adPromo.currentChest;
        Assert.True(chest.activeInHierarchy);
        Assert.Equal(Game.town.otherEntry.position.x, chest.transform.position.x);

        // The player walks up to it and swings; its video plays and it opens.
        WalkTo(chest.transform.position.x - 0.5f);
        Swing();
        Host.Run(0.5f);
        Assert.Equal(1, AdManager.instance.ViewCount);
        Assert.False(chest.activeInHierarchy);
        // Opening resets the chest's saved time to now, within the last minute.
        Assert.True(ES2.Load<double>(Definitions.m_CharacterSavePath + "&tag=adChest") > Now - 60);

        // With this seed its loot is the combo book and the card, which weigh alike; he walks over it to take it.
        Host.Run(1.5f);
        // Walking three units to each side of where the hero stands passes over the dropped loot
        // and picks it up.
        float spot = Player.Position.x;
        WalkTo(spot - 3f);
        WalkTo(spot + 3f);
        Assert.Equal(1, Count(Catalogue.ComboBook));
        Assert.Equal(1, Count(Catalogue.CharacterCard));
    }

    [Fact]
    public void TheInGameVideoForCoinsPlaysAndCountsTheView()
    {
        CreateCharacter(0, "Alice");
        Input("HUD/Menu/Ready/Singleplayer Click");
        // The in-game coins video counts its view in the same counter as the menu's gem video.
        Input("HUD/InGame/AdForCoins Click");
        Host.Run(0.2f);
        Assert.Equal(1, AdManager.instance.ViewCount);
    }

    [Fact]
    public void TheMenusUpdateButtonOpensThisPlatformsStorePage()
    {
        // The logged link is this platform's store page for the game.
        string log = StoreTests.Log(() => Input("HUD/Menu/Main/Update Click"));
        Assert.Contains("OpenURL: ms-windows-store://pdp/?ProductId=9nblggh4nth7", log);
    }

    [Fact]
    public void AClockDaysOffTheServerTimeBlocksTheAdChestAndAds()
    {
        // The last chest was opened two hours ago: the next one is due.
        ES2.Save(Helpers.GetTimeStamp() - 7200, Definitions.m_CharacterSavePath + "&tag=adChest");
        // The chest is due by its saved time, but the reply below puts the server's time 3 × 86400
        // s, three days, ahead of the local clock.
        WithoutServer();
        CreateCharacter(0, "Alice");
        ServerReplies(Now + 3 * 86400 + ",1.5,0,2.25,7,127.0.0.1,0,0");
        Input("HUD/Menu/Ready/Back Click");
        // Back on the main menu after that reply, the ad button stays hidden.
        Assert.False(Active("HUD/Menu/Main/AdForGems"));
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/Menu/Ready/Singleplayer Click");

        // The three-day gap sets timeCheat: no chest is placed and no ad is viewed.
        Assert.True(Game.goods.timeCheat);
        Assert.Null(Game.adPromo.currentChest);
        Assert.Equal(0, AdManager.instance.ViewCount);
    }

    [Fact]
    public void ACloudSaveLoadedBackFromAUidRestoresTheSave()
    {
        StartSinglePlayer();
        InventoryManager bag = Game.hud.inventory;
        Game.goods.AddGem(5);
        // Save writes the local save and a copy to playgames-saves/cloudsave.
        Input("HUD/InGame/Save Click");
        string cloud = Path.Combine(dataPath, "playgames-saves");
        Assert.Equal(ES2.LoadRaw(Definitions.m_CharacterSavePath), File.ReadAllBytes(Path.Combine(cloud, "cloudsave")));

        // The player's cloud save, kept under the player's id, is loaded over a save that lost the apple and the gems.
        File.Copy(Path.Combine(cloud, "cloudsave"), Path.Combine(cloud, Game.uid));
        // The hero is expected to carry an apple; it and the 5 gems are removed, and SaveNoSync
        // saves locally only.
        bag.RemoveItems(Catalogue.Apple.id, 1);
        Game.goods.RemoveGems(5);
        Game.SaveNoSync();
        Assert.False(bag.HaveItems(Catalogue.Apple.id, 1));

        // The file named after the uid in playgames-saves replaces the local save, bringing back
        // the apple and the 5 gems.
        Game.social.LoadSaveFromUID(Game.uid);
        Assert.True(bag.HaveItems(Catalogue.Apple.id, 1));
        Assert.Equal(5, Game.goods.Gems);
        Assert.False(GameController.fingHacker);

        // A uid with no cloud save yet leaves the local save as it is.
        Game.social.LoadSaveFromUID("nobody");
        Assert.True(bag.HaveItems(Catalogue.Apple.id, 1));
        Assert.Equal(5, Game.goods.Gems);

        // A restored save that carries the cheat mark marks this session.
        ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=confirmhack");
        // The save carrying the confirmhack tag is stored as uid marked's cloud save, then the
        // local tag is deleted, so only the restored save carries it.
        File.WriteAllBytes(Path.Combine(cloud, "marked"), ES2.LoadRaw(Definitions.m_CharacterSavePath));
        ES2.Delete(Definitions.m_CharacterSavePath + "&tag=confirmhack");
        Game.social.LoadSaveFromUID("marked");
        // Loading that save sets the static fingHacker for this session.
        Assert.True(GameController.fingHacker);
    }

    [Fact]
    public void LoadingTheCloudSaveRestoresTheBagAndGems()
    {
        StartSinglePlayer();
        Game.goods.AddGem(5);
        Input("HUD/InGame/Save Click");
        // A later session loses the apple and the gems from the local save, then loads the cloud save.
        Launch();
        // After the relaunch the hero loads from slot 0 with the cloud copy made by the earlier
        // Save.
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/Menu/Ready/Singleplayer Click");
        Game.hud.inventory.RemoveItems(Catalogue.Apple.id, 1);
        Game.goods.RemoveGems(5);
        Game.SaveNoSync();
        // CloudLoad only asks; nothing changes until Yes is clicked.
        Input("HUD/InGame/CloudLoad Click");
        Assert.Equal(0, Game.goods.Gems);
        Input("HUD/YesNo/Panel/Yes Click");
        Assert.True(Game.hud.inventory.HaveItems(Catalogue.Apple.id, 1));
        Assert.Equal(5, Game.goods.Gems);
    }

    [Fact]
    public void HighScoresOver700AreNotPostedAndTheBoardKeepsTheRestAcrossARelaunch()
    {
        // The board lists posted scores from high to low: 701 and 5000 are over 700 and not
        // posted, while 700 itself is.
        string board = StoreTests.Log(() =>
        {
            foreach (int score in new[] { 650, 700, 701, 5000 })
            {
                Game.social.PostHighScore(score);
            }
            Input("HUD/Menu/Main/Leaderboard Click");
        });
        Assert.Contains("leaderboard YOUR_LEADERBOARD_ID: 700, 650" + Environment.NewLine, board);

        // The board keeps them across a relaunch.
        Launch();
        board = StoreTests.Log(() => Input("HUD/Menu/Main/Leaderboard Click"));
        Assert.Contains("leaderboard YOUR_LEADERBOARD_ID: 700, 650" + Environment.NewLine, board);
    }

    [Fact]
    public void ShareOnTheGameoverScreenUploadsTheScreenshotAndPostsItsAddress()
    {
        CreateCharacter(0, "Alice");
        Input("HUD/Menu/Ready/Singleplayer Click");
        // The death takes the screenshot that the game-over screen shows.
        Game.player.TakeDamage(999);
        Host.Run(2f);
        Assert.NotNull(Game.screenshot.ImageData);
        // Share uploads the screenshot into server/screenshots and posts the store link along with
        // the uploaded file's address.
        string log = StoreTests.Log(() => Input("HUD/Gameover/Panel/Share Click"));
        Assert.Contains("Facebook: shared https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier, log);
        string[] stored = Directory.GetFiles(Path.Combine(dataPath, "server", "screenshots"));
        Assert.Equal(Game.screenshot.ImageData, File.ReadAllBytes(Assert.Single(stored)));
        Assert.Contains("with " + Environment.GetEnvironmentVariable("GAME_SERVER") + "/screenshots/" + Path.GetFileName(stored[0]), log);
        Assert.Contains("success: FBPosted", log);
        // ShareOthers starts an Android share intent without an exception, and the Share button
        // stays interactable.
        log = StoreTests.Log(() => Input("HUD/Gameover/Panel/ShareOthers Click"));
        Assert.Contains("startActivity(android.content.Intent)", log);
        Assert.DoesNotContain("Exception", log);
        Assert.True(Program.Find("HUD/Gameover/Panel/Share").GetComponent<Button>().interactable);
    }

    [Fact]
    public void TogglingSoundAndMusicSavesTheSettingAndMutes()
    {
        InAudioNode sfx = Program.Find("GameController/Sound/Sfx").GetComponent<InAudioNode>();
        Assert.Equal(1f, sfx.volume);
        Assert.True(Game.sound.SoundOn);

        // Each toggle saves 0 to PlayerPrefs; the sfx volume drops to 0 and every music group is
        // muted.
        Input("HUD/Menu/Main/Sound Click");
        Input("HUD/Menu/Main/Music Click");
        Assert.Equal(0, PlayerPrefs.GetInt("sound"));
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.Equal(0f, sfx.volume);
        Assert.False(Game.sound.SoundOn);
        Assert.All(Game.sound.musicGroups, g => Assert.True(g.muted));

        Launch();
        // The relaunch reads the saved settings back, so the mute holds.
        Assert.Equal(0f, Program.Find("GameController/Sound/Sfx").GetComponent<InAudioNode>().volume);
        Assert.All(Game.sound.musicGroups, g => Assert.True(g.muted));

        // Turning music back on saves 1 and unmutes every group; SoundOn reads true at this point.
        Input("HUD/Menu/Main/Music Click");
        Assert.Equal(1, PlayerPrefs.GetInt("music"));
        Assert.True(Game.sound.SoundOn);
        Assert.All(Game.sound.musicGroups, g => Assert.False(g.muted));
    }

    [Fact]
    public void AScreenshotFlashesAndWritesA400PixelWidePng()
    {
        Image flash = Program.Find("HUD/Flash").GetComponent<Image>();
        // After 0.3 s the flash shows at more than half opacity; a second later it is hidden and
        // the PNG is written.
        Game.screenshot.ScreenIt();
        Host.Run(0.3f);
        Assert.True(flash.gameObject.activeSelf);
        Assert.True(flash.color.a > 0.5f);

        Host.Run(1f);
        Assert.False(flash.gameObject.activeSelf);
        byte[] png = File.ReadAllBytes(Path.Combine(dataPath, "screenshot.png"));
        Assert.Equal(400, PngWidth(png));
        // The height keeps the screen's aspect in integer division: on an 800 × 600 screen, 400 *
        // 600 / 800 = 300.
        Assert.Equal(400 * Screen.height / Screen.width, PngHeight(png));
        Assert.Equal(png, Game.screenshot.ImageData);
        Assert.Equal(400, Game.hud.gameover.screenshotImage.sprite.texture.width);
    }

    [Fact]
    public void TheTimeCycleTintsTheBackgroundAndSwitchesTheTownMusicAndDecorations()
    {
        StartSinglePlayer();
        TimeController time = Game.time;
        SpriteRenderer sky = Program.Find("GameController/Background/Sky").GetComponent<SpriteRenderer>();
        // The month's decoration (there may be none).
        int month = DateTime.Now.Month;
        // December is Xmas, February Cny, August to October MidAutumn, and any other month has
        // none.
        string season = month == 12 ? "Xmas" : month == 2 ? "Cny" : month >= 8 && month <= 10 ? "MidAutumn" : null;
        // At Christmas group 5 plays both day and night; otherwise group 0 plays by day and group
        // 1 by night.
        InMusicGroup day = Game.sound.musicGroups[season == "Xmas" ? 5 : 0];
        InMusicGroup night = Game.sound.musicGroups[season == "Xmas" ? 5 : 1];
        Assert.True(day.playing);

        // Runs to 2 s past half a day from the current clock: still day, with a warm sky tint.
        Host.Run(time.dayLength * 0.5f - time.Clock + 2f);
        Assert.True(time.dayTime);
        Assert.Equal(new Color(1f, 0.85f, 0.63f), sky.color);

        // Runs to 2 s past 70% of the day: night, dark sky and night music; the day music stops
        // unless both are group 5.
        Host.Run(time.dayLength * 0.7f - time.Clock + 2f);
        Assert.False(time.dayTime);
        Assert.Equal(new Color(0.25f, 0.25f, 0.25f), sky.color);
        Assert.True(night.playing);
        Assert.Equal(day == night, day.playing);
        // Only the month's decoration is active, and its particles play at night.
        foreach (string name in new[] { "Xmas", "Cny", "MidAutumn" })
        {
            Assert.Equal(name == season, Program.Find("GameController/Events/" + name).activeSelf);
        }
        ParticleSystem particles = season == null ? null : Program.Find("GameController/Events/" + season + "/Particles").GetComponent<ParticleSystem>();
        Assert.True(season == null || particles.isPlaying);

        // A new day (the master's time) brings the day back.
        time.SetTime(0f, 2);
        // SetTime to clock 0 brings the day back within a second: white sky, day music, and the
        // season's particles stopped.
        Host.Run(1f);
        Assert.True(time.dayTime);
        Assert.Equal(Color.white, sky.color);
        Assert.True(day.playing);
        Assert.True(season == null || !particles.isPlaying);
    }
}
