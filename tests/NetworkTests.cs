/*
 * Drives the game's online flow through menu input lines on the loopback cloud: connecting to
 * multiplayer, creating and starting a room, leaving it through death, and the game's handling of
 * custom auth responses. The helpers chain together: Login clicks Multiplayer and hands name/value
 * pairs to Respond, which builds the response dictionary, broadcasts it and runs half a second so
 * the game can react; PlayOnline and DieAndContinue open and close a room's life. Each test starts
 * from the fresh launch SceneTest gives it, and some call Launch again to check that a saved value
 * outlives a relaunch.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Multiplayer on the loopback cloud, the custom auth responses, and the chat and emotes of a room.
public class NetworkTests : SceneTest
{
    /// <summary>
    /// Save key of the session counter: the first connection's auth parameters end in sess=1 and
    /// the counter reads 2 once the auth response is in, so the response advances it by one.
    /// </summary>
    const string SessionTag = Definitions.m_CharacterSavePath + "&tag=nsess";

    // The hero in a started room of its own.
    static void PlayOnline()
    {
        // Start is clicked only after FindGame has put the hero in a room as its master client,
        // the state the first test checks before it starts.
        Input("HUD/Menu/Ready/Multiplayer Click");
        Input("HUD/Menu/Ready/FindGame Click");
        Input("HUD/Menu/Room/Start Click");
    }

    // Dead alone in his room, the game is over; the game-over screen's way on leaves for the menu, offline.
    static void DieAndContinue()
    {
        // 999 damage is taken to kill a new hero in one hit; the two seconds let the game-over
        // screen come up before its Continue button is clicked.
        Game.player.TakeDamage(999);
        Host.Run(2f);
        Input("HUD/Gameover/Panel/Continue Click");
    }

    // Multiplayer, with the custom auth service answering this data.
    static void Login(params object[] pairs)
    {
        // Program.Execute runs no frames, so the response is broadcast while the connection
        // started by this click is still pending.
        Assert.Null(Program.Execute("HUD/Menu/Ready/Multiplayer Click"));
        Respond(pairs);
    }

    // The custom auth service's answer, as PUN delivers it.
    static void Respond(params object[] pairs)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        // Arguments are read as key then value, in steps of two; a repeated key makes
        // Dictionary.Add throw, and an odd count reads past the end of the array.
        for (int i = 0; i < pairs.Length; i += 2)
        {
            data.Add((string)pairs[i], pairs[i + 1]);
        }
        // Sent by message name as PUN would call it; the half second lets the game act on it, for
        // example going offline on a lockdown or a negative balance.
        Host.Broadcast("OnCustomAuthenticationResponse", data);
        Host.Run(0.5f);
    }

    /// <summary>
    /// The HUD message line, where a refused login shows its reason.
    /// </summary>
    static string Message
    {
        get { return Game.hud.message.text.text; }
    }

    [Fact]
    public void MultiplayerConnectsCreatesARoomStartsAndDisconnects()
    {
        CreateCharacter(0, "Alice");
        Assert.Null(Program.Execute("HUD/Menu/Ready/Multiplayer Click"));
        Assert.True(Game.hud.loading.activeSelf);
        // The query is built from the save and the hero: uid, nickname, the h flag, the se pool
        // and the session count; the checks include the & delimiters so one field cannot match
        // inside another.
        string parameters = PhotonNetwork.AuthValues.AuthGetParameters;
        Assert.Contains("u=" + Game.uid + "&", parameters);
        Assert.Contains("&nn=Alice&h=0&", parameters);
        Assert.Contains("&se=i_us" + Definitions.VERSION + "&", parameters);
        Assert.EndsWith("&sess=1", parameters);
        Assert.Equal(Game.uid, PhotonNetwork.AuthValues.UserId);
        Assert.Equal("Alice", PhotonNetwork.player.name);
        // Half a second on the loopback cloud completes the connection and hides the loading
        // screen.
        Host.Run(0.5f);
        Assert.True(PhotonNetwork.connected && !PhotonNetwork.offlineMode);
        Assert.False(Game.hud.loading.activeSelf);
        // The auth response counts the session.
        Assert.Equal(2, ES2.Load<int>(SessionTag));

        Input("HUD/Menu/Ready/FindGame Click");
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.False((bool)PhotonNetwork.room.customProperties["started"]);
        Assert.True(Game.hud.menu.roomScreen.activeInHierarchy);
        Assert.Equal("Alice", Game.hud.menu.roomList.GetComponentInChildren<UnityEngine.UI.Text>().text);

        Input("HUD/Menu/Room/Start Click");
        Assert.True((bool)PhotonNetwork.room.customProperties["started"]);
        Assert.True(Game.Playing);
        Assert.True(Game.player.GetComponent<PhotonView>().isMine);
        Assert.True(Game.hud.chat.mainContainer.activeSelf);

        DieAndContinue();
        Assert.True(PhotonNetwork.offlineMode);
        Assert.Null(PhotonNetwork.room);
        Assert.True(Game.player == null);
        Assert.True(Game.hud.menu.mainScreen.activeInHierarchy);
    }

    [Fact]
    public void ChatReachesTheListWithTheSenderNameAndAnEmoteShows()
    {
        CreateCharacter(0, "Alice");
        PlayOnline();
        Input("type HUD/InGame/Chat/Panel/Input hello");
        Input("HUD/InGame/Chat/Panel/Send Click");
        Assert.Equal("Alice: hello", Game.hud.chat.list.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(string.Empty, Game.hud.chat.input.text);
        // An empty input sends nothing.
        Input("HUD/InGame/Chat/Panel/Send Click");
        Assert.Equal(1, Game.hud.chat.list.childCount);

        // Emote1 puts sprite 1 of the chat's emote list on the hero's Emote child; after five
        // seconds it is hidden again.
        Input("HUD/InGame/Chat/Panel/EmoteButton Click");
        Input("HUD/InGame/Chat/Panel/Emotes/Emote1 Click");
        SpriteRenderer emote = Game.player.transform.Find("Emote").GetComponent<SpriteRenderer>();
        Assert.True(emote.gameObject.activeSelf);
        Assert.Same(Game.hud.chat.emotes[1], emote.sprite);
        Host.Run(5f);
        Assert.False(emote.gameObject.activeSelf);
    }

    [Fact]
    public void AuthResponseGrantsItemsRestoresPurchasesAndLocksDown()
    {
        CreateCharacter(0, "Alice");
        // purchaseRestore names a product to restore and GrantItm a comma-separated grant whose
        // middle field is the Wood id and last field the count 3; restoring this product yields 10
        // gems and marks the buyer.
        Login("purchaseRestore", PPPP.kCoins2000, "GrantItm", "0," + Catalogue.Wood.id + ",3");
        Assert.False(PhotonNetwork.offlineMode);
        Assert.Equal(10, Game.goods.Gems);
        Assert.True(Game.goods.Purchased());

        // The granted item waits for the game to start.
        Host.Run(3f);
        // Three seconds on the menu do not deliver the grant; it arrives only once a room has
        // started, and 3.5 s later all 3 Wood are in the bag.
        Assert.False(Game.hud.inventory.HaveItems(Catalogue.Wood.id, 1));
        Input("HUD/Menu/Ready/FindGame Click");
        Input("HUD/Menu/Room/Start Click");
        Host.Run(3.5f);
        Assert.True(Game.hud.inventory.HaveItems(Catalogue.Wood.id, 3));

        DieAndContinue();
        Input("HUD/Menu/Main/Slot0 Click");
        // After the death the hero is back on the menu; lockDown true sets the static
        // GameController.LockDown, shows extraReason as the message and forces offline mode.
        Login("extraReason", "Locked out", "lockDown", true);
        Assert.True(GameController.LockDown);
        Assert.Equal("Locked out", Message);
        Assert.True(PhotonNetwork.offlineMode);

        // The lock is saved: the next launch's login is refused too.
        Launch();
        // Launch reset the statics, so this refusal can only come from the lock that was saved:
        // the Multiplayer click ends offline.
        Input("HUD/Menu/Main/Slot0 Click");
        Input("HUD/Menu/Ready/Multiplayer Click");
        Host.Run(0.5f);
        Assert.True(PhotonNetwork.offlineMode);
    }

    [Fact]
    public void RefundIsAppliedBeforeTheNegativeGemsCheck()
    {
        CreateCharacter(0, "Alice");
        // A negative refund is ignored.
        Login("refunder", "-3");
        // -3 leaves the gems at 0, and the login still goes online.
        Assert.Equal(0, Game.goods.Gems);
        Assert.False(PhotonNetwork.offlineMode);
        // Back and Slot0 return to the ready screen so the next Login can click Multiplayer again.
        Input("HUD/Menu/Ready/Back Click");
        Input("HUD/Menu/Main/Slot0 Click");

        // A refund of 5 takes 0 gems to -5; with the balance negative the login is refused,
        // showing extraReason, and the game goes offline.
        Login("extraReason", "Refunded", "refunder", "5");
        Assert.Equal(-5, Game.goods.Gems);
        Assert.Equal("Refunded", Message);
        Assert.True(PhotonNetwork.offlineMode);

        // A buyer is told of the negative balance instead of the reason.
        Login("purchaseRestore", PPPP.kCoins2000, "extraReason", "Refunded", "refunder", "20");
        // The order shows in the sum: -5 plus the restored product's 10, minus the refund of 20,
        // is -15, so the refund is counted before the balance is checked; a buyer then sees
        // kNegativeGems.
        Assert.Equal(-15, Game.goods.Gems);
        Assert.Equal(Definitions.kNegativeGems, Message);
        Assert.True(PhotonNetwork.offlineMode);
    }

    [Fact]
    public void AFlaggedPlayerIsSentToItsOwnVersionPool()
    {
        // The confirmhack tag is read at launch, hence the Launch after saving it; the flagged
        // player then sends h=1 and the se pool i_us.50 in place of i_us followed by the game's
        // version.
        ES2.Save<bool>(true, Definitions.m_CharacterSavePath + "&tag=confirmhack");
        Launch();
        CreateCharacter(0, "Alice");
        Input("HUD/Menu/Ready/Multiplayer Click");
        string parameters = PhotonNetwork.AuthValues.AuthGetParameters;
        Assert.Contains("&h=1&", parameters);
        Assert.Contains("&se=i_us.50&", parameters);
    }
}
