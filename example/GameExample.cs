using System;
using System.Linq;
using PremiumCurrency;
using UnityEngine;

/// <summary>
/// A short session of the game, with the example doing the engine's part: it loads the scene,
/// runs the frames, feeds the touches and tells the colliders what they hit, as Unity's physics
/// would, and prints what happens. A second run resumes the saved level.
/// </summary>
public static class GameExample
{
    private static GameScene scene;

    private static void Say(string what)
    {
        Console.WriteLine(what + " | level " + scene.LevelManager.LevelNumber + ", DIAMONDS " + scene.Diamonds.text + ", PLATFORMS " + scene.Platforms.text);
    }

    private static bool IsShown(string window)
    {
        return Resources.FindObjectsOfTypeAll<GameObject>().First(g => g.name == window).activeInHierarchy;
    }

    public static void Run()
    {
        scene = GameScene.Load();
        Host.Run(0.2f);
        Say("Started, main menu shown: " + IsShown("MainMenu") + ", video ready: " + PluginManager.IsAnyVideoAdAvaileable("VIDEO")
            + ", skin worn: " + scene.SlimeSprite.sprite.name);

        scene.StartSlider.value = 0.5f;
        scene.StartSlider.value = 1f;
        Host.Frame();
        Say("Slider swiped: HUD shown " + IsShown("HUD") + ", portal at " + scene.Level.GetComponentInChildren<Portal>().transform.position
            + ", " + scene.Level.childCount + " level objects, camera size " + scene.Camera.orthographicSize.ToString("F2"));

        DrawPlatform(new Vector2(-1.5f, -1f), new Vector2(1.5f, -1f));
        Say("Platform drawn with " + scene.SolidLine.positionCount + " points");

        scene.Slime.transform.position = new Vector3(0f, -0.9f, 0f);
        Host.Collide(scene.SlimeCollider, scene.DrawnPlatform, Vector2.up);
        Host.Run(0.3f);
        Say("Slime landed and bounced: velocity " + scene.Slime.GetComponent<Rigidbody2D>().velocity);

        Diamond diamond = scene.Level.GetComponentInChildren<Diamond>();
        Host.Trigger(scene.SlimeCollider, diamond.GetComponent<Collider2D>());
        Host.Run(0.6f);
        Say("Diamond collected, gone: " + (diamond == null));

        Host.Trigger(scene.SlimeCollider, scene.Level.GetComponentInChildren<Portal>().GetComponent<Collider2D>());
        Host.Run(1.2f);
        if (IsShown("SkinPopup"))
        {
            Say("Skin offered: " + SkinIntersitial.Selected.name + " for " + SkinIntersitial.Selected.Price);
            scene.SkinButton.TrySelectSkin();
            Say("Skin bought: " + scene.SlimeSprite.sprite.name);
            scene.SkinPopup.Continue();
        }
        Host.Run(1.2f);
        Say("Next level loaded: portal at " + scene.Level.GetComponentInChildren<Portal>().transform.position);

        Host.Trigger(scene.SlimeCollider, scene.FallTriggers[2].GetComponent<Collider2D>());
        Host.Frame();
        Say("Fallen: popup shown " + IsShown("PlatformPopup") + ", time scale " + Time.timeScale + ", video variant " + scene.DeathVariants.GetChild(0).gameObject.activeSelf);
        scene.PlatformPopup.ContinueGame();
        Host.Run(0.1f);
        Say("Continued after the video: popup shown " + IsShown("PlatformPopup") + ", time scale " + Time.timeScale);

        scene.Pause.StartPause();
        Say("Paused: time scale " + Time.timeScale);
        scene.Pause.EndPause();
        Say("Resumed: time scale " + Time.timeScale);

        scene.Volume.ChangeVolume();
        Say("Volume toggled: " + AudioListener.volume);

        Host.Quit();
        Say("Quit");
    }

    /// <summary>A finger that touches down at from, moves to to, and lifts.</summary>
    private static void DrawPlatform(Vector2 from, Vector2 to)
    {
        Host.SetTouch(TouchPhase.Began, scene.ScreenPoint(from));
        Host.Frame();
        for (int i = 1; i <= 3; i++)
        {
            Host.SetTouch(TouchPhase.Moved, scene.ScreenPoint(Vector2.Lerp(from, to, i / 3f)));
            Host.Frame();
        }
        Host.SetTouch(TouchPhase.Ended, scene.ScreenPoint(to));
        Host.Frame();
        Host.SetTouches();
    }
}
