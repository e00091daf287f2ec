/*
 * Applies a chosen skin's sprite and splash particle colour to this object, falling back to the
 * default skin's look for skins that are locked.
 */
using UnityEngine;

public class SkinSetter : MonoBehaviour
{
    [SerializeField]
    private SkinObject _defaultSkin;

    [SerializeField]
    private SpriteRenderer _spriteRenderer;

    [SerializeField]
    private ParticleSystem _splashParticles;


    public void UpdateSkin(SkinObject skin)
    {
        // A skin counts as usable when it is purchased or has a price of zero; for example, an
        // unpurchased skin priced 100 shows the default sprite.
        _spriteRenderer.sprite = skin.Purchased || skin.Price == 0 ? skin.SkinSprite : _defaultSkin.SkinSprite;

        _splashParticles.startColor = skin.Purchased || skin.Price == 0 ? skin.SplashColor : _defaultSkin.SplashColor;
    }
}
