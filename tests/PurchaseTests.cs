/*
 * Checks in-app purchases against TestStore, which the harness clears for each test. Purchaser
 * answers "N/A" until its store has started; a purchase that is not approved unlocks nothing;
 * approved purchases unlock car pack one and remove ads, and they still hold after a reset with
 * the store cleared; receipts given before Boot are applied when the store starts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests : GameTest
{
    /// <summary>
    /// Pack one's five cars; together with the starting car they make six unlocked.
    /// </summary>
    static readonly string[] PackOne = { "TAXI", "POLICE", "AMBULANCE", "FIRE TRUCK", "BULLDOZER" };
    static GeneralManager GM => GeneralManager.Instance;

    [Fact]
    public void PurchaserAnswersNAUntilItsStartInitialisesTheStore()
    {
        Engine.LoadScene("resolution");
        // The same steps as Boot but without its final two frames, so Purchaser's start has not
        // run yet; one more frame sets up the store and gives it a real price.
        Run("frames 25", "click RatePanels.AcceptAgreement");
        Purchaser p = Find<Purchaser>();
        Assert.Equal("N/A", p.getPriceString(Purchaser.kProductIDCarPackOne));
        Assert.Equal("N/A", p.getNameString(Purchaser.kProductIDCarPackOne));
        Run("frames 1");
        Assert.NotEqual("N/A", p.getPriceString(Purchaser.kProductIDCarPackOne));
        // An unknown product still answers "N/A" once the store is set up.
        Assert.Equal("N/A", p.getNameString("no_such_product"));
    }

    [Fact]
    public void BuyingAnswersUnpaidAndUnlocksNothing()
    {
        Boot();
        Run("click Purchaser.BuyCarPackOne", "click Purchaser.BuyNonConsumable");
        // Only the starting car stays unlocked.
        Assert.Equal(1, GM.unlockedCount());
        Assert.False(GM.isCarPackOnePurchased());
        Assert.False(MainosManager.Instance.isAlreadyPurchased());
        Assert.NotNull(Find<RemoveIfPurchased>());
    }

    [Fact]
    public void ApprovedPurchasesUnlockThePackAndRemoveAdsAndLast()
    {
        Boot();
        TestStore.Approve(Purchaser.kProductIDCarPackOne);
        TestStore.Approve(Purchaser.kProductIDNonConsumable);
        Run("click Purchaser.BuyCarPackOne", "click Purchaser.BuyNonConsumable", "frames 1");
        Assert.All(PackOne, c => Assert.True(GM.isUnlocked(c), c));
        Assert.Equal(6, GM.unlockedCount());
        Assert.True(MainosManager.Instance.isAlreadyPurchased());
        Assert.Null(Find<RemoveIfPurchased>());

        // The store is emptied before restarting, so the unlocks now come from saved data and not
        // from receipts.
        TestStore.Clear();
        Engine.Reset();
        Boot();
        Assert.All(PackOne, c => Assert.True(GM.isUnlocked(c), c));
        Assert.True(MainosManager.Instance.isAlreadyPurchased());
    }

    [Fact]
    public void ReceiptsAreRestoredAtInitialisation()
    {
        TestStore.GiveReceipt(Purchaser.kProductIDCarPackTwo);
        TestStore.GiveReceipt(Purchaser.kProductIDNonConsumable);
        Boot();
        Assert.All(new[] { "FEST VAN", "SAFARI", "SNOWCAT", "FROG", "CLASSIC" }, c => Assert.True(GM.isUnlocked(c), c));
        Assert.True(GM.isCarPackTwoPurchased());
        // A pack-two receipt unlocks pack two only.
        Assert.False(GM.isCarPackOnePurchased() || PackOne.Any(GM.isUnlocked));
        Assert.True(MainosManager.Instance.isAlreadyPurchased());
    }
}
