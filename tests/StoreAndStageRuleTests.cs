/*
 * Each test seeds a Game with stored preference values through Game.Pref, drives it with clicks,
 * drags and waits, and then reads the resulting screen through Show. The checks cover store
 * buttons, stage capacity, merging between stages, store stock and offline credit. Every Game is
 * disposed by its using block, so each test starts only from the preferences it passes in.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on, through the example.</summary>
public class StoreAndStageRuleTests
{
    [Fact]
    public void CreatureStoreButtonsFollowCoinsAndGems()
    {
        // 400 coins with 1 gem must leave the coin purchase disabled and the gem purchase enabled.
        // Spending the single gem adds one creature, drops gems to 0 and disables the gem button.
        using (Game game = new Game(Game.Pref("PlayerTotalCoins", 400), Game.Pref("TotalGems", 1)))
        {
            Shown shown = game.Show();
            Assert.Equal("off", shown.Button("CreatureRow(Clone)/BuyCoins"));
            Assert.Equal("on", shown.Button("CreatureRow(Clone)/BuyGems"));
            game.Do("click BuyGems");
            shown = game.Show();
            Assert.Equal(0, shown.Gems);
            Assert.Single(shown.Creatures);
            Assert.Equal("off", shown.Button("CreatureRow(Clone)/BuyGems"));
        }
    }

    [Fact]
    public void BuyingIntoAFullStageShowsTheAreaFullPopupUntilClosed()
    {
        // 16 creatures already sit on the first stage, so the coin purchase must be refused.
        using (Game game = new Game(Game.Pref("SubjectCountLvl:0", 16)))
        {
            game.Do("click BuyCoins");
            Shown shown = game.Show();
            Assert.Equal("This area is full!", shown.Text("AreaFullPopup/Message"));
            Assert.Equal(16, shown.Creatures.Count);
            // The coin total is checked against a band from 2500 to 2510, not one exact value, so
            // the purchase must not have taken coins.
            Assert.InRange(shown.Coins, 2500, 2510);
            game.Do("click CloseAreaFull");
            Assert.Null(game.Show().Text("AreaFullPopup/Message"));
        }
    }

    [Fact]
    public void MergingIntoAFullNextStageShowsThePopupAndKeepsBoth()
    {
        // A pair of level 5 creatures is merged while 16 level 6 creatures already fill the next
        // stage.
        using (Game game = new Game(Game.Pref("SubjectCountLvl:5", 2), Game.Pref("SubjectCountLvl:6", 16)))
        {
            Shown shown = game.Show();
            game.Drag(shown.Creatures[0], shown.Creatures[1]);
            game.Do("wait 1");
            shown = game.Show();
            Assert.Equal("This area is full!", shown.Text("AreaFullPopup/Message"));
            // The refused merge must leave both sources at level 5, with the view still on stage
            // 0.
            Assert.Equal(new[] { 5, 5 }, shown.Creatures.Select(c => c.level));
            Assert.Equal(0, shown.Stage);
        }
    }

    [Fact]
    public void OnlyTheFirstMergeIntoTheNextStageMovesThere()
    {
        // Four level 5 creatures give two merges. The first merge must move the view to stage 1
        // with one level 6 creature. After PrevStage, the second merge must leave the view on
        // stage 0, which is then empty.
        using (Game game = new Game(Game.Pref("SubjectCountLvl:5", 4)))
        {
            Shown shown = game.Show();
            game.Drag(shown.Creatures[0], shown.Creatures[1]);
            game.Do("wait 1");
            shown = game.Show();
            Assert.Equal(1, shown.Stage);
            Assert.Equal(new[] { 6 }, shown.Creatures.Select(c => c.level));
            game.Do("click PrevStage");
            shown = game.Show();
            game.Drag(shown.Creatures[0], shown.Creatures[1]);
            game.Do("wait 1");
            shown = game.Show();
            Assert.Equal(0, shown.Stage);
            Assert.Empty(shown.Creatures);
        }
    }

    [Fact]
    public void MergingPastTheLastLevelRaisesTheUltimateBeing()
    {
        using (Game game = new Game(Game.Pref("SubjectCountLvl:17", 2)))
        {
            // The view moves forward two stages before the drag, and the drag uses the creatures
            // shown there.
            game.Do("click NextStage", "click NextStage");
            Shown shown = game.Show();
            game.Drag(shown.Creatures[0], shown.Creatures[1]);
            // The longer wait gives the merge past level 17 time to finish before stage 3 is read.
            game.Do("wait 2.5");
            shown = game.Show();
            Assert.Equal(3, shown.Stage);
            // Expected income is 200000 × 1.1 = 220000, compared to one decimal place.
            Assert.Equal(200000 * 1.1f, shown.Cps, 1);
        }
    }

    [Fact]
    public void KittyLitterMakesNoMoundWhileTheFirstStageIsFull()
    {
        // Kitty litter is owned and the first stage holds 16 creatures, so after 11 seconds no
        // crate may appear.
        using (Game game = new Game(Game.Pref("kittylitter", 1), Game.Pref("MaxCatOverTimeLevel", 1), Game.Pref("SubjectCountLvl:0", 16)))
        {
            game.Do("wait 11");
            Assert.Empty(game.Show().Crates);
        }
    }

    [Fact]
    public void StoreItemsButKittyLitterAreLockedUntilTheFirstMerge()
    {
        using (Game game = new Game(Game.Pref("PlayerTotalCoins", 100000), Game.Pref("SubjectCountLvl:0", 2)))
        {
            Shown shown = game.Show();
            // Before any merge only the kitty litter coin button is enabled. Vacuum and the
            // diamond video become available only after one merge.
            Assert.Equal("on", shown.Button("kittylitter Btn/BuyWithCoins"));
            Assert.Equal("off", shown.Button("vaacum Btn/BuyWithCoins"));
            Assert.Equal("off", shown.Button("freediamond Btn/WatchDiamondVideo"));
            game.Drag(shown.Creatures[0], shown.Creatures[1]);
            game.Do("wait 1");
            shown = game.Show();
            Assert.Equal("on", shown.Button("vaacum Btn/BuyWithCoins"));
            Assert.Equal("on", shown.Button("freediamond Btn/WatchDiamondVideo"));
            Assert.Equal("on", shown.Button("diamond60 Btn/BuyWithMoney"));
        }
    }

    [Fact]
    public void StoreStockFollowsItemTypesAndPrerequisites()
    {
        // Owning vaacum must show it as bought and stock vaacumplus but not robovac. doublecoins
        // stays buyable, and removeads is not shown.
        using (Game game = new Game(Game.Pref("vaacum", 1), Game.Pref("doublecoins", 1), Game.Pref("BoughtAnything", 1), Game.Pref("TutorialStageIndex", 1)))
        {
            Shown shown = game.Show();
            Assert.Equal("Bought", shown.Text("vaacum Btn/Bought"));
            Assert.Equal("Vaacum +", shown.Text("vaacumplus Btn/Title"));
            Assert.Null(shown.Text("robovac Btn/Title"));
            Assert.Equal("on", shown.Button("doublecoins Btn/BuyWithMoney"));
            Assert.Null(shown.Text("doublecoins Btn/Bought"));
            Assert.Null(shown.Text("removeads Btn/Title"));
            Assert.False(shown.BannersShown);
        }
    }

    [Fact]
    public void AVacuumCreditsNothingForUnderAMinuteAway()
    {
        // The timestamp is 30 seconds in the past. It is formatted with the invariant culture, so
        // the saved text does not depend on the machine's regional settings.
        string away = DateTime.Now.AddSeconds(-30).ToString(CultureInfo.InvariantCulture);
        using (Game game = new Game(Game.Pref("vaacum", 1), Game.Pref("SubjectCountLvl:0", 2), Game.Pref("LastPlayTS", away)))
        {
            Shown shown = game.Show();
            Assert.Null(shown.Text("VaacumPopup/Coins"));
            // With under a minute away, no vacuum popup appears and coins stay within 2500 to
            // 2501.
            Assert.InRange(shown.Coins, 2500, 2501);
        }
    }

    [Fact]
    public void ACatVideoGivesACreatureOfTheOfferedLevel()
    {
        using (Game game = new Game(Game.Pref("SubjectCountLvl:17", 1), Game.Pref("UltimateBeingLevel", 4), Game.Pref("PlayerTotalCoins", 1e12f)))
        {
            float cps = game.Show().Cps;
            game.Do("click WatchCatVideo", "wait 0.1");
            // The income gained from the video's creature must fall within a band, not match one
            // fixed value.
            Assert.InRange(game.Show().Cps - cps, 49143, 196599);
        }
    }
}
