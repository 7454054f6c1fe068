/*
 * Runs the game through the Game helper for each test. Each test seeds saved preferences with
 * Game.Pref, drives the game with text commands such as click, key, tap, wait, pause and resume,
 * and reads a Shown snapshot of creatures, crates, coins, income, texts, buttons and sounds. Tests
 * that span restarts keep game.Dir, dispose the first Game and reopen the same folder with
 * Game.In, so saved progress carries into the next start. Coin checks use ranges because income
 * keeps accruing between commands.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>One test a job, each through the game as the example starts and plays it.</summary>
public class JobTests
{
    /// <summary>
    /// Seeds two level-1 creatures, one crate and 1,234 coins. Two level-1 creatures give 3 coins a
    /// second, and the coin range allows up to 3 coins of income before Show.
    /// </summary>
    [Fact]
    public void StartRestoresProgressLaysCreaturesAndBuildsTheStores()
    {
        using (Game game = new Game(Game.Pref("SubjectCountLvl:1", 2), Game.Pref("CrateCountLvl:0", 1), Game.Pref("PlayerTotalCoins", 1234)))
        {
            Shown shown = game.Show();
            Assert.Equal(new[] { 1, 1 }, shown.Creatures.Select(c => c.level));
            Assert.Single(shown.Crates);
            Assert.Equal(0, shown.Stage);
            Assert.Equal(3, shown.Cps);
            Assert.InRange(shown.Coins, 1234, 1237);
            Assert.Equal("Itty Bitty Kitty", shown.Text("CreatureRow(Clone)/Name"));
            Assert.Equal("Kitty Litter", shown.Text("kittylitter Btn/Title"));
            Assert.Contains("sound Sounds/music", shown.Sounds);
        }
    }

    [Fact]
    public void CoinsGrowByCreaturesIncomeTheUltimateBeingAndMultipliers()
    {
        using (Game game = new Game(Game.Pref("SubjectCountLvl:2", 1), Game.Pref("UltimateBeingLevel", 1), Game.Pref("ConstantCPSMultiplier", 2)))
        {
            float before = game.Show().Coins;
            game.Do("wait 10");
            Shown shown = game.Show();
            // Income is 4 from the level-2 creature plus 200,000 for the ultimate being times 1.1,
            // all doubled by the multiplier: (4 + 220,000) × 2 = 440,008 a second, checked to one
            // decimal place.
            Assert.Equal((4 + 200000 * 1.1f) * 2, shown.Cps, 1);
            // Ten seconds at 440,008 a second is about 4,400,080 coins, which lies inside the
            // allowed band.
            Assert.InRange(shown.Coins - before, 4390000, 4420000);
        }
    }

    [Fact]
    public void BuyingACreatureCostsItsPriceWhichRises15PercentAPurchase()
    {
        using (Game game = new Game())
        {
            // The first purchase leaves about 2,000 coins and the next price reads 575. The second
            // purchase leaves about 1,425, so 575 was paid, and the price then reads 650, a rise
            // of 75 per purchase.
            game.Do("click BuyCoins");
            Shown shown = game.Show();
            Assert.InRange(shown.Coins, 2000, 2001);
            Assert.Equal("575", shown.Text("CreatureRow(Clone)/CoinPrice"));
            game.Do("click BuyCoins");
            shown = game.Show();
            Assert.InRange(shown.Coins, 1425, 1426.5f);
            Assert.Equal("650", shown.Text("CreatureRow(Clone)/CoinPrice"));
            // Both bought creatures appear at level 0.
            Assert.Equal(new[] { 0, 0 }, shown.Creatures.Select(c => c.level));
        }
    }

    [Fact]
    public void DroppingACreaturePaysItsPoopAndALoneDropsCoins()
    {
        using (Game game = new Game(Game.Pref("SubjectCountLvl:0", 1)))
        {
            Shown shown = game.Show();
            Shown.Point cat = shown.Creatures[0];
            // Dragging a creature onto its own position drops it in place with no partner to merge
            // with.
            game.Drag(cat, cat);
            game.Do("wait 0.1");
            Shown after = game.Show();
            Assert.Equal("+1", after.Text("Poop(Clone)/CoinText"));
            // Coins rise by 2 to 2.5, more than the +1 shown on the poop, so the lone drop pays
            // beyond its poop.
            Assert.InRange(after.Coins - shown.Coins, 2, 2.5f);
            Assert.Contains(after.Sounds, s => s.StartsWith("sound Sounds/vomit"));
        }
    }

    [Fact]
    public void MergingTwoCreaturesMakesOneOfTheNextLevel()
    {
        using (Game game = new Game(Game.Pref("SubjectCountLvl:0", 2)))
        {
            Shown shown = game.Show();
            // Dragging one level-0 creature onto the other merges them. After a second one level-1
            // creature remains, earning 1.5 a second, which is half of the 3 that two of them earn
            // in the first test.
            game.Drag(shown.Creatures[0], shown.Creatures[1]);
            game.Do("wait 1");
            shown = game.Show();
            Assert.Equal(new[] { 1 }, shown.Creatures.Select(c => c.level));
            Assert.Equal(1.5f, shown.Cps);
        }
    }

    [Fact]
    public void ArrowsChangeTheStageAndDebugKeysAddToTheShownStage()
    {
        using (Game game = new Game())
        {
            // NextStage moves to stage 1, and keys S and D then add creatures of levels 8 and 11
            // there.
            game.Do("click NextStage", "key S", "key D");
            Shown shown = game.Show();
            Assert.Equal(1, shown.Stage);
            Assert.Equal(new[] { 8, 11 }, shown.Creatures.Select(c => c.level));
            // From stage 1 the first PrevStage reaches 0 and the second leaves it at 0. Key A then
            // adds a level-0 creature to stage 0.
            game.Do("click PrevStage", "click PrevStage", "key A");
            shown = game.Show();
            Assert.Equal(0, shown.Stage);
            Assert.Equal(new[] { 0 }, shown.Creatures.Select(c => c.level));
        }
    }

    [Fact]
    public void KittyLitterIsBoughtWithCoinsMarkedBoughtAndUnlocksItsUpgrades()
    {
        using (Game game = new Game())
        {
            // The upgrades stay hidden until Kitty Litter is bought; once it is marked Bought, its
            // coin buy button is gone.
            Assert.Null(game.Show().Text("kittylitterfast Btn/Title"));
            game.Do("click BuyWithCoins");
            Shown shown = game.Show();
            Assert.InRange(shown.Coins, 2401, 2402);
            Assert.Equal("Bought", shown.Text("kittylitter Btn/Bought"));
            Assert.Null(shown.Button("kittylitter Btn/BuyWithCoins"));
            Assert.Equal("Quicker Kitties", shown.Text("kittylitterfast Btn/Title"));
            Assert.Equal("Litter Upgrade", shown.Text("kittylitterbig Btn/Title"));
        }
    }

    [Fact]
    public void KittyLitterMakesAMoundThatATapOpensIntoACreature()
    {
        using (Game game = new Game())
        {
            // Ten and a half seconds after Kitty Litter is bought, a single mound lies on the
            // field and there is no creature. Tapping the mound's shown coordinates opens it into
            // a level-0 creature.
            game.Do("click BuyWithCoins", "wait 10.5");
            Shown shown = game.Show();
            Shown.Point mound = Assert.Single(shown.Crates);
            Assert.Empty(shown.Creatures);
            // InvariantCulture keeps a dot as the decimal separator in the tap coordinates,
            // whatever the machine's culture.
            game.Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", mound.x, mound.y));
            shown = game.Show();
            Assert.Empty(shown.Crates);
            Assert.Equal(new[] { 0 }, shown.Creatures.Select(c => c.level));
            Assert.Contains("sound Sounds/mound-open", shown.Sounds);
        }
    }

    [Fact]
    public void MoneyItemsShowTheirPriceAndAPurchaseIsAnsweredUnpaid()
    {
        // With TutorialStageIndex seeded to 1, the store lists money items at 0.99 USD and their
        // buttons are on.
        using (Game game = new Game(Game.Pref("TutorialStageIndex", 1)))
        {
            Shown shown = game.Show();
            Assert.Contains("text BuyWithMoney/MoneyPrice: 0.99 USD", shown.Lines);
            Assert.Equal("on", shown.Button("diamond60 Btn/BuyWithMoney"));
            // The purchase gets no completion in this run: gems stay at 0, Remove Ads is still
            // offered and banners still show.
            game.Do("click BuyWithMoney 5");
            shown = game.Show();
            Assert.Equal(0, shown.Gems);
            Assert.Equal("Remove Ads", shown.Text("removeads Btn/Title"));
            Assert.True(shown.BannersShown);
        }
    }

    [Fact]
    public void AVacuumCreditsTheCoinsOfUpToItsHoursAway()
    {
        // The last play time is set three hours back and written with the invariant culture.
        string away = DateTime.Now.AddHours(-3).ToString(CultureInfo.InvariantCulture);
        using (Game game = new Game(Game.Pref("vaacum", 1), Game.Pref("SubjectCountLvl:0", 2), Game.Pref("LastPlayTS", away)))
        {
            Shown shown = game.Show();
            // The popup credits 7,200. Coins of 9,700 are the 2,500 a start after reset shows,
            // plus that credit.
            Assert.Equal("+7,200", shown.Text("VaacumPopup/Coins"));
            Assert.InRange(shown.Coins, 9700, 9702);
            game.Do("click CloseVaacum");
            Assert.Null(game.Show().Text("VaacumPopup/Coins"));
            // Pausing and resuming adds no second vacuum credit, so coins stay below 9,703.
            game.Do("pause", "resume");
            Assert.InRange(game.Show().Coins, 9700, 9703);
        }
    }

    [Fact]
    public void AdsShowBannersGiveVideoRewardsAndTheBackKeyClosesMoreAppsThenQuits()
    {
        using (Game game = new Game(Game.Pref("TutorialStageIndex", 1)))
        {
            Shown shown = game.Show();
            Assert.True(shown.BannersShown);
            // While banners show, the UI is offset by 200. Opening More Apps hides the banners and
            // drops the offset to 0.
            Assert.Equal(200, shown.UiOffset);
            game.Do("click WatchDiamondVideo", "wait 0.1");
            Assert.Equal(1, game.Show().Gems);
            game.Do("click MoreApps");
            shown = game.Show();
            Assert.False(shown.BannersShown);
            Assert.Equal(0, shown.UiOffset);
            // The first Escape closes More Apps and brings the banners back; the second Escape
            // exits the game.
            game.Do("key Escape");
            Assert.True(game.Show().BannersShown);
            game.Do("key Escape");
            Assert.True(game.HasExited);
        }
        // A game seeded as having bought something quits at once, and its log records that the
        // session-start interstitial was not shown.
        using (Game game = new Game(Game.Pref("BoughtAnything", 1)))
        {
            game.Quit();
            Assert.Contains(game.Log, l => l != null && l.StartsWith("PSDKManager : Not Showing Interstitial @sessionStart"));
        }
    }

    [Fact]
    public void TappingTheUltimateBeingPaysAMillion()
    {
        using (Game game = new Game(Game.Pref("UltimateBeingLevel", 1)))
        {
            // Three NextStage clicks reach the stage where the ultimate being is tapped at world
            // point (0, 4). The upper bound allows a tenth of a second of income on top of the
            // million.
            game.Do("click NextStage", "click NextStage", "click NextStage");
            Shown shown = game.Show();
            game.Do("tap 0 4");
            Assert.InRange(game.Show().Coins - shown.Coins, 1000000, 1000000 + shown.Cps * 0.1f);
        }
    }

    [Fact]
    public void SettingsTogglesAreKeptAcrossStartsAndPurchasesAreRestored()
    {
        string dir;
        using (Game game = new Game())
        {
            dir = game.Dir;
            // SFX, Music and Notifications are switched off and the music stops at once. The
            // second start, from the same folder, shows none of the three as on.
            game.Do("click SFX", "click Music", "click Notifications");
            Shown shown = game.Show();
            Assert.Equal("off", shown.Text("SFXSetting/Off"));
            Assert.DoesNotContain("sound Sounds/music", shown.Sounds);
            game.Quit();
        }
        using (Game game = Game.In(dir))
        {
            Shown shown = game.Show();
            Assert.Null(shown.Text("SFXSetting/On"));
            Assert.Null(shown.Text("MusicSetting/On"));
            Assert.Null(shown.Text("NotificationsSetting/On"));
            Assert.Equal("off", shown.Button("RestorePurchasesSetting/RestorePurchases"));
        }
    }

    [Fact]
    public void SoundEffectsPlayUnlessTheirLayerIsMuted()
    {
        using (Game game = new Game())
        {
            game.Do("click BuyCoins");
            Assert.Contains(game.Show().Sounds, s => s.StartsWith("sound Sounds/baby-cat-appear"));
            // After the wait the earlier appear sound is no longer listed. The second purchase
            // still adds a creature, but only music is playing.
            game.Do("click SFX", "wait 1.1", "click BuyCoins");
            Shown shown = game.Show();
            Assert.Equal(2, shown.Creatures.Count);
            Assert.Equal(new[] { "sound Sounds/music" }, shown.Sounds);
        }
    }

    [Fact]
    public void ResetByButtonOrKeyWipesProgressAtTheNextStart()
    {
        string dir;
        using (Game game = new Game(Game.Pref("SubjectCountLvl:0", 3), Game.Pref("PlayerTotalCoins", 9000)))
        {
            dir = game.Dir;
            // Reset exits the game, and the next start has no creatures and exactly 2,500 coins.
            // Keys A then R reset and exit again, and the third start again shows no creature.
            game.Do("click Reset");
            Assert.True(game.HasExited);
        }
        using (Game game = Game.In(dir))
        {
            Shown shown = game.Show();
            Assert.Empty(shown.Creatures);
            Assert.InRange(shown.Coins, 2500, 2500);
            game.Do("key A", "key R");
            Assert.True(game.HasExited);
        }
        using (Game game = Game.In(dir))
        {
            Assert.Empty(game.Show().Creatures);
        }
    }

    [Fact]
    public void PauseSavesProgressAndResumeGoesOn()
    {
        string dir;
        using (Game game = new Game())
        {
            dir = game.Dir;
            // Pausing writes the prefs file, where a key and its value sit on one line separated
            // by a tab.
            game.Do("click BuyCoins", "pause");
            Assert.Contains("SubjectCountLvl:0\t1", File.ReadAllLines(game.PrefsPath));
            game.Do("resume", "wait 2");
            // Two seconds after resuming, coins are 2,000.9 to 2,002, so the bought creature keeps
            // earning.
            Assert.InRange(game.Show().Coins, 2000.9f, 2002);
        }
        using (Game game = Game.In(dir))
        {
            Assert.Single(game.Show().Creatures);
        }
    }

    [Fact]
    public void CoinCountsAndStorePricesShowInThousandsAndMillions()
    {
        using (Game game = new Game(Game.Pref("PlayerTotalCoins", 2500000), Game.Pref("SubjectCountLvl:7", 1)))
        {
            Shown shown = game.Show();
            // Two and a half million coins head the first shown line as 2.50M, and a level-7
            // creature's store price reads 12K.
            Assert.StartsWith("coins 2.50M ", shown.Lines[0]);
            Assert.Contains("text CreatureRow(Clone)/CoinPrice: 12K", shown.Lines);
        }
    }
}
