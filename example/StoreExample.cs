/*
 * Drives the whole flow from one thread. Every call into the store, the validator or the consent
 * binding is followed by Host frames before its outcome is read, and only the validation wait
 * sleeps between frames. ProductIds serves both as the list handed to the module and as the list
 * printed when the inventory arrives.
 */
using System;
using System.Threading;
using com.unity3d.player;
using com.valvitix.samsungstore;
using com.valvitix.webview;
using UnityEngine;
using ValtaRo.SDK.NativeStore;

/// <summary>
/// Starts Core and the Samsung store module over the stand-in store with two stocked products,
/// queries the inventory, tries a purchase (unpaid: it fails), sends a validation (refused) and
/// shows the consent page, printing each event.
/// </summary>
public static class StoreExample
{
    private static readonly string[] ProductIds = { "coins_100", "no_ads" };

    public static void Run()
    {
        Host.LoadScene("Store");
        Core.Initialize();
        StoreModuleProxy.Clear();
        StoreModuleProxy.Stock("coins_100", "$0.99", 0.99, "USD");
        StoreModuleProxy.Stock("no_ads", "$2.99", 2.99, "USD");

        var module = new SamsungStoreModule();
        module.RestorePurchasesSucceeded += () => Console.WriteLine("purchases restored");
        module.QueryInventorySucceeded += () =>
        {
            Console.WriteLine("inventory: " + module.GetProductCount() + " products");
            foreach (string id in ProductIds)
            {
                string price, amount, currency;
                module.TryGetPrice(id, out price);
                module.TryGetPriceAmount(id, out amount);
                module.TryGetCurrencyCode(id, out currency);
                Console.WriteLine("  " + id + ": " + price + " (" + amount + " " + currency + ")");
            }
        };
        module.PurchaseSucceeded += args => Console.WriteLine("purchase succeeded: " + args.ProductId);
        module.PurchaseFailed += id => Console.WriteLine("purchase failed: " + id);
        module.SetProductIds(ProductIds);
        module.Initialize();
        // At the default 1/60 s step, Run(0.1f) runs 6 frames, because its loop stops once t
        // passes 0.1 minus half a step.
        Host.Run(0.1f);
        Console.WriteLine("store initialized: " + module.IsInitialized);

        module.Purchase("coins_100");
        Host.Run(0.1f);
        Console.WriteLine("coins_100 purchased: " + module.IsPurchased("coins_100"));

        var validator = new SamsungStoreValidator();
        bool answered = false;
        validator.ValidatePurchaseSucceeded += args => { answered = true; Console.WriteLine("validation passed: " + args.ProductId); };
        validator.ValidatePurchaseFailed += args => { answered = true; Console.WriteLine("validation refused: " + args.ProductId); };
        validator.ValidatePurchase(new SamsungStoreModule.PurchaseArgs("coins_100") { PurchaseToken = "example-token" });
        // Waits at most 1500 passes of 10 ms, about 15 s of sleep, running a frame each pass.
        // Either validation handler sets answered and ends the wait; if neither fires, the example
        // goes on anyway.
        for (int i = 0; i < 1500 && !answered; i++)
        {
            Thread.Sleep(10);
            Host.Frame();
        }

        // The object must be named PMConsentManager, because the two UnitySendMessage calls below
        // find their target by that name.
        var consent = new GameObject("PMConsentManager").AddComponent<PMConsentManager>();
        consent.UserChooseConsentEvent += choice => Console.WriteLine("consent chosen: " + choice);
        consent.ConsentCloseEvent += () =>
        {
            PMConsentBinding.OnConsentClosed();
            Console.WriteLine("consent closed");
        };
        PMConsentBinding.Initialize();
        PMConsentBinding.ShowConsent("https://consent.example/page?v=1", 5f);
        Console.WriteLine("consent page shown: " + WebViewConsent.ShownUrl);
        // The device's web view answers through Unity's messages.
        UnityPlayer.UnitySendMessage("PMConsentManager", "UserChooseConsent", "accept-all");
        UnityPlayer.UnitySendMessage("PMConsentManager", "ConsentClose", string.Empty);
        Host.Frame();

        Host.Quit();
    }
}
