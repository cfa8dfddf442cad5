/*
 * Checks what Launch reads back from ES2: the player id, the saved marks that set GameController
 * flags, the sync flag after a quit and per-character zone saves, relaunching to see what came
 * back. The last case captures Console output to check the link the Rate button opens.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Launch, and save, quit and restart.
public class LaunchTests : SceneTest
{
    [Fact]
    public void SetupKeepsThePlayerIdAndReadsTheSavedMarks()
    {
        // The id made at the first launch is compared after the relaunch, so it must come from the
        // save rather than be made anew.
        string uid = Game.uid;
        Assert.False(string.IsNullOrEmpty(uid));
        Assert.True(GameController.newAcc);
        Assert.False(GameController.AdFlood);

        // Each mark is saved as true under its tag. On the next Launch the four flags asserted
        // below come on, and newAcc is false.
        foreach (string tag in new[] { "adflood", "ldown", "trlk", "confirmhack" })
        {
            ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=" + tag);
        }
        Launch();

        Assert.Equal(uid, Game.uid);
        Assert.False(GameController.newAcc);
        Assert.True(GameController.AdFlood);
        Assert.True(GameController.LockDown);
        Assert.True(GameController.TradeLock);
        Assert.True(GameController.fingHacker);
        // The signing check stays in force: there is no Android signature here.
        Assert.True(GameController.UFO);
    }

    [Fact]
    public void QuitSavesTheGameAndSetsTheSyncFlag()
    {
        // The flag starts off on a first launch.
        Assert.False(Game.NeedSync);
        StartSinglePlayer();
        Game.hud.inventory.AddToInventory(Catalogue.Wood, 4);
        // Quit saves the game, asks the host to quit and sets NeedSync, which survives the
        // relaunch below.
        Input("HUD/InGame/Quit Click");
        Assert.True(Host.QuitRequested);
        Assert.True(Game.NeedSync);

        Launch();
        Assert.True(Game.NeedSync);
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/Menu/Ready/Singleplayer Click");
        Assert.True(Game.hud.inventory.HaveItems(Catalogue.Wood.id, 4));
    }

    [Fact]
    public void ZoneSaveIsKeptPerSlot()
    {
        CreateCharacter(0, "Alice");
        Input("HUD/Menu/Ready/Back Click");
        CreateCharacter(1, "Bob");
        // The zone is saved under slot 1, the slot just created for Bob.
        Game.SaveZone(Catalogue.Arena.zoneId);
        Assert.Equal(Catalogue.Arena.zoneId, Game.CheckSavedZone());

        Input("HUD/Menu/Ready/Back Click");
        // Slot 0 has no zone save, which reads as -1; deleting there leaves slot 1's zone save
        // alone.
        Input("HUD/Menu/Main/Slot0 Click");
        Assert.Equal(-1, Game.CheckSavedZone());
        Game.DeleteZoneSave();

        Input("HUD/Menu/Ready/Back Click");
        Input("HUD/Menu/Main/Slot1 Click");
        Assert.Equal(Catalogue.Arena.zoneId, Game.CheckSavedZone());
        Game.DeleteZoneSave();
        Assert.Equal(-1, Game.CheckSavedZone());
    }

    [Fact]
    public void RateOpensTheStoreLink()
    {
        // Console.Out is swapped for a StringWriter to catch the OpenURL line. It is put back in
        // finally so that a throw cannot leave later tests writing into it.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Input("HUD/Menu/Main/Rate Click");
        }
        finally
        {
            Console.SetOut(console);
        }
        // Neither Android nor iOS here: the Windows store.
        Assert.Contains("OpenURL: ms-windows-store://pdp/?ProductId=9nblggh4nth7", output.ToString());
    }
}
