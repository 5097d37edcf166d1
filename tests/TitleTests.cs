/*
 * Checks the title screen and the systems around it by driving a fresh Play session with scripted
 * commands (wait, tap, key, send, click, center). Each test then asserts on the State() dump, the
 * Output log, scene objects or PlayerPrefs. Promo is a local listener installed as the default
 * HTTP proxy, so the game's promo fetches reach it and it counts every request. Pump advances game
 * time until a condition holds. Tests that change shared statics (reachability, proxy, screen
 * layout, ADS_DEMO) restore them in finally or Dispose so later tests see the original values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class TitleTests
{
    /// <summary>
    /// Frame is about one frame at 60 fps. Text is a flag line followed by the link and image
    /// lines; the tests expect a leading 0 to stop after the text request.
    /// </summary>
    const string Frame = "wait 0.0167", Link = "\nhttp://link.example/game\nhttp://promo-host.example/image.png", Text = "1" + Link;

    /// <summary>
    /// First throws if no object has the name, and picks the earliest match when names repeat.
    /// </summary>
    static GameObject Obj(string name) { return EngineHost.allObjects.First(o => o.name == name); }

    // proxy-style promo host: null text or no image answers 404
    sealed class Promo : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port; the constructor reads the chosen port back from
        /// LocalEndpoint.
        /// </summary>
        readonly TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// The previous default proxy is kept so Dispose can put it back.
        /// </summary>
        readonly IWebProxy old = HttpClient.DefaultProxy;
        /// <summary>
        /// Incremented on the accept thread through Interlocked while tests poll it from the test
        /// thread.
        /// </summary>
        public int served;

        public Promo(string text, bool image = true)
        {
            server.Start();
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
            // The accept loop runs on a background task. Stop in Dispose makes AcceptTcpClient
            // throw, and the empty catch ends the loop quietly.
            Task.Run(() => { try { while (true) Answer(server.AcceptTcpClient(), text, image); } catch { } });
        }

        void Answer(TcpClient c, string text, bool image)
        {
            using (c)
            {
                var r = new StreamReader(c.GetStream());
                // Through a proxy the request line carries the absolute URL, so the second token
                // is the whole URL and suffix matching works whatever the host.
                var url = r.ReadLine().Split(' ')[1];
                // Skips the headers up to the blank line; a null from ReadLine at end of stream
                // also ends the loop.
                while (!string.IsNullOrEmpty(r.ReadLine())) { }
                // The text path answers text, which may be null and so gives 404. The image path
                // answers "PNG" only when image is true, and every other path gives 404.
                var body = url.EndsWith("/popup/swipemeout_01.txt") ? text : url.EndsWith("/image.png") && image ? "PNG" : null;
                // Content-Length counts characters, which equals the byte count for the ASCII
                // bodies used here. Connection: close plus the using block give one response per
                // connection.
                c.GetStream().Write(Encoding.UTF8.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK")
                    + "\r\nContent-Length: " + (body ?? "").Length + "\r\nConnection: close\r\n\r\n" + body));
                // Counted after the response is written, so served >= n means the nth response has
                // already gone out.
                Interlocked.Increment(ref served);
            }
        }

        public void Dispose() { server.Stop(); HttpClient.DefaultProxy = old; }
    }

    /// <summary>
    /// Runs at most 100 steps of 0.1 s game time. Each step also sleeps 20 ms of real time so the
    /// background server and the game's fetch can progress. The final until() call lets a condition
    /// that turns true on the last step still count.
    /// </summary>
    static bool Pump(Play p, Func<bool> until)
    {
        for (int i = 0; i < 100 && !until(); i++) { p.Do("wait 0.1"); Thread.Sleep(20); }
        return until();
    }

    /// <summary>
    /// activeInHierarchy is false when a parent is hidden, so that case also counts as no popup.
    /// </summary>
    static bool Popup(Play p) { return p.scene.app.newGameLinkImage.popup.activeInHierarchy; }

    [Fact]
    public void TitleImagesChainSignInAndBanner()
    {
        using (var p = new Play())
        {
            // 1 + 1.5 + 0.6 = 3.1 s of logo sequence brings the game to TITLE, the point where the
            // title images start.
            p.Do("wait 3.1");
            var im = ((TitleState)p.scene.app.appStateObject[1]).titleImages;
            // On entering TITLE the outer images wait off screen at ±1500 and the middle one has
            // zero scale.
            Assert.Equal(new[] { -1500f, 0f, 1500f }, new[] { im[0].localPosition.x, im[1].localScale.x, im[2].localPosition.x });
            // After 0.8 s the first image has arrived, the middle is still growing and the third
            // has not moved, so the three animate one after another.
            p.Do("wait 0.8");
            Assert.Equal(0f, im[0].localPosition.x);
            Assert.InRange(im[1].localScale.x, 0.1f, 2f);
            Assert.Equal(1500f, im[2].localPosition.x);
            p.Do("wait 1");
            Assert.Equal(Vector3.one, im[1].localScale);
            Assert.Equal(0f, im[2].localPosition.x);
            Assert.Contains("local user signed in", p.Output);
            Assert.Equal(2, p.Output.Split('\n').Count(l => l.Contains("banner") && l.Contains("loaded and shown")));
        }
    }

    [Fact]
    public void SignInSkippedWhenOffline()
    {
        var old = Application.internetReachability;
        try
        {
            using (var p = new Play())
            {
                // Set after the session starts but before TITLE, the point at which the sign-in
                // check is expected to run.
                Application.internetReachability = NetworkReachability.NotReachable;
                p.Do("wait 3.1");
                Assert.Contains("state TITLE", p.State());
                Assert.DoesNotContain("signed in", p.Output);
            }
        }
        finally { Application.internetReachability = old; }
    }

    [Fact]
    public void PromoPopupTapOpensLinkAndCloses()
    {
        using (new Promo(Text))
        using (var p = new Play())
        {
            p.Do("wait 3.1");
            // The popup only appears after both fetches finish in the background, so the test
            // pumps time until it shows.
            Assert.True(Pump(p, () => Popup(p)));
            // The texture holds exactly the bytes that the server sent for the image path.
            Assert.Equal("PNG", Encoding.UTF8.GetString(p.scene.app.newGameLinkImage.texture.mainTexture.rawData));
            // Tapping opens the first link line of the promo text and closes the popup.
            p.Do("tap OnClickNewGameLink");
            Assert.Contains("OpenURL: http://link.example/game", p.Output);
            Assert.False(Popup(p));
        }
    }

    [Fact]
    public void PromoClosedNeverShowsAgain()
    {
        using (new Promo(Text))
        using (var p = new Play())
        {
            p.Do("wait 3.1");
            Assert.True(Pump(p, () => Popup(p)));
            // Closing the popup and starting a game, then returning to TITLE, must not bring the
            // popup back.
            p.Do("tap OnCloseNewGameLink", "tap PlayGame", "wait 0.5");
            Assert.False(Popup(p));
            p.Do("key 2", "wait 0.5");
            Assert.Contains("state TITLE", p.State());
            Assert.False(Popup(p));
        }
    }

    [Theory]
    [InlineData(null, true, 1)]
    [InlineData("0" + Link, true, 1)]
    [InlineData(Text, false, 2)]
    public void PromoFetchFailureShowsNothing(string text, bool image, int requests)
    {
        using (var server = new Promo(text, image))
        using (var p = new Play())
        {
            p.Do("wait 3.1");
            Assert.True(Pump(p, () => server.served >= requests));
            // One more second of game time shows that no retries follow the expected count.
            for (int i = 0; i < 10; i++) { p.Do("wait 0.1"); Thread.Sleep(20); }
            Assert.Equal(requests, server.served);
            Assert.False(Popup(p));
        }
    }

    [Fact]
    public void OptionsToggleLabelsMuteSaveAndBack()
    {
        using (var p = new Play())
        {
            p.Do("wait 3.1", "tap ShowOptionPanel");
            Assert.Contains("OptionPanel", p.State());
            p.Do("tap ChangeMusicOnOff", "tap ChangeSoundOnOff");
            // Both labels flip to Off after one tap each from the default state.
            Assert.Contains("MusicLabel=\"Music : Off\", SoundLabel=\"Sound : Off\"", p.State());
            Assert.True(SoundManager.instance.mainAudio.mute);
            Assert.All(SoundManager.instance.sfx2dObj.GetComponents<AudioSource>(), a => Assert.True(a.mute));
            // Each mute is saved as 1, so both together sum to 2.
            Assert.Equal(2, PlayerPrefs.GetInt("musicMute") + PlayerPrefs.GetInt("sfxMute"));
            p.Do("tap BackButton");
            Assert.DoesNotContain("OptionPanel", p.State());
        }
    }

    [Fact]
    public void OptionLabelsFollowTheSavedMuteNotTheLabel()
    {
        string data;
        using (var p = new Play())
        {
            p.Do("wait 3.1", "tap ShowOptionPanel", "tap ChangeMusicOnOff", "tap ChangeSoundOnOff");
            // The data path is reused by the second session so the saved prefs carry over.
            data = p.dataPath;
        }
        // The second session starts with both channels already muted from the saved prefs.
        using (var p = new Play(1, data))
        {
            p.Do("wait 3.1");
            Assert.True(SoundManager.instance.mainAudio.mute);
            p.Do("tap ShowOptionPanel", "tap ChangeMusicOnOff", "tap ChangeSoundOnOff");
            // Toggling from the saved muted state gives On, so the labels follow the stored mute
            // rather than a default label text.
            Assert.Contains("MusicLabel=\"Music : On\", SoundLabel=\"Sound : On\"", p.State());
            Assert.False(SoundManager.instance.mainAudio.mute || SoundManager.instance.sfxMute);
            Assert.Equal(0, PlayerPrefs.GetInt("musicMute") + PlayerPrefs.GetInt("sfxMute"));
        }
    }

    [Fact]
    public void ShopBrowsesSelectsOwnedAndGoesBack()
    {
        using (var p = new Play())
        {
            var shop = p.scene.shop;
            // Character 2 is owned before entering the shop, so character 1 stays unowned for the
            // checks below.
            p.record.SaveCharacter(2);
            p.Do("wait 3.1", "tap CharacterShop", "wait 0.1");
            Assert.Contains("state CHARACTERSHOP", p.State());
            Assert.Contains("ShopName=\"Chick\"", p.State());
            p.Do("center 1");
            Assert.Contains("ShopName=\"Knight\"", p.State());
            // An unowned character hides the select button and draws its material grey (0.31),
            // while an owned one stays white.
            Assert.False(shop.selectButton.activeSelf);
            Assert.Equal(new Color(0.31f, 0.31f, 0.31f), shop.char_mats[1].color);
            Assert.Equal(Color.white, shop.char_mats[2].color);
            p.Do("tap BackToTitle");
            Assert.Contains("state TITLE", p.State());
            p.Do("tap CharacterShop", "wait 0.1", "center 2");
            Assert.Contains("ShopName=\"Ninja\"", p.State());
            // Selecting an owned character goes straight into the game with that character
            // equipped.
            p.Do("tap UpdateCharacter");
            Assert.Contains("state GAME", p.State());
            Assert.Equal(2, (int)p.record.characterIndex);
            Assert.Equal(p.scene.player.characters[2], p.scene.player.currentCharacter);
        }
    }

    [Fact]
    public void MusicLoopsEffectsRoundRobinFadeOut()
    {
        using (var p = new Play())
        {
            p.Do("wait 3.1");
            var m = SoundManager.instance.mainAudio;
            Assert.True(m.isPlaying && m.loop);
            Assert.Equal("music", m.clip.name);
            var pool = Obj("SFX2D").GetComponents<AudioSource>();
            var used = new List<int>();
            foreach (var b in "ShowOptionPanel BackButton ShowOptionPanel BackButton".Split(' '))
            {
                // All volumes are zeroed so that the one source set to 1 shows which pool entry
                // played the click.
                foreach (var a in pool) a.volume = 0;
                p.Do("tap " + b);
                used.Add(Array.FindIndex(pool, a => a.volume == 1));
            }
            // Clicks start at index 1 and wrap from 2 back to 0, so each sound takes the next
            // source in turn.
            Assert.Equal(new[] { 1, 2, 0, 1 }, used);
            p.Do("send SoundManager FadeOutMusic", "wait 1");
            // Halfway through the fade the volume is about 0.5. After 2.1 s the music has stopped
            // and the volume is reset to 1 for the next play.
            Assert.InRange(m.volume, 0.45f, 0.55f);
            Assert.True(m.isPlaying);
            p.Do("wait 1.1");
            Assert.False(m.isPlaying);
            Assert.Equal(1f, m.volume);
        }
    }

    [Fact]
    public void AdsDemoButtonsAndAdsHeight()
    {
        int layout = AndroidJavaObject.screenLayout;
        // ADS_DEMO turns on the on-screen demo buttons; the static layout and the variable are
        // restored in finally.
        Environment.SetEnvironmentVariable("ADS_DEMO", "1");
        try
        {
            using (var p = new Play())
            {
                var ads = GoogleMobileAdsManager.instance;
                // Screen clicks hit the demo buttons stacked at y 60, 170, 280, 390 and 500.
                // Showing the interstitial before any load logs nothing.
                p.Do("wait 3.1", "click 60 170");
                Assert.DoesNotContain("interstitial", p.Output);
                p.Do("click 60 60");
                Assert.DoesNotContain("notification", p.Output);
                var ad = "interstitial \"INSERT_ANDROID_INTERSTITIAL_AD_UNIT_ID_HERE\" ";
                Assert.Contains(ad + "loaded", p.Output);
                Assert.True(ads.IsReadyInterstial());
                p.Do("click 60 170");
                Assert.Contains(ad + "shown", p.Output);
                // Showing the interstitial uses up the loaded ad, so it must be loaded again
                // before the next show.
                Assert.False(ads.IsReadyInterstial());
                p.Do("click 60 60", "click 60 170");
                // The number of split pieces minus one gives how many times the shown line occurs.
                Assert.Equal(2, p.Output.Split(ad + "shown").Length - 1);
                // Only output written after this point is checked, which keeps the earlier
                // interstitial lines out.
                int from = p.Output.Length;
                p.Do("click 60 280", "click 60 390", "click 60 500");
                var lines = p.Output.Substring(from).Split('\n').Where(l => l.StartsWith("GoogleMobileAds")).ToArray();
                Assert.EndsWith("loaded and shown (test devices: SIMULATOR)", lines[0]);
                Assert.EndsWith("\" shown", lines[1]);
                Assert.EndsWith("\" hidden", lines[2]);
                p.Do("send GoogleMobileAdsManager GetAdsHeight");
                AndroidJavaObject.screenLayout = 4;
                // Changing the layout value changes the reported height from 50 to 90.
                p.Do("send GoogleMobileAdsManager GetAdsHeight");
                Assert.Contains("GetAdsHeight returned 50\nGetAdsHeight returned 90", p.Output);
            }
        }
        finally { AndroidJavaObject.screenLayout = layout; Environment.SetEnvironmentVariable("ADS_DEMO", null); }
    }

    [Fact]
    public void AnalyticsStartHitAndLogCalls()
    {
        using (var p = new Play())
        {
            p.Do("wait 0.1");
            // Tracking starts and the start screen hit is sent within the first 0.1 s.
            Assert.Contains("GoogleAnalytics: tracking started\nGoogleAnalytics: screen hit \"Game Start\"", p.Output);
            p.Do("send GoogleAnalysticsManager LogUnlockAchievement First", "send GoogleAnalysticsManager LogHireHero Bob",
                "send GoogleAnalysticsManager LogCurrentScene Shop");
            Assert.Contains("GoogleAnalytics: event hit \"Achievement\" \"Unlocked\" \"First\" value 1\n"
                + "GoogleAnalytics: event hit \"Hire Hero\" \"Hire\" \"Bob\" value 1\nGoogleAnalytics: screen hit \"Shop\"", p.Output);
            p.Do("send GoogleAnalysticsManager LogSomething");
            // An unknown method name writes a diagnostic line to the output instead of throwing.
            Assert.EndsWith("send: no method LogSomething on GoogleAnalysticsManager\n", p.Output);
        }
    }

    [Fact]
    public void CoinTurnsLavaScrollsShopButtonBlinks()
    {
        using (var p = new Play())
        {
            p.Do("wait 3.1");
            var coin = Obj("TitleCoin").transform;
            var euler = coin.localEulerAngles;
            var lava = p.game.magma.GetComponent<UVScroll>().mat;
            float offset = lava.mainTextureOffset.x;
            var sprite = p.scene.buttons["CharacterShop"].Key.GetComponent<UISprite>();
            var names = new List<string>();
            // 120 frames of 0.0167 s cover about 2 s.
            for (int i = 0; i < 120; i++) { p.Do(Frame); names.Add(sprite.spriteName); }
            Assert.NotEqual(euler, coin.localEulerAngles);
            // The lava offset advances about one unit per second, checked to 3 decimals.
            Assert.Equal(offset + 2, lava.mainTextureOffset.x, 3);
            // Frame indices where the sprite name differs from the previous frame mark the blinks.
            var changes = Enumerable.Range(1, 119).Where(i => names[i] != names[i - 1]).ToArray();
            Assert.Equal(6, changes.Length);
            Assert.All(changes.Zip(changes.Skip(1), (a, b) => b - a), d => Assert.InRange(d, 17, 19));
            // Toggles come every 17–19 frames (about 0.3 s), so two toggles, one full on/off
            // cycle, span 36 frames.
            Assert.Equal(36, changes[2] - changes[0]);
            Assert.Equal(new[] { "btn_circle_char_g", "btn_circle_char_r" }, names.Distinct().OrderBy(k => k));
        }
    }

    [Fact]
    public void BackgroundAndViewportFollowCameras()
    {
        using (var p = new Play())
        {
            p.Do("wait 0.1");
            var vp = Obj("ViewportCamera").GetComponent<Camera>();
            // The viewport rect is taken from the corner anchors. Moving TopLeft shifts x from
            // 0.21 to 0.50 while the right edge stays at 0.86 (0.21 + 0.65 = 0.50 + 0.36).
            Assert.Equal("(x:0.21, y:0.31, width:0.65, height:0.30)", vp.rect.ToString());
            Assert.Equal(0.304f, vp.orthographicSize, 3);
            var corner = Obj("TopLeft");
            corner.transform.localPosition = new Vector3(0, 0, 3);
            p.Do(Frame);
            Assert.Equal("(x:0.50, y:0.31, width:0.36, height:0.30)", vp.rect.ToString());
            // With a corner inactive the viewport camera is turned off.
            corner.SetActive(false);
            p.Do(Frame);
            Assert.False(vp.enabled);
            var bg = Obj("Background").transform;
            // The background scale follows the main camera's field of view: -6.50 at the default
            // and -3.01 at 30 degrees.
            Assert.Equal("(-6.50, 1.00, -6.50)", bg.localScale.ToString());
            Camera.main.fieldOfView = 30;
            p.Do(Frame);
            Assert.Equal("(-3.01, 1.00, -3.01)", bg.localScale.ToString());
        }
    }

    [Fact]
    public void ShopCharacterGrowsNearCentre()
    {
        using (var p = new Play())
        {
            p.Do("wait 3.1", "tap CharacterShop", "wait 0.1", "center 2");
            var grid = p.scene.shopGrid.transform;
            // The centred item has scale 2 and z -100. At grid x -270 it has scale 1.6 and z -60,
            // and both readings fit z = -100 × (scale − 1). The neighbour stays at scale 1.
            Assert.Equal(Vector3.one * 2, grid.GetChild(2).localScale);
            Assert.Equal(-100f, grid.GetChild(2).localPosition.z, 3);
            grid.localPosition = new Vector3(-270, 0, 0);
            p.Do(Frame);
            Assert.Equal(Vector3.one * 1.6f, grid.GetChild(2).localScale);
            Assert.Equal(-60f, grid.GetChild(2).localPosition.z, 3);
            Assert.Equal(Vector3.one, grid.GetChild(1).localScale);
        }
    }

    [Fact]
    public void DoorOpeningPopsEffectsPicksDecoPulsesTint()
    {
        using (var p = new Play(3)) // seed: two decos
        {
            var mat = p.game.doorOpenEffectMat;
            p.Do("wait 3.1");
            var tint = mat.GetColor("_TintColor");
            // On the title screen the door tint stays constant.
            p.Do("wait 1");
            Assert.Equal(tint, mat.GetColor("_TintColor"));
            p.Do("tap PlayGame");
            var floor = p.game.nextObj;
            // The next floor's decos are all hidden before any move.
            Assert.DoesNotContain(floor.deco.decoObject, d => d.activeSelf);
            var seen = new Dictionary<GameObject, List<Vector3>>();
            var tints = new List<float>();
            // About 3 s of frames are recorded: the tint each frame and the scale of every active
            // lock or open effect.
            p.Do("key up");
            for (int i = 0; i < 180; i++)
            {
                p.Do(Frame);
                tints.Add(mat.GetColor("_TintColor").r);
                foreach (var e in floor.effectSetLock.Concat(floor.effectSetOpen).Where(e => e.activeSelf))
                {
                    if (!seen.ContainsKey(e)) seen[e] = new List<Vector3>();
                    seen[e].Add(e.transform.localScale);
                }
            }
            // Opening the door turns on both decos given by the seed.
            Assert.Equal(2, floor.deco.decoObject.Count(d => d.activeSelf));
            Assert.Contains(floor.effectSetOpen[(int)floor._openWay], seen.Keys);
            Assert.Contains(floor.effectSetLock[(int)MOVEWAY.DOWN], seen.Keys);
            foreach (var e in seen)
            {
                // Each effect pops in from zero scale. Open and lock effects pass through
                // different intermediate sizes but share the 0.3 × 0.09 frame.
                Assert.Equal(Vector3.zero, e.Value[0]);
                Assert.Contains(new Vector3(0.3f, 0.09f, 0.9671874f), e.Value);
                Assert.Contains(e.Key.name.StartsWith("EffectOpen") ? new Vector3(0.26f, 0.145f, 0.9671874f) : new Vector3(0.2242993f, 0.1121388f, 0.9671874f), e.Value);
            }
            // After the first 30 frames the tint's red channel pulses between about 0.31 and 0.64.
            Assert.InRange(tints.Skip(30).Min(), 0.30f, 0.33f);
            Assert.InRange(tints.Skip(30).Max(), 0.62f, 0.66f);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DeathParticleHidesNewBestSoundUnlessMuted(bool muted)
    {
        using (var p = new Play())
        {
            p.Do("wait 3.1");
            if (muted) p.Do("tap ShowOptionPanel", "tap ChangeSoundOnOff", "tap BackButton");
            p.Do("tap PlayGame", "key up", "wait 2.9");
            // By 2.9 s after the move the player is dead and the Burn particle is showing; it
            // hides within another 0.3 s.
            Assert.True(p.game.isDead);
            Assert.True(Obj("Burn").activeSelf);
            p.Do("wait 0.3");
            Assert.False(Obj("Burn").activeSelf);
            p.Do("wait 0.5");
            Assert.Contains("NewBest", p.State());
            // The new_best sound is played only when sound is not muted.
            Assert.Equal(!muted, AudioSource.played.Contains("new_best"));
        }
    }

    [Fact]
    public void TitleFieldSideWallsHideAndShow()
    {
        using (var p = new Play())
        {
            // HideWallsSide turns off all four side walls.
            p.Do("wait 3.1", "send TitleField HideWallsSide");
            var walls = Enumerable.Range(0, 4).Select(i => Obj("TitleWallSide" + i)).ToArray();
            Assert.All(walls, w => Assert.False(w.activeSelf));
            p.Do("send TitleField ShowWallsSide");
            // activeInHierarchy also requires every parent to be active, so this checks that the
            // walls are really visible again.
            Assert.All(walls, w => Assert.True(w.activeInHierarchy));
        }
    }
}
