/*
 * Offers the player more drawable platforms after a fall or after running out. A fall pauses time
 * and shows the PlatformPopup with one of two variants, chosen by whether a video ad is available.
 * Continuing either plays the ad and rewards on success, or rewards at once. The reward adds five
 * PLATFORMS and, after a fall, restores the time scale and boosts the slime back up. A PLATFORMS
 * listener starts a delayed stuck check when the count reaches zero, and that check shows the
 * stuck object without pausing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valtanix.UI;

public class PlatformIntersitial : AutoInitMonoBehaviour
{
    private enum DeathType
    {
        Fallen,
        Stuck
    }

    /// <summary>
    /// Static so that the static PlayerFallen entry point can record the cause, and the saved time
    /// scale can be shared with the instance that later hides the window.
    /// </summary>
    private static DeathType _deathType { get; set; }
    private static float _timeScale { get; set; }

    [SerializeField]
    private Slime _player;
    [SerializeField]
    private GameObject _stuckObject;
    [SerializeField]
    private Transform _deathVariantParent;
    [SerializeField]
    private Transform _stuckVariantParent;
    [SerializeField]
    private float _stuckWaitTime = 3f;

    private Coroutine _stuckCheckingCoroutine;

    /// <summary>
    /// Static copy of the death variant parent for the static DisplayPopup. It is set in
    /// Initialize, so Initialize must run before the first PlayerFallen.
    /// </summary>
    private static Transform _staticDeathVariantParent;

    public override void Initialize()
    {
        if (_isInit)
        {
            return;
        }

        _staticDeathVariantParent = _deathVariantParent;
        _stuckObject.SetActive(false);
        // Registering calls OnValueChanged at once with the current count, so a count already at
        // zero starts the stuck check immediately.
        PremiumCurrency.CurrencyManager.RegisterCurrencyValueListener("PLATFORMS", OnValueChanged);
        base.Initialize();
    }

    void OnDestroy()
    {
        PremiumCurrency.CurrencyManager.DeregisterCurrencyValueListener("PLATFORMS", OnValueChanged);
        PluginManager.VideoWatchedWithSuccessEvent -= AdShown;
    }

    public static void PlayerFallen()
    {
        DisplayPopup(DeathType.Fallen);
    }

    public void ContinueGame()
    {
        if (PluginManager.IsAnyVideoAdAvaileable("VIDEO"))
        {
            PluginManager.ShowVideoForCoin("VIDEO");
            // The handler is added after ShowVideoForCoin is called, once even when an earlier ad
            // closed without success, and AdShown removes it, so it runs once per ad.
            PluginManager.VideoWatchedWithSuccessEvent -= AdShown;
            PluginManager.VideoWatchedWithSuccessEvent += AdShown;
        }
        else
        {
            ApplyReward();
        }
    }

    public void HideWindow()
    {
        // Restores the scale saved when the fall popup opened.
        Time.timeScale = _timeScale;
        UICommands.HideWindow("PlatformPopup");
    }

    public void AdShown(int points)
    {
        PluginManager.VideoWatchedWithSuccessEvent -= AdShown;
        ApplyReward();
    }

    private void ApplyReward()
    {
        _stuckObject.SetActive(false);
        PremiumCurrency.CurrencyManager.IncrementCurrency("PLATFORMS", 5);

        // A stuck player was never paused or shown the PlatformPopup, so hiding _stuckObject above
        // is the only UI change needed in that case.
        if (_deathType == DeathType.Fallen)
        {
            HideWindow();
            _player.BoostAfterDeath();
        }
    }

    private static void DisplayPopup(DeathType deathType)
    {
        _deathType = deathType;

        // The stuck case only records the cause. Time keeps running, and StuckChecking shows its
        // own variant.
        if(_deathType == DeathType.Stuck)
        {
            return;
        }

        // Saved before zeroing so that HideWindow can put it back.
        _timeScale = Time.timeScale;
        Time.timeScale = 0;

        ShowWindowVariant(_staticDeathVariantParent);
        UICommands.ShowWindow("PlatformPopup");
    }

    private static void ShowWindowVariant(Transform parent)
    {
        // Child 0 is the variant for an available video ad and child 1 is the fallback, so each
        // parent needs at least two children.
        var videoAvailable = PluginManager.IsAnyVideoAdAvaileable("VIDEO");

        parent.GetChild(0).gameObject.SetActive(videoAvailable);
        parent.GetChild(1).gameObject.SetActive(!videoAvailable);
    }

    private IEnumerator StuckChecking()
    {
        // Waits in scaled time, giving the player _stuckWaitTime seconds (3 by default) to gain
        // platforms before counting as stuck.
        yield return new WaitForSeconds(_stuckWaitTime);

        yield return null;

        DisplayPopup(DeathType.Stuck);
        ShowWindowVariant(_stuckVariantParent);
        
        _stuckObject.SetActive(true);
        _stuckCheckingCoroutine = null;
    }

    private void OnValueChanged(int value)
    {
        // Each change to zero or below starts a new check in place of one that is already running.
        if (value <= 0)
        {
            if (_stuckCheckingCoroutine != null)
            {
                StopCoroutine(_stuckCheckingCoroutine);
            }
            _stuckCheckingCoroutine = StartCoroutine(StuckChecking());
        }
        else if (_stuckCheckingCoroutine != null)
        {
            // A count that rises above zero before the wait ends cancels the pending check and
            // hides the stuck object.
            StopCoroutine(_stuckCheckingCoroutine);
            _stuckCheckingCoroutine = null;
            _stuckObject.SetActive(false);
        }
        else if(_stuckObject.activeInHierarchy)
        {
            // With no check pending, a positive count still clears a stuck object left by an
            // earlier check that finished.
            _stuckObject.SetActive(false);
        }
    }
}
