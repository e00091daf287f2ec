/*
 * Drives the game scene through a host that steps frames and feeds touches, triggers and
 * collisions, then checks saved PlayerPrefs, on-screen counters, window visibility and physics
 * state. Every test first loads the scene, which keeps the loaded GameScene in the scene field for
 * the helpers. Most tests then call StartGame, because the level, the HUD and the drawer only come
 * up once the start slider reaches 1. Draw, ReachPortal and the fall-trigger calls play out player
 * actions, and Restart followed by Load checks what survives a second start.
 */
using System;
using System.IO;
using System.Linq;
using PremiumCurrency;
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using Xunit;

public class GameTests : EngineTest
{
    /// <summary>
    /// Set by Load, or directly by GameScene.Load in one test, and read by every helper, so the
    /// helpers only work after a load.
    /// </summary>
    private GameScene scene;

    private void Load()
    {
        // Host.Run(0.2f) after loading gives startup time to finish before the asserts run:
        // initialisation, saving the level to PlayerPrefs and caching a video.
        scene = GameScene.Load();
        Host.Run(0.2f);
    }

    private static bool Shown(string window)
    {
        // FindObjectsOfTypeAll also returns inactive objects, so hidden windows are found too.
        // First throws when no object has that name, so a misspelt window fails the test instead
        // of reading as hidden. activeInHierarchy is also false when a parent is inactive.
        return Resources.FindObjectsOfTypeAll<GameObject>().First(g => g.name == window).activeInHierarchy;
    }

    private void StartGame()
    {
        // Setting the slider to 1 is the swipe that starts play, and the next frame lets the scene
        // react to it.
        scene.StartSlider.value = 1f;
        Host.Frame();
    }

    /// <summary>
    /// Replays one stroke given in world points: Began at the first point, Moved at each later
    /// point, Ended at the last, one frame each. A stroke of n points therefore takes n + 1 frames.
    /// At least one point is needed, and a single point gives no Moved phase.
    /// </summary>
    private void Draw(params Vector2[] points)
    {
        Host.SetTouch(TouchPhase.Began, scene.ScreenPoint(points[0]));
        Host.Frame();
        foreach (Vector2 point in points.Skip(1))
        {
            Host.SetTouch(TouchPhase.Moved, scene.ScreenPoint(point));
            Host.Frame();
        }
        Host.SetTouch(TouchPhase.Ended, scene.ScreenPoint(points.Last()));
        Host.Frame();
        // Clears the touches so no finger stays down into later frames.
        Host.SetTouches();
    }

    private Portal EndPortal()
    {
        // The level holds one portal plus its diamonds, as the child-count checks show, so the
        // first Portal found is the end portal.
        return scene.Level.GetComponentInChildren<Portal>();
    }

    private void ReachPortal()
    {
        // Fires the slime's trigger against the portal collider directly, so the level ends
        // without the slime travelling there.
        Host.Trigger(scene.SlimeCollider, EndPortal().GetComponent<Collider2D>());
    }

    private static float Hue(Color color)
    {
        float h, s, v;
        // RGBToHSV gives hue in the 0..1 range; saturation and value are thrown away.
        Color.RGBToHSV(color, out h, out s, out v);
        return h;
    }

    [Fact]
    public void StartGeneratesLevelOneShowsTheCountersAndTheMenuAndCachesAVideo()
    {
        Load();

        Assert.True(Core.IsInitialized);
        Assert.Equal(1, PlayerPrefs.GetInt("LEVEL_NUMBER"));
        // Level 1 always ends at height 6, while only a non-zero X is required of its end.
        Assert.Equal(6f, PlayerPrefs.GetFloat("LEVEL_END_Y"));
        Assert.NotEqual(0f, PlayerPrefs.GetFloat("LEVEL_END_X"));
        Assert.True(PlayerPrefs.GetInt("LEVEL_DIAMOND_COUNT") >= 2);
        Assert.Equal("0", scene.Diamonds.text);
        Assert.Equal("10", scene.Platforms.text);
        Assert.True(Shown("MainMenu"));
        Assert.False(Shown("HUD"));
        Assert.True(PluginManager.IsAnyVideoAdAvaileable("VIDEO"));

        // A second LevelManager must leave the scene's copy as Instance, so the singleton keeps
        // the first one and ignores the newcomer.
        UnityEngine.Object.Instantiate(scene.LevelManager);
        Assert.Same(scene.LevelManager, LevelManager.Instance);
    }

    [Fact]
    public void SwipingTheSliderShowsTheLevelOnceAndFramesIt()
    {
        Load();
        StartGame();

        Assert.Equal(new Vector3(PlayerPrefs.GetFloat("LEVEL_END_X"), 6f, 0f), EndPortal().transform.position);
        int levelObjects = scene.Level.childCount;
        // The level's children are the portal plus one object per diamond, as counted in
        // LEVEL_DIAMOND_COUNT.
        Assert.Equal(1 + PlayerPrefs.GetInt("LEVEL_DIAMOND_COUNT"), levelObjects);
        // The camera is centred at y 3 and its top viewport edge reaches the portal height 6.
        // FallTriggers[2] sits 1 unit below the bottom edge.
        Assert.Equal(3f, scene.Camera.transform.localPosition.y, 3);
        Assert.True(scene.Camera.ViewportToWorldPoint(Vector3.up).y >= 6f);
        Assert.Equal(scene.Camera.ViewportToWorldPoint(Vector3.zero).y - 1f, scene.FallTriggers[2].position.y, 3);
        Assert.False(Shown("MainMenu"));
        Assert.True(Shown("HUD"));
        Assert.True(scene.Drawer.enabled);

        // Swiping back and then to 1 again must not build a second level, so the child count stays
        // the same.
        scene.StartSlider.value = 0.2f;
        scene.StartSlider.value = 1f;
        Host.Frame();
        Assert.Equal(levelObjects, scene.Level.childCount);
    }

    [Fact]
    public void DrawingAPlatformCutsItAtTheMaximumLengthAndCostsOne()
    {
        Load();
        StartGame();

        // A 6-unit stroke along y = 0 in 2-unit steps.
        Draw(new Vector2(-2f, 0f), new Vector2(0f, 0f), new Vector2(2f, 0f), new Vector2(4f, 0f));

        // The stroke is cut at a length of 5. Four points stay, but the last segment runs 1 unit
        // instead of 2: 2 + 2 + 1 = 5.
        Assert.Equal(4, scene.SolidLine.positionCount);
        float length = 0f;
        for (int i = 1; i < scene.SolidLine.positionCount; i++)
        {
            length += (scene.SolidLine.GetPosition(i) - scene.SolidLine.GetPosition(i - 1)).magnitude;
        }
        Assert.Equal(5f, length, 3);
        Assert.Equal(8, scene.DrawnPlatform.GetPath(0).Length);
        // A stroke costs one platform whatever its length, so the counter goes from 10 to 9.
        Assert.Equal("9", scene.Platforms.text);
    }

    [Fact]
    public void ShortStrokesCostNothingAndNoStrokeStartsWithoutPlatforms()
    {
        Load();
        StartGame();

        // A 0.5-unit stroke is too short to become a platform: no collider path is made and
        // nothing is charged.
        Draw(new Vector2(0f, 0f), new Vector2(0.5f, 0f));
        Assert.Equal("10", scene.Platforms.text);
        Assert.Null(scene.DrawnPlatform.GetPath(0));

        // With all 10 platforms spent, a stroke draws nothing and the counter stays at 0.
        CurrencyManager.DecrementCurrency("PLATFORMS", 10);
        Draw(new Vector2(-1f, 0f), new Vector2(0f, 0f), new Vector2(1f, 0f));
        Assert.Null(scene.DrawnPlatform.GetPath(0));
        Assert.Equal("0", scene.Platforms.text);
    }

    [Fact]
    public void SlimeLandingFromAboveFreezesThenBouncesAlongTheNormal()
    {
        Load();
        var body = scene.Slime.GetComponent<Rigidbody2D>();
        Sprite eyes = scene.Eyes.sprite;
        // Downward velocity makes the contact count as a landing from above.
        body.velocity = new Vector2(0f, -5f);

        // The contact normal (0.6, 0.8) has length 1. On landing the slime freezes with zero
        // velocity and zero gravity, and its eyes sprite changes.
        Host.Collide(scene.SlimeCollider, scene.StartPlatform, new Vector2(0.6f, 0.8f));
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.Equal(0f, body.gravityScale);
        Assert.NotEqual(eyes, scene.Eyes.sprite);
        Host.Run(0.2f);
        Assert.Equal(Vector2.zero, body.velocity);

        // The bounce fires between 0.2 s and 0.3 s. Velocity becomes 10 times the normal, (6, 8);
        // gravity goes back to 1 and the eyes sprite is restored.
        Host.Run(0.1f);
        Assert.Equal(new Vector2(6f, 8f), body.velocity);
        Assert.Equal(1f, body.gravityScale);
        Assert.Equal(eyes, scene.Eyes.sprite);
        Host.Run(0.5f);
        Assert.True(scene.Eyes.transform.localPosition.y > 0.05f);

        // A sideways normal with no downward speed gives no bounce, so velocity is still zero 0.3
        // s later.
        body.velocity = Vector2.zero;
        Host.Collide(scene.SlimeCollider, scene.StartPlatform, Vector2.right);
        Host.Run(0.3f);
        Assert.Equal(Vector2.zero, body.velocity);
    }

    [Fact]
    public void TouchingADiamondAddsOneOnceAndRemovesIt()
    {
        Load();
        StartGame();
        Diamond diamond = scene.Level.GetComponentInChildren<Diamond>();

        // Triggering twice still adds only one diamond.
        Host.Trigger(scene.SlimeCollider, diamond.GetComponent<Collider2D>());
        Host.Trigger(scene.SlimeCollider, diamond.GetComponent<Collider2D>());
        Assert.Equal("1", scene.Diamonds.text);
        // The diamond lasts at least 0.5 s and is destroyed by 0.6 s. Unity's == makes a destroyed
        // object equal null.
        Host.Run(0.5f);
        Assert.True(diamond != null);
        Host.Run(0.1f);
        Assert.True(diamond == null);
    }

    [Fact]
    public void ReachingThePortalLoadsTheNextLevelThroughTheTransition()
    {
        Load();
        StartGame();
        // Hue before finishing, to check the 0.1 shift per level.
        float hue = scene.Recolor.GlobalHue;
        Portal reached = EndPortal();

        ReachPortal();

        Assert.Equal(2, PlayerPrefs.GetInt("LEVEL_NUMBER"));
        float top = PlayerPrefs.GetFloat("LEVEL_END_Y");
        Assert.Equal(6f + 34f / 19f, top, 3);
        // Platforms are refilled to the whole part of the new end height plus 4. With top about
        // 7.79, (int)7.79 + 4 = 11.
        Assert.Equal((int)top + 4, PlayerPrefs.GetInt("PREMIUM_CURRENCY_PLATFORMS_VALUE"));
        Assert.Equal(hue + 0.1f, scene.Recolor.GlobalHue, 3);
        // The reached portal is moved under OldLevel, while the next level is built at once.
        Assert.Same(scene.OldLevel, reached.transform.parent);

        // By 1.1 s the old portal has shrunk to zero at the origin, the camera frames the new top,
        // and the slime is held still.
        Host.Run(1.1f);
        Assert.Equal(Vector3.zero, reached.transform.localScale);
        Assert.Equal(Vector3.zero, reached.transform.position);
        Assert.True(scene.Camera.ViewportToWorldPoint(Vector3.up).y >= top);
        Assert.Equal(Vector2.zero, scene.Slime.GetComponent<Rigidbody2D>().velocity);

        // 0.6 s later the slime is launched straight up at 5. After another 0.3 s the start portal
        // has shrunk to zero.
        Host.Run(0.6f);
        Assert.Equal(new Vector2(0f, 5f), scene.Slime.GetComponent<Rigidbody2D>().velocity);
        Host.Run(0.3f);
        Assert.Equal(Vector3.zero, scene.StartPortal.transform.localScale);
    }

    [Fact]
    public void AnAffordableSkinIsOfferedDuringTheTransitionUntilContinue()
    {
        Load();
        // One diamond makes Skins[1] affordable, so a skin is offered during the transition.
        CurrencyManager.IncrementCurrency("DIAMONDS", 1);
        StartGame();

        ReachPortal();
        Host.Run(1.2f);
        Assert.True(Shown("SkinPopup"));
        Assert.Same(scene.Skins[1], SkinIntersitial.Selected);
        // The popup stays and the slime stays still for another second, so the transition waits on
        // the player.
        Host.Run(1f);
        Assert.True(Shown("SkinPopup"));
        Assert.Equal(Vector2.zero, scene.Slime.GetComponent<Rigidbody2D>().velocity);

        // Continue resumes the transition: 0.6 s later the popup is gone and the slime launches as
        // usual.
        scene.SkinPopup.Continue();
        Host.Run(0.6f);
        Assert.False(Shown("SkinPopup"));
        Assert.Equal(new Vector2(0f, 5f), scene.Slime.GetComponent<Rigidbody2D>().velocity);
    }

    [Fact]
    public void FallingShowsThePopupAndContinueGivesFivePlatformsAfterTheVideo()
    {
        Load();
        StartGame();
        // Drawing first spends one platform and lets the test check that falling removes the drawn
        // platform.
        Draw(new Vector2(-1f, 0f), new Vector2(0f, 0f), new Vector2(1f, 0f));

        // Hitting the lower fall trigger stops time and opens the popup with variant 0, because a
        // video was cached during Load.
        Host.Trigger(scene.SlimeCollider, scene.FallTriggers[2].GetComponent<Collider2D>());
        Assert.Null(scene.DrawnPlatform.GetPath(0));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("PlatformPopup"));
        Assert.True(scene.DeathVariants.GetChild(0).gameObject.activeSelf);
        Assert.False(scene.DeathVariants.GetChild(1).gameObject.activeSelf);

        // Continue charges nothing at first, so the counter still reads 9. Two frames later it
        // adds 5, closes the popup, sets time scale back to 1 and launches the slime up at 20.
        scene.PlatformPopup.ContinueGame();
        Assert.Equal("9", scene.Platforms.text);
        Host.Frame();
        Host.Frame();
        Assert.Equal("14", scene.Platforms.text);
        Assert.False(Shown("PlatformPopup"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new Vector2(0f, 20f), scene.Slime.GetComponent<Rigidbody2D>().velocity);

        // For a second fall, destroying the popup before the frames pass leaves the count at 14,
        // so no reward is paid once the popup is gone.
        Host.Run(0.1f);
        Host.Trigger(scene.SlimeCollider, scene.FallTriggers[2].GetComponent<Collider2D>());
        scene.PlatformPopup.ContinueGame();
        UnityEngine.Object.Destroy(scene.PlatformPopup.gameObject);
        Host.Frame();
        Host.Frame();
        Assert.Equal("14", scene.Platforms.text);
    }

    [Fact]
    public void WithoutAReadyVideoThePopupShowsItsOtherVariantAndContinueRewardsAtOnce()
    {
        // Loads without the 0.2 s run, so no video is ready and the popup shows variant 1.
        scene = GameScene.Load();

        Host.Trigger(scene.SlimeCollider, scene.FallTriggers[0].GetComponent<Collider2D>());
        Assert.False(scene.DeathVariants.GetChild(0).gameObject.activeSelf);
        Assert.True(scene.DeathVariants.GetChild(1).gameObject.activeSelf);

        // Here Continue rewards at once: 10 + 5 = 15, read from CurrencyManager without stepping a
        // frame.
        scene.PlatformPopup.ContinueGame();
        Assert.Equal(15, CurrencyManager.GetCurrencyValue("PLATFORMS"));
        Assert.False(Shown("PlatformPopup"));
    }

    [Fact]
    public void StuckWithoutPlatformsShowsTheStuckObjectAndContinueRefillsWithoutThePopup()
    {
        Load();
        StartGame();

        // With no platforms left, the stuck object appears between 2.9 s and 3.1 s. Unlike the
        // fall popup, time keeps running.
        CurrencyManager.DecrementCurrency("PLATFORMS", 10);
        Host.Run(2.9f);
        Assert.False(scene.StuckObject.activeSelf);
        Host.Run(0.2f);
        Assert.True(scene.StuckObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // The same ContinueGame refills to 5 two frames later, hides the stuck object and never
        // opens the popup.
        scene.PlatformPopup.ContinueGame();
        Host.Frame();
        Host.Frame();
        Assert.Equal("5", scene.Platforms.text);
        Assert.False(scene.StuckObject.activeSelf);
        Assert.False(Shown("PlatformPopup"));
    }

    [Fact]
    public void ARefillStopsTheStuckCheck()
    {
        Load();
        // A refill after 1 s cancels the pending stuck check, so nothing shows by the 4 s mark.
        CurrencyManager.DecrementCurrency("PLATFORMS", 10);
        Host.Run(1f);
        CurrencyManager.IncrementCurrency("PLATFORMS", 1);
        Host.Run(3f);

        Assert.False(scene.StuckObject.activeSelf);

        // Second case: run out, save, restart the level from pause, then refill. The stuck object
        // must stay hidden here too.
        CurrencyManager.DecrementCurrency("PLATFORMS", 1);
        CurrencyManager.Save();
        Host.Run(1f);
        scene.Pause.StartPause();
        scene.Pause.RestartLevel();
        CurrencyManager.IncrementCurrency("PLATFORMS", 1);
        Host.Run(3f);
        Assert.False(scene.StuckObject.activeSelf);
    }

    [Fact]
    public void BuyingASkinNeedsEnoughDiamondsAndPutsItOnTheSlime()
    {
        Load();
        // 19 diamonds are refused and 22 are accepted leaving 2, so this skin costs 20.
        SkinObject gold = scene.Skins[2];
        scene.SkinButton.Initialize(gold);
        CurrencyManager.IncrementCurrency("DIAMONDS", 19);

        // A refused purchase spends nothing and keeps the green skin.
        scene.SkinButton.TrySelectSkin();
        Assert.False(gold.Purchased);
        Assert.Equal("19", scene.Diamonds.text);
        Assert.Equal("SkinGreen", scene.SlimeSprite.sprite.name);

        // The purchase saves SKINS_SkinGold = 1 and leaves 22 - 20 = 2 diamonds.
        CurrencyManager.IncrementCurrency("DIAMONDS", 3);
        scene.SkinButton.TrySelectSkin();
        Assert.True(gold.Purchased);
        Assert.Equal("SkinGold", scene.SlimeSprite.sprite.name);
        Assert.Equal(1, PlayerPrefs.GetInt("SKINS_SkinGold"));
        Assert.Equal(2, PlayerPrefs.GetInt("PREMIUM_CURRENCY_DIAMONDS_VALUE"));

        // Choosing the first skin, already owned, costs nothing, so diamonds stay at 2.
        scene.SkinButton.Initialize(scene.Skins[0]);
        scene.SkinButton.TrySelectSkin();
        Assert.Equal("SkinGreen", scene.SlimeSprite.sprite.name);
        Assert.Equal("2", scene.Diamonds.text);
    }

    [Fact]
    public void CurrencyRefusesToGoBelowZero()
    {
        Load();
        CurrencyManager.IncrementCurrency("DIAMONDS", 3);

        // A decrement larger than the balance is refused outright rather than clamped: 3 minus 5
        // leaves 3.
        CurrencyManager.DecrementCurrency("DIAMONDS", 5);

        Assert.Equal(3, CurrencyManager.GetCurrencyValue("DIAMONDS"));
    }

    [Fact]
    public void PauseRestartAndBackToMenu()
    {
        Load();
        StartGame();
        // A scale other than 1 checks that EndPause restores the previous scale, not a fixed 1.
        Time.timeScale = 0.5f;

        scene.Pause.StartPause();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("Pause"));
        scene.Pause.EndPause();
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(Shown("Pause"));

        // A restart clears diamonds gained in the run and rebuilds a level with the same number of
        // objects.
        CurrencyManager.IncrementCurrency("DIAMONDS", 4);
        scene.Pause.StartPause();
        scene.Pause.RestartLevel();
        Host.Frame();
        Assert.Equal("0", scene.Diamonds.text);
        Assert.Equal(1 + PlayerPrefs.GetInt("LEVEL_DIAMOND_COUNT"), scene.Level.childCount);
        Assert.False(Shown("Pause"));

        // Within 0.5 s LoadMenu empties the level, shows the menu, resets the camera to (0, 2,
        // -10) with size 5, rewinds the slider and turns drawing off.
        scene.Pause.LoadMenu();
        Host.Run(0.5f);
        Assert.Equal(0, scene.Level.childCount);
        Assert.True(Shown("MainMenu"));
        Assert.False(Shown("HUD"));
        Assert.Equal(new Vector3(0f, 2f, -10f), scene.Camera.transform.localPosition);
        Assert.Equal(5f, scene.Camera.orthographicSize);
        Assert.Equal(0f, scene.StartSlider.value);
        Assert.False(scene.Drawer.enabled);
    }

    [Fact]
    public void VolumeButtonMutesAndIsRemembered()
    {
        Load();
        Sprite on = scene.VolumeImage.sprite;

        // Muting sets volume 0 and swaps the sprite. The setting is saved: after Restart and Load
        // the volume is still 0, and toggling again gives 1.
        scene.Volume.ChangeVolume();
        Assert.Equal(0f, AudioListener.volume);
        Assert.NotEqual(on, scene.VolumeImage.sprite);

        Restart();
        Load();
        Assert.Equal(0f, AudioListener.volume);
        scene.Volume.ChangeVolume();
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void ImagesTakeTheGlobalHueKeepingSaturationValueAndAlpha()
    {
        Load();
        // The start hue is 0.55, and one ColorStep adds 0.1 to make 0.65. Saturation, value and
        // alpha 0.8 stay the same.
        Assert.Equal(0.55f, Hue(scene.Background.color), 3);
        Assert.Equal(0.8f, scene.Background.color.a, 3);
        float h, s, v;
        Color.RGBToHSV(scene.Background.color, out h, out s, out v);

        GlobalRecolor.ColorStep();

        Assert.Equal(0.65f, Hue(scene.Background.color), 3);
        float h2, s2, v2;
        Color.RGBToHSV(scene.Background.color, out h2, out s2, out v2);
        Assert.Equal(s, s2, 3);
        Assert.Equal(v, v2, 3);
        Assert.Equal(0.8f, scene.Background.color.a, 3);
    }

    [Fact]
    public void ASecondStartResumesLevelLayoutCurrenciesAndSkins()
    {
        Load();
        StartGame();
        // Finishing level 1 with one diamond offers Skins[1]. Buying it and continuing saves the
        // purchase.
        CurrencyManager.IncrementCurrency("DIAMONDS", 1);
        ReachPortal();
        Host.Run(1.2f);
        scene.SkinButton.TrySelectSkin();
        scene.SkinPopup.Continue();
        // Level 2's portal position is kept so the test can check the saved layout is restored,
        // not regenerated.
        Vector3 portal = EndPortal().transform.position;
        Host.Quit();

        Restart();
        Load();
        Assert.True(scene.Skins[1].Purchased);
        Assert.Equal("SkinRed", scene.SlimeSprite.sprite.name);
        StartGame();
        // The run resumes at level 2 with the same portal, diamonds at 0 and platforms at the
        // refill for that height.
        Assert.Equal("2", scene.LevelText.text);
        Assert.Equal(portal, EndPortal().transform.position);
        Assert.Equal("0", scene.Diamonds.text);
        Assert.Equal(((int)portal.y + 4).ToString(), scene.Platforms.text);
        CurrencyManager.IncrementCurrency("DIAMONDS", 1);
        ReachPortal();
        Host.Run(1.2f);
        // No skin popup this time, because Skins[1] is owned and one diamond buys nothing else.
        Assert.False(Shown("SkinPopup"));

        // Choosing green from the first button is also remembered across a restart.
        scene.SkinButtons[0].TrySelectSkin();
        Host.Quit();
        Restart();
        Load();
        Assert.Equal("SkinGreen", scene.SlimeSprite.sprite.name);
    }

    [Fact]
    public void GeneratedDiamondsAreRerolledAwayFromEachOther()
    {
        // At level 20 there are at least 9 diamonds, and every pair is at least 0.5 apart.
        PlayerPrefs.SetInt("LEVEL_NUMBER", 20);
        Load();
        StartGame();

        // The portal child gives null from GetComponent<Diamond> and is filtered out.
        Vector2[] diamonds = Enumerable.Range(0, scene.Level.childCount)
            .Select(i => scene.Level.GetChild(i).GetComponent<Diamond>()).Where(d => d != null)
            .Select(d => (Vector2)d.transform.position).ToArray();
        Assert.True(diamonds.Length >= 9);
        for (int i = 0; i < diamonds.Length; i++)
        {
            for (int j = i + 1; j < diamonds.Length; j++)
            {
                Assert.True((diamonds[i] - diamonds[j]).magnitude >= 0.5f);
            }
        }
    }

    [Fact]
    public void SettingsButtonsAreSetTogetherOrFlippedEach()
    {
        Load();

        // With no argument each button flips, from active/inactive to inactive/active; passing
        // true sets all of them active.
        scene.Settings.ChangeButtonsState();
        Assert.False(scene.SettingsButtons[0].activeSelf);
        Assert.True(scene.SettingsButtons[1].activeSelf);

        scene.Settings.ChangeButtonsState(true);
        Assert.True(scene.SettingsButtons.All(b => b.activeSelf));
    }

    [Fact]
    public void TapjoyBridgeIsInstalledOnceAndHearsSceneChanges()
    {
        // Loading twice installs the binding once. The scene hooks see Game loaded and active,
        // then Menu active and Game unloaded after LoadScene.
        Load();
        Restart();
        Load();

        Assert.Equal(1, ApiBindingAndroid.InstallCount);
        Assert.Equal("Game", UnityDependency.LoadedScene.Name);
        Assert.Equal("Game", UnityDependency.GetActiveScene().Name);
        Host.LoadScene("Menu");
        Assert.Equal("Menu", UnityDependency.ActiveScene.Name);
        Assert.Equal("Game", UnityDependency.UnloadedScene.Name);
    }

    [Fact]
    public void GameExamplePlaysASessionAndASecondRunResumes()
    {
        // Output captures printed text. Two runs with a Restart between them check that the second
        // session resumes at level 2.
        string[] lines = Output(() =>
        {
            GameExample.Run();
            Restart();
            GameExample.Run();
        }).Split('\n');

        Assert.Contains(lines, l => l.StartsWith("Diamond collected, gone: True | level 1, DIAMONDS 1"));
        Assert.Contains(lines, l => l.StartsWith("Continued after the video: popup shown False, time scale 1"));
        Assert.Contains(lines, l => l.StartsWith("Started") && l.Contains("| level 2"));
    }
}
