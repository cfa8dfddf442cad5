/*
 * Checks the in-app store from a launched scene: buying each gem package, the receipt validator's
 * refusal, restoring products and the timed sale promo. Log captures what the game writes while an
 * action runs by redirecting Console output and turning the engine logger on, and it restores both
 * even if the action throws; ServicesTests uses it too. Purchases are checked through gems,
 * Purchased() and save files, and relaunches show what persists.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : SceneTest
{
    // The game's analytics lines while the action runs (the game turns the engine's log off at start).
    internal static string Log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        bool logging = Debug.logger.logEnabled;
        Console.SetOut(log);
        // Logging is on only for the action; the finally block puts back the logger state and the
        // console writer in reverse order.
        Debug.logger.logEnabled = true;
        try
        {
            action();
        }
        finally
        {
            Debug.logger.logEnabled = logging;
            Console.SetOut(console);
        }
        return log.ToString();
    }

    static string SaleText(int gems, int hours)
    {
        // kDealIap filled like the promo text: %s removed, %t replaced by the hours and %c by the
        // gems.
        return Definitions.kDealIap.Replace("%s", "").Replace("%t", hours.ToString()).Replace("%c", gems.ToString());
    }

    static int HoursLeft(string key)
    {
        // Whole hours from now to the timestamp stored under the key, floored: 71.9 hours left
        // gives 71.
        return (int)Mathf.Floor((float)((PlayerPrefs.GetFloat(key) - Helpers.GetTimeStamp()) / 3600d));
    }

    [Fact]
    public void TheShopListsItsPackagesAndAPurchaseIsAnsweredUnpaid()
    {
        StartSinglePlayer();
        string log = Log(() =>
        {
            Input("HUD/InGame/GemShop Click");
            for (int i = 0; i < 5; i++)
            {
                // Buy0 to Buy4 are the five packages in the order of the ids below; the store
                // declines each one without payment.
                Input("HUD/InGame/Iap/Panel/Buy" + i + " Click");
            }
        });
        foreach (string id in new[] { PPPP.kCoins2000, PPPP.kCoins10000, PPPP.kCoins50000, PPPP.kCoins100000, PPPP.kCoins500000 })
        {
            Assert.Contains("OnPurchaseFailed " + id + " FailReason: PaymentDeclined", log);
        }
        Assert.Equal(0, Game.goods.Gems);
        Assert.False(Game.goods.Purchased());
    }

    [Fact]
    public void APaidPurchaseMeetsTheReceiptValidatorWhichRefusesIt()
    {
        StartSinglePlayer();
        // TestPays makes the store pay, so the purchase reaches receipt validation.
        UnityPurchasing.TestPays = true;
        Input("HUD/InGame/GemShop Click");
        string log = Log(() => Input("HUD/InGame/Iap/Panel/Buy1 Click"));

        Assert.Contains("Invalid Receipt:" + PPPP.kCoins10000, log);
        Assert.Equal(0, Game.goods.Gems);
        Assert.False(Game.goods.Purchased());
        // A refused receipt is not taken for a hack attempt.
        Assert.False(ES2.Exists("pp.es"));
    }

    [Fact]
    public void RestoringAKnownProductAddsItsGemsAndMarksTheBuyerAnUnknownOneNothing()
    {
        // An unknown id adds nothing on restore, and BuyProductID fails before any purchase
        // reaches the store.
        Game.pppp.RestorePurchase("gg_unknown");
        Assert.Equal(0, Game.goods.Gems);
        Assert.False(Game.goods.Purchased());
        string log = Log(() => Game.pppp.BuyProductID("gg_unknown"));
        Assert.Contains("BuyProductID: FAIL", log);
        Assert.DoesNotContain("OnPurchaseFailed", log);

        // kCoins10000 restores 50 gems, updates the HUD count, marks the buyer and writes p.es.
        Game.pppp.RestorePurchase(PPPP.kCoins10000);
        Assert.Equal(50, Game.goods.Gems);
        Assert.Equal("50", Game.hud.uiGems.inGameGemCount.text);
        Assert.True(Game.goods.Purchased());
        Assert.True(ES2.Exists("p.es"));

        Launch();
        Assert.Equal(50, Game.goods.Gems);
        Assert.True(Game.goods.Purchased());
    }

    [Fact]
    public void TheSalePromoShowsItsPriceAndHoursAndHidesOnceBought()
    {
        SalePromo sale = Game.hud.salePromo;
        Assert.False(sale.gameObject.activeSelf);
        Host.Run(2.5f);
        Assert.True(sale.gameObject.activeSelf);
        // The three-day window has just begun (the whole hours left round to 71 or 72).
        Assert.Contains(sale.text.text, new[] { SaleText(150, 71), SaleText(150, 72) });
        // The window has just opened, so about 72 hours remain.
        Assert.InRange(HoursLeft("promosale"), 71, 72);

        // Buying kPromo adds 150 gems and hides the promo.
        Game.pppp.RestorePurchase(PPPP.kPromo);
        Assert.Equal(150, Game.goods.Gems);
        Assert.False(sale.gameObject.activeSelf);

        // A day after the window: a buyer's seven-day holiday offer begins, and shows only in its last 48 hours.
        PlayerPrefs.SetFloat("promosale", (float)(Helpers.GetTimeStamp() - 86400));
        // With promosale a day past, the buyer's kPromo2 offer is set 166 to 168 hours ahead and
        // stays hidden.
        Launch();
        Host.Run(2.5f);
        Assert.False(Game.hud.salePromo.gameObject.activeSelf);
        Assert.InRange(HoursLeft(PPPP.kPromo2), 166, 168);

        // 40 hours left is within the last 48, so the offer shows with 650 gems and the hours
        // left.
        PlayerPrefs.SetFloat(PPPP.kPromo2, (float)(Helpers.GetTimeStamp() + 40 * 3600));
        Launch();
        Host.Run(2.5f);
        sale = Game.hud.salePromo;
        Assert.True(sale.gameObject.activeSelf);
        Assert.Equal(SaleText(650, HoursLeft(PPPP.kPromo2)), sale.text.text);
    }
}
