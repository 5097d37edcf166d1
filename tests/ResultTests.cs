/*
 * Takes rounds to the result screen and checks what the result panels and the services behind them
 * do: best score and coins, reported scores and achievements, ads, free gift, bonus character
 * draw, notifications, billing and sharing. Die and Start are the shared path. They tap PlayGame
 * from the title, set the score and coins, make one move up and wait 4.5 s, which is long enough
 * for the magma to kill the player and the results to appear. Assertions read the panel line of
 * State(), saved preferences and the printed text counted by Count.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class ResultTests
{
    /// <summary>
    /// The second line of State is the panel list, such as "panels: GameUI, Result".
    /// </summary>
    static string Panels(Play p) { return p.State().Split('\n')[1]; }
    /// <summary>
    /// Regex.Escape makes the text match literally, so quotes and dots in ad and achievement lines
    /// are not read as patterns.
    /// </summary>
    static int Count(Play p, string s) { return Regex.Matches(p.Output, Regex.Escape(s)).Count; }

    // A round from the title, dying by magma with the given score and coins.
    static Play Die(Play p, int score = 0, int coin = -1)
    {
        // Score and coins are set after PlayGame, which resets the score, and before the move,
        // which adds 1. So score 9 ends the round at 10, and coin -1 keeps the current coins.
        p.Do("tap PlayGame");
        p.record.score = score;
        if (coin >= 0) p.record.coin = coin;
        return p.Do("key up", "wait 4.5");
    }

    /// <summary>
    /// Seed 1, past the 3.1 s logo, dies with score 1.
    /// </summary>
    static Play Start(int coin = -1) { return Die(new Play().Do("wait 3.1"), 0, coin); }

    [Fact]
    public void DeathShowsResults()
    {
        using (var p = new Play().Do("wait 3.1", "tap PlayGame"))
        {
            p.record.score = 9;
            p.Do("key up");
            while (!p.game.isDead) p.Do("wait 0.017");
            // Stepping 0.017 s until death measures from the death frame. The result object is
            // still hidden 1.45 s later and is shown 0.1 s after that.
            p.Do("wait 1.45");
            Assert.False(p.game.resultObject.activeSelf);
            p.Do("wait 0.1");
            Assert.Equal("panels: GameUI, Result, ResultCharacter, EarnCoins, RateUs, FreeGift, NewBest", Panels(p));
            Assert.True(p.game.charactersResult[0].activeSelf);
            Assert.Contains("ResultBest=\"BEST: 10\"", p.State());
            Assert.Equal(10, PlayerPrefs.GetInt("bestscore"));
            Assert.Equal(10, NPBinding.GameServices.ReportedScores["leaderboard_best_score"].Last());
            Assert.Equal(new[] { "achievement_10" }, NPBinding.GameServices.ReportedProgress.Keys);
            p.Do("tap GoToTitle", "wait 1");
            // A round ending at 50 brings the reported achievements to five. achievement_10 is
            // still printed once, so it is not sent again.
            Die(p, 49);
            Assert.Equal(5, NPBinding.GameServices.ReportedProgress.Count);
            Assert.Equal(1, Count(p, "achievement \"achievement_10\""));
            // A round ending at 2 does not beat 50, so NewBest is absent.
            Die(p.Do("tap GoToTitle"), 1);
            Assert.DoesNotContain("NewBest", Panels(p));
            Assert.Equal(1, Count(p, "achievement \"achievement_50\""));
        }
    }

    [Theory]
    [InlineData(ShowResult.Finished, 30)]
    [InlineData(ShowResult.Skipped, 0)]
    public void RewardedVideoGivesCoinsWhenFinished(ShowResult result, int coins)
    {
        // showResult is static and outlives the test, so the finally block puts it back. The
        // assembly runs its tests one at a time.
        var old = Advertisement.showResult;
        Advertisement.showResult = result;
        try
        {
            using (var p = Start().Do("tap ShowUnityAds"))
            {
                // A finished video gives 30 coins and a skipped one gives none. In both cases the
                // EarnCoins panel is gone.
                Assert.Equal(coins, p.record.coin);
                Assert.DoesNotContain("EarnCoins", Panels(p));
                Assert.Contains("UnityAds: show \"rewardedVideoZone\": " + result, p.Output);
            }
        }
        finally { Advertisement.showResult = old; }
    }

    [Fact]
    public void FreeGiftBoxShakesOpensAndGivesCoins()
    {
        using (var p = Start().Do("tap ShowFreeGift", "wait 0.5"))
        {
            Assert.NotEqual(Vector3.zero, p.game.freeGiftObject.transform.localPosition);
            Assert.Equal("panels: GameUI, Result, FreeGiftBox", Panels(p));
            Assert.Equal(1, PlayerPrefs.GetInt("freeGiftIndex"));
            Func<string, int> g = k => PlayerPrefs.GetInt("freegift_" + k);
            // The gift time is saved as six separate integer preferences. Rebuilt here, it must
            // lie within 5 s of now.
            var saved = new DateTime(g("year"), g("month"), g("day"), g("hour"), g("min"), g("sec"));
            Assert.InRange((DateTime.Now - saved).TotalSeconds, 0, 5);
            var n = NPBinding.NotificationService.Scheduled.Single();
            Assert.InRange((n.FireDate - DateTime.Now).TotalSeconds, 170, 181);
            p.Do("wait 1.5");
            int gift = p.record.coin;
            // After 2 s in all, the box has opened: the gift is 200 to 500 coins in steps of 50,
            // and the box is back at rest with its first child hidden.
            Assert.True(gift >= 200 && gift <= 500 && gift % 50 == 0);
            Assert.Contains("GiftAmount=\"" + gift + ":c\"", p.State());
            Assert.Equal(Vector3.zero, p.game.freeGiftObject.transform.localPosition);
            Assert.False(p.game.freeGiftObject.transform.GetChild(0).gameObject.activeSelf);
            p.Do("key esc");
            Assert.Equal("panels: GameUI, Result, ResultCharacter, EarnCoins, RateUs, NewBest", Panels(p));
            Assert.Equal(APPSTATE.GAME, p.scene.app.appState);
        }
    }

    [Fact]
    public void BonusDrawGivesACharacterToPlay()
    {
        // 500 coins pays for exactly one draw. The price is taken on the tap, before the 1.2 s
        // draw ends.
        using (var p = Start(500).Do("tap ShowFreeCharacter"))
        {
            Assert.Equal("panels: GameUI, Result, BonusCharacter", Panels(p));
            Assert.Contains("Price=\"500:c\"", p.Do("tap TapToGetCharacter").State());
            Assert.Equal(0, p.record.coin);
            p.Do("wait 1.2");
            var bonus = p.game.bonusCharacterObject;
            // The drawn name is looked up in Scene.characterNames and must be at an index from 2
            // to 5.
            int n = Array.IndexOf(Scene.characterNames, bonus.nameLabel.text);
            Assert.InRange(n, 2, 5);
            Assert.True(bonus.newObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("character_" + n));
            Assert.False(bonus.buttonCoin.activeSelf);
            // PlayButton starts a round with the drawn character, and the next result screen shows
            // that character instead of the first one.
            p.Do("tap PlayButton");
            Assert.Equal("panels: GameUI, GameMenu", Panels(p));
            Assert.Equal(n, (int)p.record.characterIndex);
            Assert.True(p.scene.player.characters[n].activeSelf);
            p.Do("key up", "wait 4.5");
            Assert.Equal("panels: GameUI, Result, ResultCharacter, EarnCoins, RateUs, FreeGift", Panels(p));
            Assert.True(p.game.charactersResult[n].activeSelf);
            Assert.False(p.game.charactersResult[0].activeSelf);
        }
    }

    [Fact]
    public void BonusDrawCutShortGivesTheCoinsBack()
    {
        // Key 2 jumps to the title 0.2 s into the draw.
        using (var p = Start(500).Do("tap ShowFreeCharacter", "tap TapToGetCharacter", "wait 0.2", "key 2"))
            Assert.Equal(500, p.record.coin);
    }

    [Fact]
    public void AchievementWhoseReportFailsIsSentAgain()
    {
        using (var p = new Play().Do("wait 3.1"))
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            // While offline the report fails and achievement 0 stays uncleared. The next round
            // with the same score, back online, clears it.
            Assert.False(Die(p, 9).record.IsClearAchievement(0));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Assert.True(Die(p.Do("tap GoToTitle"), 9).record.IsClearAchievement(0));
        }
    }

    [Fact]
    public void BackToTitleShowsAnInterstitialEveryFourthTime()
    {
        using (var p = Start(500).Do("tap ShowFreeCharacter", "key esc"))
        {
            // With 500 coins, WinPrize replaces EarnCoins.
            Assert.Equal("panels: GameUI, Result, ResultCharacter, WinPrize, RateUs, FreeGift, NewBest", Panels(p));
            Assert.Contains("state TITLE", p.Do("key esc").State());
            const string ad = "interstitial \"INSERT_ANDROID_INTERSTITIAL_AD_UNIT_ID_HERE\" shown";
            // Neither the first return to the title nor the next two show the interstitial. The
            // fourth return shows it once.
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(0, Count(p, ad));
                Assert.Contains("state TITLE", Die(p).Do("tap GoToTitle").State());
            }
            Assert.Equal(1, Count(p, ad));
        }
    }

    [Fact]
    public void LeaderboardAndAchievementsUIsOpen()
    {
        using (var p = Start().Do("tap ShowLeaderBoard", "tap ShowAchievements"))
        {
            Assert.Contains("leaderboard UI \"leaderboard_best_score\" (WEEK): 1, 0", p.Output);
            Assert.Contains("achievements UI: none reported", p.Output);
        }
    }

    [Fact]
    public void RateUsOpensTheStoreAndHides()
    {
        using (var p = Start().Do("tap ShowReview"))
        {
            Assert.Contains("OpenURL: market://details?id=com.samplestudio.SwipeMeOut", p.Output);
            // writeReview = 1 keeps RateUs off later result screens.
            Assert.Equal(1, PlayerPrefs.GetInt("writeReview"));
            Assert.DoesNotContain("RateUs", Panels(Die(p.Do("tap GoToTitle"))));
        }
    }

    [Fact]
    public void SavesSurviveARestart()
    {
        int coin, n;
        DateTime gift;
        using (var p = new Play().Do("wait 3.1", "tap ShowOptionPanel", "tap ChangeMusicOnOff", "tap ChangeSoundOnOff", "tap BackButton"))
        {
            Die(p, 9, 600).Do("tap ShowReview", "tap ShowFreeGift", "wait 2", "click 600 1000");
            p.Do("tap ShowFreeCharacter", "tap TapToGetCharacter", "wait 1.2", "tap PlayButton");
            // Character 1 is granted directly so that it can be checked next to the drawn one.
            p.record.SaveCharacter(1);
            coin = p.record.coin;
            n = p.record.characterIndex;
            gift = p.record.FreeGiftTime();
            // q is created while p is open, so q's Dispose sets the console back to p's writer. q
            // reads what p saved in the same folder.
            using (var q = new Play(1, p.dataPath).Do("wait 0.1"))
            {
                var r = q.record;
                // bestscore is 10: the score of 9 plus one move.
                Assert.Equal(new object[] { 10, coin, n, true, true, 1, gift, true, true, true },
                    new object[] { r.bestscore, r.coin, (int)r.characterIndex, r.HaveCharacter(n), r.IsClearAchievement(0), (int)r.freeGiftIndex,
                        r.FreeGiftTime(), r.writeReview, SoundManager.instance.musicMute, SoundManager.instance.sfxMute });
                Assert.False(r.IsClearAchievement(1));
                Assert.True(r.HaveCharacter(1));
            }
        }
    }

    [Fact]
    public void LocalPushPanelSchedulesAndCancels()
    {
        using (var p = new Play().Do("wait 3.1", "click 10 10", "click 10 120", "click 10 230", "click 10 340"))
        {
            Assert.Contains("notification types registered: Badge, Sound, Alert", p.Output);
            Assert.DoesNotContain("interstitial", p.Output);
            // Rounding to whole seconds absorbs the time spent running the commands.
            var s = NPBinding.NotificationService.Scheduled.Select(x => (int)Math.Round((x.FireDate - DateTime.Now).TotalSeconds));
            Assert.Equal(new[] { 1, 10, 60 }, s);
            p.Do("click 120 10");
            Assert.Contains("all local notifications cancelled (3)", p.Output);
            Assert.Empty(NPBinding.NotificationService.Scheduled);
        }
    }

    [Fact]
    public void BillingPanelRequestsRestoresAndBuys()
    {
        // The clicks along x = 310 drive the billing calls, each confirmed only by its printed
        // line. The buy fails, so coins stay at 0.
        using (var p = new Play().Do("wait 3.1", "click 310 10", "click 310 120", "click 310 230", "click 310 340"))
        {
            foreach (var line in new[] { "Received Billing Products Request Event", "Received products count  ======================= 1",
                "BillingProduct(ProductIdentifier=coins_1000, Name=1000 Coins, Price=0.99)", "Transactions Received = 0",
                "buy \"coins_1000\": failed", "Transaction State FAILED", "is \"coins_1000\" purchased: no", "=========== False" })
                Assert.Contains(line, p.Output);
            Assert.Equal(0, p.record.coin);
        }
    }

    [Fact]
    public void ShareSendsTheStoreLinkAndScreenshot()
    {
        const string share = "share \"What a great raider!\" url \"https://play.google.com/store/apps/details?id=com.samplestudio.SwipeMeOut\" with ";
        using (var p = Start(500).Do("tap ShowFreeCharacter", "tap TapToGetCharacter", "wait 1.2", "tap ShowShareDialog"))
        {
            Assert.Contains(share + "no image", p.Output);
            // The clicks at x = 450 take a screenshot and share again with it. Both shares print
            // CLOSED.
            p.Do("click 450 10", "click 450 120");
            Assert.Contains("Success Take Shot", p.Output);
            Assert.Contains(share + "Texture2D", p.Output);
            Assert.Equal(2, Count(p, "Share Result =========================== CLOSED"));
        }
    }

    [Theory]
    [InlineData(4, "Free Gift in 60m")]
    [InlineData(5, "Free Gift in 3:00")]
    [InlineData(9, "Free Gift in 6:00")]
    public void FreeGiftWaitLabel(int index, string label)
    {
        string dir;
        // Dispose leaves Application.persistentDataPath at dir, so the index set next is meant for
        // the Play opened on dir.
        using (var f = new Play()) dir = f.dataPath;
        PlayerPrefs.SetInt("freeGiftIndex", index);
        using (var p = Die(new Play(1, dir).Do("wait 3.1")))
        {
            // At these indexes the gift is still waiting. FreeGiftWait replaces FreeGift, and its
            // label shows minutes for index 4 and m:ss for 5 and 9.
            Assert.Contains("FreeGiftWait", Panels(p));
            Assert.DoesNotContain("FreeGift,", Panels(p));
            Assert.Contains("FreeGiftLabel=\"" + label + "\"", p.State());
        }
    }

    [Theory]
    [InlineData(500, true, ", WinPrize,")]
    [InlineData(499, true, ", EarnCoins,")]
    [InlineData(499, false, "ResultCharacter, RateUs")]
    public void PrizeOrEarnCoins(int coin, bool online, string panels)
    {
        using (var p = new Play().Do("wait 3.1"))
        {
            // Offline, neither WinPrize nor EarnCoins shows, so ResultCharacter is followed by
            // RateUs.
            if (!online) Application.internetReachability = NetworkReachability.NotReachable;
            Assert.Contains(panels, Panels(Die(p, 0, coin)));
        }
    }

    [Fact]
    public void BonusDrawWeightsAndPrice()
    {
        using (var p = Start(4000).Do("tap ShowFreeCharacter", "tap TapToGetCharacter", "tap TapToGetCharacter"))
        {
            // The second tap comes during the first draw and takes no coins.
            Assert.Equal(3500, p.record.coin);
            var bonus = p.game.bonusCharacterObject;
            var seen = new System.Collections.Generic.List<string>();
            for (int i = 0; i < 8; i++)
            {
                // Eight draws at 500 each use up the 4000. newObject shows exactly when a name
                // comes up for the first time.
                if (i > 0) p.Do("tap TapToGetCharacter");
                p.Do("wait 1.2");
                var name = bonus.nameLabel.text;
                Assert.Equal(!seen.Contains(name), bonus.newObject.activeSelf);
                seen.Add(name);
            }
            // seed 1: all four drawn
            Assert.DoesNotContain("Chick", seen);
            Assert.DoesNotContain("Knight", seen);
            Assert.Equal(0, p.record.coin);
            p.Do("send BonusCharacter TapToGetCharacter", "wait 1.2");
            // With no coins left, the directly sent tap draws nothing, so only the eight paid
            // draws played slotmachine.
            Assert.Equal(8, Regex.Matches(p.State(), "slotmachine").Count);
            p.record.coin -= 100;
            Assert.Contains("Coins=\"0\"", p.State());
        }
    }
}
