using UnityEngine;
using Xunit;

// The trade stands: the unsigned build's signature mark (ufo) refuses them.
public class TradeTests : InGameTest
{
    [Fact]
    public void TheSignatureMarkKeepsTheOwnStandShut()
    {
        CreateCharacter(0, "Alice");
        Input("HUD/Menu/Ready/Multiplayer Click");
        Host.Run(0.5f);
        Input("HUD/Menu/Ready/FindGame Click");
        Input("HUD/Menu/Room/Start Click");
        Assert.True(GameController.UFO);
        Assert.True(Game.myTradeNode.Empty);

        // The own stand is 2 to the left of the entry; the bare hand reaches it from there.
        WalkTo(-2f);
        Swing();
        Assert.False(Game.hud.trade.Active);
        Assert.False(Active("HUD/InGame/Trade/Panel"));
    }
}
