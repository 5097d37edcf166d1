/*
 * Plays whole rounds through Play's command shell with fixed seeds and checks floors, traps,
 * magma, coins, pause and input against the live scene objects and the State() text. Each test
 * sends key, tap, swipe and wait commands and then asserts on transforms and active flags, so the
 * wait lengths decide which moment of a move or animation is checked. Walk is the shared driver.
 * It keeps pressing the current floor's open way until its move count is used up or the player
 * dies. The seeds named in comments pick the floor layouts each test needs.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// First throws when no object in EngineHost.allObjects has this name.
    /// </summary>
    static GameObject Obj(string name) { return EngineHost.allObjects.First(o => o.name == name); }
    /// <summary>
    /// Looks only at direct children and returns null when none matches, so a caller reading
    /// activeSelf on a missing part fails with a null reference.
    /// </summary>
    static GameObject Part(Component c, string name)
    {
        var t = c.transform;
        for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).name == name) return t.GetChild(i).gameObject;
        return null;
    }
    /// <summary>
    /// For example, UP gives "key up".
    /// </summary>
    static string Key(MOVEWAY way) { return "key " + way.ToString().ToLower(); }
    /// <summary>
    /// Flipping the low bit pairs 0 with 1 and 2 with 3. The tests use it for the side opposite a
    /// way, such as the side just entered from.
    /// </summary>
    static MOVEWAY Back(MOVEWAY way) { return (MOVEWAY)((int)way ^ 1); }
    /// <summary>
    /// Keeps the first letter and lowercases the rest, so UP becomes Up, to build child names such
    /// as EffectOpenUp and WallRight.
    /// </summary>
    static string Side(MOVEWAY way) { var s = way.ToString(); return s[0] + s.Substring(1).ToLower(); }
    static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    static Vector3 Magma(Play p) { return p.game.magma.position; }

    /// <summary>
    /// The death check runs before every move, so the loop stops early on death and may make fewer
    /// moves than asked.
    /// </summary>
    static Play Walk(Play p, int moves)
    {
        for (int i = 0; i < moves && !p.game.isDead; i++) p.Do(Key(p.game.centerObj._openWay), "wait 0.3");
        return p;
    }

    [Fact]
    public void PlayStartsARoundWithTheSavedCharacter()
    {
        // The preference is written into the first Play's folder. The second Play reuses that
        // folder, so it starts with character 2 saved.
        var first = new Play();
        PlayerPrefs.SetInt("characterIndex", 2);
        first.Dispose();
        using (var p = new Play(1, first.dataPath))
        {
            p.Do("wait 3.1");
            // The score is set before the round starts. The check at the end shows that tapping
            // PlayGame puts it back to 0.
            p.record.score = 5;
            Assert.DoesNotContain("interstitial", p.Output);
            p.Do("tap PlayGame");
            var s = p.State();
            Assert.Contains("state GAME", s);
            Assert.Contains("panels: GameUI, GameMenu\n", s);
            Assert.Contains("Score=\"0\"", s);
            Assert.Contains("floor: StartFloor open UP", s);
            var start = p.game.startObj;
            Assert.True(Part(start, "EffectOpenUp").activeSelf);
            // Only the first door frame is on, matching the single open way UP.
            Assert.Equal(new[] { true, false, false, false }, start.doorFrameSet.Select(d => d.activeSelf));
            Assert.Equal(Vector3.zero, p.scene.player.transform.position);
            Assert.Equal(new[] { 2 }, Enumerable.Range(0, 6).Where(i => p.scene.player.characters[i].activeSelf));
            Assert.Contains("GoogleMobileAds: interstitial", p.Output);
        }
    }

    [Fact]
    public void FloorsOpenTheirDoorsAndChainsFollow()
    {
        using (var p = new Play(56)) // seed: chain, wrap
        {
            p.ToGame();
            var names = "";
            bool decorated = false;
            for (int i = 0; i < 6; i++)
            {
                // The open way is read before moving, because centerObj becomes the floor just
                // entered once the move is made.
                var way = p.game.centerObj._openWay;
                p.Do(Key(way), "wait 0.5");
                var f = p.game.centerObj;
                names += f.name + " ";
                // This is measured 0.5 s into the floor. On single floors at least one side still
                // has neither effect at that point, while the checks after the further 0.4 s find
                // the open and lock effects in place.
                bool allSet = Enumerable.Range(0, 4).All(k => f.effectSetLock[k].activeSelf || f.effectSetOpen[k].activeSelf);
                p.Do("wait 0.4");
                if (f.single)
                {
                    Assert.False(allSet);
                    Assert.True(f.effectSetOpen[(int)f._openWay].activeSelf);
                    // The side the player came in from is locked and is never the new open way.
                    Assert.True(f.effectSetLock[(int)Back(way)].activeSelf);
                    Assert.NotEqual(Back(way), f._openWay);
                    Assert.All(f.doorSet, d => Assert.False(d.activeSelf));
                    Assert.Equal(0, f.deco.transform.localEulerAngles.y % 90);
                    decorated |= f.deco.decoObject.Any(d => d.activeSelf);
                }
                else Assert.Single(f.traps, t => t.activeSelf);
            }
            Assert.Equal("NormalFloor0 NormalFloor1 NormalFloor2 MultiRight0 MultiRight1 NormalFloor0 ", names);
            Assert.True(decorated);
            Assert.True(Part(Obj("MultiRight1").GetComponent<FloorSet>(), "WallRight").activeSelf);
            Assert.Matches("door1|secretdoor", p.State());
            Assert.False(p.game.isDead);
        }
    }

    [Fact]
    public void MagmaChasesFromBehindFasterInChainsAndBurns()
    {
        using (var p = new Play(6)) // seed: safe chain
        {
            p.ToGame().Do("key up", "wait 0.6");
            var a = Magma(p);
            Assert.Equal(0, a.x, 2);
            // About 0.6 s into the first move, the magma is on the z axis roughly four units
            // behind the start.
            Assert.InRange(a.z, -4.6f, -4f);
            p.Do("wait 0.4");
            // Speed is distance over the 0.4 s wait, so 2.5 means it moved 1 unit.
            Assert.Equal(2.5f, (Magma(p).z - a.z) / 0.4f, 2);
            Walk(p, 2);
            Assert.Equal("MultiRight1", p.game.centerObj.name);
            a = Magma(p);
            // In the right-going chain the magma follows along x instead. It moves at 3.3 units/s,
            // which is 1.32 units in 0.4 s.
            Assert.Equal(0, a.z, 2);
            Assert.InRange(a.x, -7.5f, -6f);
            p.Do("wait 0.4");
            Assert.Equal(3.3f, (Magma(p).x - a.x) / 0.4f, 2);
            p.Do("wait 2.5");
            Assert.True(p.game.isDead);
            Assert.True(Obj("Burn").activeSelf);
            Assert.Contains("death", p.State());
        }
    }

    [Fact]
    public void SparkTrapCyclesAndAwlDropsAndRises()
    {
        using (var p = new Play(15)) // seed: awl, spark
        {
            p.Do("wait 6", "tap PlayGame");
            Walk(p, 2);
            var room = p.game.centerObj;
            Assert.Equal("MultiRight0", room.name);
            // The awl is in the current room's second trap and the spark trap is the next floor's
            // first trap. Both are active before sampling.
            var awl = Part(room.traps[1].transform, "Awl").transform;
            var spark = p.game.nextObj.traps[0].GetComponent<SparkTrap>();
            Assert.True(awl.gameObject.activeInHierarchy && spark.gameObject.activeInHierarchy);
            float low = 1, high = -1;
            bool on = false, off = false;
            // Thirty samples 0.1 s apart cover 3 s. high is tracked only after the awl has gone
            // below zero, so it records the rise after the drop, not the rest height.
            for (int i = 0; i < 30; i++)
            {
                p.Do("wait 0.1");
                low = Math.Min(low, awl.localPosition.z);
                if (low < 0) high = Math.Max(high, awl.localPosition.z);
                int lit = spark.sparks.Count(s => s.activeSelf);
                // At every sample, one spark is lit while the collider is on and none while it is
                // off.
                Assert.Equal(spark.collider.enabled ? 1 : 0, lit);
                on |= spark.collider.enabled;
                off |= !spark.collider.enabled;
            }
            Assert.Equal(-0.41f, low, 2);
            Assert.Equal(0.65f, high, 2);
            Assert.True(on && off);
            var s = p.State();
            Assert.Contains("spark", s);
            Assert.Contains("awl", s);
        }
    }

    [Theory]
    [InlineData(1, "WaterSplash", "death", 0)]
    [InlineData(2, "SparkCharacter", "spark", 65)]
    [InlineData(16, "Destroy0", "death", 0)]
    [InlineData(6, "Burn", "fireball", 0)]
    public void TrapKillsWithItsDeathKind(int seed, string shown, string sound, float yaw)
    {
        using (var p = new Play(seed)) // seeds: one kind each
        {
            // Walk stops at the death, and each seed must die inside a Multi room within six
            // moves.
            p.Do("wait 6", "tap PlayGame");
            Walk(p, 6);
            Assert.True(p.game.isDead);
            Assert.StartsWith("Multi", p.game.centerObj.name);
            p.Do("wait 0.6");
            Assert.True(Obj(shown).activeSelf);
            Assert.False(p.scene.player.currentCharacter.activeSelf);
            Assert.Equal(yaw, p.scene.player.transform.localEulerAngles.y, 1);
            Assert.Contains(sound, p.State());
            // Every FireFloor still active shows exactly one fireball.
            Assert.All(EngineHost.allObjects.Where(o => o.name == "FireFloor" && o.activeInHierarchy),
                f => Assert.Single(f.GetComponent<FireFloor>().fireBalls, b => b.activeSelf));
        }
    }

    [Theory]
    [InlineData(24, 1.04f)] // seed: spark on the left
    [InlineData(15, -1.04f)] // seed: spark on the right
    public void SparkThrowsThePlayerAwayFromTheTrap(int seed, float x)
    {
        using (var p = new Play(seed))
        {
            p.Do("wait 6", "tap PlayGame");
            // The two extra seconds let the throw finish. The player lands 1.04 units to the side
            // away from the trap.
            Walk(p, 6).Do("wait 2");
            Assert.True(p.scene.player.sparkCharacter.activeSelf);
            Assert.Equal(x, p.scene.player.transform.position.x, 2);
        }
    }

    [Fact]
    public void CoinOnTheSeventhMoveIsCollected()
    {
        using (var p = new Play(13)) // seed: seven safe moves
        {
            Walk(p.ToGame(), 6);
            Assert.False(p.game.coinObject.activeSelf);
            // The result is read and dropped, so the State() call after the seventh move covers
            // only what followed.
            p.State();
            // 0.15 s into the seventh move the coin is shown but not yet counted. 0.1 s later the
            // counter reads 1.
            p.Do(Key(p.game.centerObj._openWay), "wait 0.15");
            Assert.True(p.game.coinObject.activeSelf);
            Assert.Equal(0, p.record.coin);
            p.Do("wait 0.1");
            Assert.Equal(1, p.record.coin);
            Assert.Contains("coin", p.State());
            p.Do("wait 0.6");
            Assert.False(p.game.coinObject.activeSelf);
            // -1080 degrees is three full turns about z.
            Assert.Equal(-1080, p.game.coinObject.transform.localEulerAngles.z, 1);
            Assert.Equal(7, p.record.score);
        }
    }

    [Fact]
    public void PauseFreezesAndResumeCountsDown()
    {
        using (var p = new Play())
        {
            p.ToGame().Do("key up", "wait 0.8", "tap PauseGame");
            var magma = Magma(p);
            // The magma position saved above must not change while timeScale is 0.
            Assert.Contains("timeScale 0\npanels: GameUI, GameMenu, Pause", p.State());
            p.Do("wait 1");
            Assert.Equal(magma, Magma(p));
            p.Do("key esc");
            // The countdown goes 3, 2, 1 at 0, 1 and 1.75 s while timeScale is still 0. It
            // therefore advances on time that ignores the time scale, while the magma stays put.
            var count = p.game.resumeCountObj;
            Assert.Equal("bg_img_3", count.spriteName);
            p.Do("wait 1");
            Assert.Equal("bg_img_2", count.spriteName);
            p.Do("wait 0.75");
            Assert.Equal("bg_img_1", count.spriteName);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(magma, Magma(p));
            // By 2.35 s after esc, play runs at timeScale 1 and the go sign has replaced the
            // count.
            p.Do("wait 0.6");
            Assert.Equal(1, Time.timeScale);
            Assert.False(count.gameObject.activeSelf);
            Assert.True(p.game.resumeGoObj.gameObject.activeSelf);
            Assert.Contains("pause_count, pause_count, pause_count, go", p.State());
            Assert.NotEqual(magma, Magma(p));
            p.Do("key esc");
            Assert.Equal(0, Time.timeScale);
        }
    }

    [Fact]
    public void RoundLeftPausedAfterDeathStartsTheNextRunning()
    {
        using (var p = new Play())
        {
            p.ToGame().Do("key up", "wait 2.5");
            Assert.True(p.game.isDead);
            // Leaving a round paused after death must not carry timeScale 0 into the next round.
            p.Do("tap PauseGame", "key esc");
            Assert.Contains("state TITLE", p.State());
            p.Do("tap PlayGame");
            Assert.Equal(1, Time.timeScale);
        }
    }

    [Fact]
    public void DebugKeysSwitchStates()
    {
        using (var p = new Play())
        {
            p.Do("wait 3.1");
            p.State();
            // Keys 1, 2 and 3 jump straight to LOGO, TITLE and GAME. The title field is hidden in
            // GAME and shown again in TITLE.
            p.Do("key 2");
            Assert.EndsWith("sounds: \n", p.State());
            p.Do("key 3");
            Assert.Contains("state GAME", p.State());
            Assert.False(Obj("TitleField").activeSelf);
            p.Do("key 1");
            Assert.Contains("state LOGO  timeScale 1\npanels: LogoUI\n", p.State());
            p.Do("key 2");
            Assert.Contains("state TITLE  timeScale 1\npanels: TitleUI\n", p.State());
            Assert.True(Obj("TitleField").activeSelf);
        }
    }

    [Fact]
    public void Collision_OpenWayLockedSideAndUndecidedSide()
    {
        using (var p = new Play(3)) // seed: up undecided
        {
            // The first press moves onto the next floor for score 1. The second meets that floor's
            // undecided up side and only plays wall_hit, without moving or killing the player.
            p.ToGame().Do("key up", "wait 0.3", "key up", "wait 0.3");
            Assert.Equal(1, p.record.score);
            Assert.False(p.game.isDead);
            Assert.Equal(Vector3.zero, p.scene.player.transform.position);
            Assert.Contains("wall_hit", p.State());
            // Moving back into the locked side just entered kills the player within 0.2 s.
            p.Do("key down", "wait 0.2");
            Assert.True(p.game.isDead);
            Assert.True(Obj("Burn").activeSelf);
            Assert.Contains("death", p.State());
        }
    }

    [Fact]
    public void Swipe_LongerAxisPicksTheWay()
    {
        using (var p = new Play())
        {
            p.ToGame();
            var player = p.scene.player.transform;
            // Each entry is dx, dy, then the expected signs of player x and z. The larger of |dx|
            // and |dy| picks the axis, screen y maps to z, and the short 3 2 swipe leaves the
            // player at the origin.
            foreach (var c in new[] { "10 -3 1 0", "-30 8 -1 0", "4 -30 0 -1", "3 2 0 0", "-2 40 0 1" })
            {
                var v = c.Split(' ');
                p.Do("swipe " + v[0] + " " + v[1]);
                Assert.Equal(Math.Sign(int.Parse(v[2])), Math.Sign(Math.Round(player.position.x, 2)));
                Assert.Equal(Math.Sign(int.Parse(v[3])), Math.Sign(Math.Round(player.position.z, 2)));
                p.Do("wait 0.3");
            }
            Assert.Equal(1, p.record.score);
        }
    }

    [Fact]
    public void MagmaSpeed_StepsByScore()
    {
        // Pairs of score and expected magma speed in tenths of a unit/s, taken two at a time. Each
        // pair sits on one side of a speed step: for example, score 2 gives 2.5 and score 3 gives
        // 2.7.
        foreach (var c in new[] { 2, 25, 3, 27, 5, 27, 6, 29, 9, 29, 10, 30, 18, 30, 19, 31, 21, 31 }.Chunk(2))
            using (var p = new Play())
            {
                p.ToGame();
                // The score starts one below the target, so the single up move brings it to c[0]
                // before the speed is sampled from 0.7 s to 1.2 s.
                p.record.score = c[0] - 1;
                p.Do("key up", "wait 0.7");
                float z = Magma(p).z;
                p.Do("wait 0.5");
                Assert.Equal(c[1] / 10f, (Magma(p).z - z) / 0.5f, 2);
                Assert.Equal(c[0], p.record.score);
            }
    }

    [Fact]
    public void Squash_SidewaysMoveStretchesX()
    {
        using (var p = new Play())
        {
            var player = p.scene.player;
            // 0.05 s into a sideways move the player is wide and flat. Into an up move it is
            // narrow and tall.
            p.ToGame().Do("key right", "wait 0.05");
            Assert.InRange(player.transform.localScale.x, 1.5f * player.scaleDefaultValue, 2 * player.scaleDefaultValue);
            Assert.True(player.transform.localScale.y < player.scaleDefaultValue);
            p.Do("wait 0.3", "key up", "wait 0.05");
            Assert.True(player.transform.localScale.x < player.scaleDefaultValue);
            Assert.True(player.transform.localScale.y > 1.5f * player.scaleDefaultValue);
        }
    }

    [Fact]
    public void MoveWayOrder_SidesFollowUpDownLeftRight()
    {
        using (var p = new Play())
        {
            p.ToGame().Do("key up", "wait 1");
            var f = p.game.centerObj;
            var way = f._openWay;
            Assert.True(Part(f, "EffectOpen" + Side(way)).activeSelf);
            Assert.True(Part(f, "EffectLockDown").activeSelf);
            p.Do(Key(way), "wait 0.05");
            // The wall's local position gives a unit vector toward the open side. A dot product
            // above 0.5 with the player's position puts the player on that side.
            var dir = Part(f, "Wall" + Side(way)).transform.localPosition.normalized;
            Assert.True(Dot(p.scene.player.transform.position, dir) > 0.5f);
            p.Do("wait 0.2");
            // After 0.25 s the player is on the opposite side, the wall on the side left is hidden
            // and the wall across from it is shown.
            Assert.False(Part(f, "Wall" + Side(way)).activeSelf);
            Assert.True(Part(f, "Wall" + Side(Back(way))).activeSelf);
            Assert.Equal(2, f.wallsSide.Count(w => w.activeSelf));
            Assert.True(Dot(p.scene.player.transform.position, dir) < -0.5f);
        }
    }
}
