/*
 * Shop entry for one skin. It loads the skin's purchase state, shows its price and sprite, and
 * shows either a buy button or a select button. Selecting or buying goes through the skin; on
 * success the choice is stored under SELECTED_SKIN and applied to the player. On initialization
 * the stored choice is reapplied if it names this skin and the skin is owned.
 */
using UnityEngine;
using UnityEngine.UI;
using Valtanix.UI;

public class SkinButton : AutoInitMonoBehaviour
{
    [SerializeField]
    private SkinObject _skin;
    [SerializeField]
    private SkinSetter _playerSkin;
    [SerializeField]
    private GameObject _buyButton;
    [SerializeField]
    private GameObject _selectButton;
    [SerializeField]
    private Image _skinImage;
    [SerializeField]
    private Label _priceLabel;

    public override void Initialize()
    {
        if (_isInit)
        {
            return;
        }

        Initialize(_skin);
        base.Initialize();
    }

    public void OnEnable()
    {
        _buyButton.SetActive(!_skin.Purchased);
        _selectButton.SetActive(_skin.Purchased);
    }

    public void Initialize(SkinObject skin)
    {
        _skin = skin;

        // With no skin, the price, image and buttons keep whatever they showed before.
        if (_skin == null)
        {
            return;
        }

        _skin.Load();

        // The selected skin is stored as the sprite's name, which stays the same between runs.
        if (PlayerPrefs.GetString("SELECTED_SKIN", "") == _skin.SkinSprite.name && _skin.Purchased)
        {
            _playerSkin.UpdateSkin(_skin);
        }

        _priceLabel.text = _skin.Price.ToString();
        _skinImage.sprite = _skin.SkinSprite;
        _buyButton.SetActive(!_skin.Purchased);
        _selectButton.SetActive(_skin.Purchased);
    }

    public void TrySelectSkin()
    {
        // True when the skin is already owned or was just bought. A failed purchase changes
        // nothing here.
        if (_skin.TrySelectOrBuySkin())
        {
            PlayerPrefs.SetString("SELECTED_SKIN", _skin.SkinSprite.name);
            _playerSkin.UpdateSkin(_skin);
            _buyButton.SetActive(!_skin.Purchased);
            _selectButton.SetActive(_skin.Purchased);
        }
    }
}
