/*
 * Shows one named currency on the sibling Label and makes the object jump in scale each time the
 * value changes. It subscribes in Start and unsubscribes in OnDestroy through CurrencyManager.
 * Registering calls the listener at once with the current value, so the label is filled without a
 * separate first read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valtanix.UI;

[RequireComponent(typeof(Label))]
public class CurrencyCounter : MonoBehaviour
{
    [SerializeField]
    private string _currency;
    [SerializeField]
    private float _jumpSize = 1.3f;

    private Label _label;
    private Vector3 _startScale;
    private Coroutine _jumping;

    void Awake()
    {
        _label = GetComponent<Label>();
    }

    void Start()
    {
        PremiumCurrency.CurrencyManager.RegisterCurrencyValueListener(_currency, OnCurrencyUpdated);
    }

    void OnDestroy()
    {
        PremiumCurrency.CurrencyManager.DeregisterCurrencyValueListener(_currency, OnCurrencyUpdated);
    }

    private IEnumerator JumpingText()
    {
        _startScale = transform.localScale;
        transform.localScale *= _jumpSize;

        var endScale = transform.localScale;

        // i grows by four times the frame time, so the shrink back to the start scale lasts about
        // a quarter second at time scale 1.
        for(var i = 0f; i < 1; i += Time.deltaTime * 4)
        {
            transform.localScale = Vector3.Lerp(endScale, _startScale, i);
            yield return null;
        }

        transform.localScale = _startScale;
    }

    private void OnCurrencyUpdated(int value)
    {
        _label.text = value.ToString();

        // The text still updates while the object is inactive, but Unity cannot start a coroutine
        // on an inactive object, so the jump is skipped.
        if(!gameObject.activeInHierarchy)
        {
            return;
        }

        if(_jumping != null)
        {
            StopCoroutine(_jumping);
            transform.localScale = _startScale;
        }

        _jumping = StartCoroutine(JumpingText());
    }
}
