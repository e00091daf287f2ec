/*
 * Skin asset holding a sprite, a price and a splash color. Its purchased flag is stored in
 * PlayerPrefs under SKINS_ followed by the sprite name. Load restores that flag and counts any
 * skin priced zero or below as owned. Buying spends DIAMONDS and saves both the flag and the
 * currencies.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Skin", menuName = "Skin Scriptable Object")]
public class SkinObject : ScriptableObject
{
    private static readonly string PrefsKey = "SKINS_";

    [SerializeField]
    private Sprite _skinSprite;
    [SerializeField]
    private int _price;
    [SerializeField]
    private Color _splashColor;

    [SerializeField, PremiumCurrency.GreyOutField]
    private bool _purchased;

    public Sprite SkinSprite { get { return _skinSprite; }}
    public Color SplashColor { get { return _splashColor; }}
    public int Price { get { return _price; } }
    public bool Purchased { get { return _purchased; } }

    public void Load()
    {
        _purchased = PlayerPrefs.GetInt(PrefsKey + _skinSprite.name, 0) != 0;
        // A price of 0 makes the skin free, so it counts as owned even with no saved entry.
        _purchased |= (_price <= 0);
    }

    private void Save()
    {
        PlayerPrefs.SetInt(PrefsKey + _skinSprite.name, _purchased ? 1 : 0);
    }

    public bool TrySelectOrBuySkin()
    {
        if(_purchased)
        {
            return true;
        }

        if(PremiumCurrency.CurrencyManager.GetCurrencyValue("DIAMONDS") >= _price)
        {
            // The flag is saved before the diamonds are taken, and CurrencyManager.Save then
            // stores the lower balance.
            _purchased = true;
            Save();
            PremiumCurrency.CurrencyManager.DecrementCurrency("DIAMONDS", _price);
            PremiumCurrency.CurrencyManager.Save();
            return true;
        }

        return false;
    }
}
