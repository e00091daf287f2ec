/*
 * Tests the store module, the purchase validator and the consent and tags bindings against
 * StoreModuleProxy stock, a recording HttpMessageHandler and frame stepping. The constructor
 * stocks two products, wires every module event to add a line to events and registers the product
 * ids, so tests can check events and their order. Module callbacks show up on the next Host.Frame,
 * which is why a frame follows each call. Validation finishes asynchronously, so RunUntil polls
 * while stepping frames.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using com.unity3d.player;
using com.valvitix.samsungstore;
using com.valvitix.webview;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ValtaRo.SDK.NativeStore;
using Valtanix.Native;
using Xunit;

public class StoreTests : EngineTest
{
    /// <summary>The validation server's side: records each request and answers with the given reply.</summary>
    private sealed class ValidationServer : HttpMessageHandler
    {
        /// <summary>
        /// Request bodies in arrival order, locked because SendAsync can run concurrently.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        /// <summary>
        /// By default it throws HttpRequestException, so a server with no Reply acts as
        /// unreachable.
        /// </summary>
        public Func<HttpResponseMessage> Reply = () => throw new HttpRequestException("unreachable");

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // await is not allowed inside a lock, so the body is read before locking.
            string body = await request.Content.ReadAsStringAsync();
            lock (Requests)
            {
                Requests.Add(body);
            }
            return Reply();
        }
    }

    private readonly SamsungStoreModule module = new SamsungStoreModule();
    private readonly List<string> events = new List<string>();

    public StoreTests()
    {
        Core.Initialize();
        StoreModuleProxy.Clear();
        StoreModuleProxy.Stock("coins", "$0.99", 0.99, "USD");
        StoreModuleProxy.Stock("no_ads", "$2.00", 2, "USD");
        module.InitPurchasesFailed += () => events.Add("init failed");
        module.RestorePurchasesSucceeded += () => events.Add("restored");
        module.QueryInventorySucceeded += () => events.Add("inventory");
        module.PurchaseSucceeded += args => events.Add("purchased " + args.ProductId);
        module.PurchaseFailed += id => events.Add("purchase failed " + id);
        module.ConsumeSucceeded += args => events.Add("consumed " + args.ProductId);
        module.ConsumeFailed += id => events.Add("consume failed " + id);
        module.SetProductIds(new[] { "coins", "no_ads" });
    }

    private static bool RunUntil(Func<bool> done)
    {
        // At most 1000 polls of 5 ms plus a frame, about 5 s in all. The final check is returned
        // so the caller can assert on it.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Thread.Sleep(5);
            Host.Frame();
        }
        return done();
    }

    [Fact]
    public void InitializeQueriesPurchasesThenInventoryWithPrices()
    {
        module.Initialize();
        Host.Frame();

        Assert.True(module.IsInitialized);
        // Initialize restores purchases first and then queries inventory, in that order.
        Assert.Equal(new[] { "restored", "inventory" }, events);
        Assert.Equal(2, module.GetProductCount());
        string price, amount, currency;
        Assert.True(module.TryGetPrice("coins", out price));
        Assert.True(module.TryGetPriceAmount("coins", out amount));
        Assert.True(module.TryGetCurrencyCode("coins", out currency));
        Assert.Equal("$0.99 0.99 USD", price + " " + amount + " " + currency);
        Assert.False(module.TryGetPrice("unknown", out price));
    }

    [Fact]
    public void UnpaidPurchaseFailsAndAPaidOneSucceedsAndIsConsumed()
    {
        module.Initialize();
        Host.Frame();

        // An unpaid purchase fails; after Pay the same purchase succeeds and is recorded.
        module.Purchase("coins");
        Host.Frame();
        Assert.Contains("purchase failed coins", events);
        Assert.False(module.IsPurchased("coins"));

        StoreModuleProxy.Pay("coins");
        module.Purchase("coins");
        Host.Frame();
        Assert.Contains("purchased coins", events);
        Assert.True(module.IsPurchased("coins"));

        module.Consume("coins");
        Host.Frame();
        Assert.Contains("consumed coins", events);
        // A second consume fails, so each payment can be consumed only once.
        module.Consume("coins");
        Host.Frame();
        Assert.Contains("consume failed coins", events);
    }

    [Fact]
    public void RestoreKeepsEachPurchaseByTokenAndNonconsumablesSurviveARefresh()
    {
        // no_ads is marked nonconsumable before Initialize. Two payments for coins restore as two
        // purchases, one per token, followed by restored.
        module.SetNonconsumables(new[] { "no_ads" });
        StoreModuleProxy.Pay("coins");
        StoreModuleProxy.Pay("coins");
        module.Initialize();
        Host.Frame();
        events.Clear();

        module.RestorePurchases();
        Host.Frame();
        Assert.Equal(new[] { "purchased coins", "purchased coins", "restored" }, events);

        // ConsumeAll consumes both coin purchases, and no_ads stays nonconsumable.
        module.ConsumeAll();
        Host.Frame();
        Assert.Equal(2, events.FindAll(e => e == "consumed coins").Count);
        Assert.False(module.IsConsumable("no_ads"));
        Assert.True(module.IsConsumable("coins"));
    }

    [Fact]
    public void PriceAmountHasTwoDecimals()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Invariant culture gives a dot separator, so 2 becomes 2.00. The caller's culture is put
        // back in finally.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            module.Initialize();
            Host.Frame();
            string amount;
            module.TryGetPriceAmount("no_ads", out amount);
            Assert.Equal("2.00", amount);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ValidationPostsThePayloadRetriesOnceWhenUnreachableThenFails()
    {
        var server = new ValidationServer();
        Host.HttpHandler = server;
        var validator = new SamsungStoreValidator();
        string failed = null;
        validator.ValidatePurchaseFailed += args => failed = args.ProductId;

        // Reply keeps its default, so every attempt fails to connect.
        validator.ValidatePurchase(new SamsungStoreModule.PurchaseArgs("coins") { PurchaseToken = "t1", PriceAmount = 0.99, CurrencyCode = "USD", VerifyUrl = "https://verify.example" });

        Assert.True(RunUntil(() => failed != null));
        Assert.Equal("coins", failed);
        // Two requests mean exactly one retry. Each request carries a new 20-character salt, and
        // base_cost joins the product id and the price with a colon.
        Assert.Equal(2, server.Requests.Count);
        JObject payload = JObject.Parse(server.Requests[0]);
        Assert.Equal("coins", (string)payload["productID"]);
        Assert.Equal("t1", (string)payload["purchaseID"]);
        Assert.Equal("coins:0.99", (string)payload["base_cost"]);
        Assert.Equal("USD", (string)payload["currency"]);
        Assert.Equal("https://verify.example", (string)payload["verifyURL"]);
        Assert.Equal(20, ((string)payload["salt"]).Length);
        Assert.True(payload.ContainsKey("configID") && payload.ContainsKey("country"));
        Assert.NotEqual((string)payload["salt"], (string)JObject.Parse(server.Requests[1])["salt"]);
    }

    [Theory]
    [InlineData(100)]
    [InlineData(300)]
    public void AnsweredValidationIsNotRetriedAndFailsWithoutAShippedKey(int responseLength)
    {
        // Whatever the body length, the server answers, so only one request is sent.
        var server = new ValidationServer { Reply = () => new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(new byte[responseLength]) } };
        Host.HttpHandler = server;
        var validator = new SamsungStoreValidator();
        bool passed = false, failed = false;
        validator.ValidatePurchaseSucceeded += args => passed = true;
        validator.ValidatePurchaseFailed += args => failed = true;

        validator.ValidatePurchase(new SamsungStoreModule.PurchaseArgs("coins"));

        Assert.True(RunUntil(() => failed));
        // The extra 0.2 s shows that no success arrives after the failure.
        Host.Run(0.2f);
        Assert.False(passed);
        Assert.Single(server.Requests);
    }

    [Fact]
    public void ConsentOpensOnceUntilClosedAndManagerRaisesItsEvents()
    {
        int shown = WebViewConsent.ShowCount;
        var manager = new GameObject("PMConsentManager").AddComponent<PMConsentManager>();
        var raised = new List<string>();
        manager.ConsentCloseEvent += () => raised.Add("closed");
        manager.ConsentLoadFailEvent += () => raised.Add("load failed");
        manager.UserChooseConsentEvent += choice => raised.Add("chose " + choice);
        PMConsentBinding.Initialize();

        PMConsentBinding.ShowConsent("https://consent.example/?v=1", 3f);
        // A second show while the first is open is ignored. The shown URL is the first one with
        // language, device type, screen size and OS appended.
        PMConsentBinding.ShowConsent("https://consent.example/?v=2", 3f);
        Assert.Equal(shown + 1, WebViewConsent.ShowCount);
        Assert.Equal("https://consent.example/?v=1&lang=English&device=phone&width=1080&height=1920&os=Android", WebViewConsent.ShownUrl);

        // These messages are queued and raised on the next frame, in the order sent.
        UnityPlayer.UnitySendMessage("PMConsentManager", "UserChooseConsent", "all");
        UnityPlayer.UnitySendMessage("PMConsentManager", "LoadConsentFail", "");
        UnityPlayer.UnitySendMessage("PMConsentManager", "ConsentClose", "");
        Assert.Empty(raised);
        Host.Frame();
        Assert.Equal(new[] { "chose all", "load failed", "closed" }, raised);

        // After OnConsentClosed, showing consent is allowed again.
        PMConsentBinding.OnConsentClosed();
        PMConsentBinding.ShowConsent("https://consent.example/?v=3", 3f);
        Assert.Equal(shown + 2, WebViewConsent.ShowCount);
    }

    [Fact]
    public void TagManagersRaiseTheirEventsAndOldSystemsOpenWebViewsOutside()
    {
        var tagsObject = new GameObject("Tags");
        var tags = tagsObject.AddComponent<PMTagsManager>();
        var webTags = tagsObject.AddComponent<PMWKTagsManager>();
        var raised = new List<string>();
        tags.PMTagsLoadSuccesEvent += p => raised.Add("loaded " + p);
        tags.PMTagsLoadFailEvent += p => raised.Add("failed " + p);
        tags.PMTagsDisplayDidSucceddEvent += p => raised.Add("shown " + p);
        webTags.PMWKTagsLoadSuccesEvent += p => raised.Add("wk loaded " + p);
        webTags.PMWKTagsLoadFailEvent += p => raised.Add("wk failed " + p);
        webTags.PMWKTagsDisplayDidSucceedEvent += p => raised.Add("wk shown " + p);

        // Both managers share one object, so SendMessage reaches both and each raises its own
        // event.
        tagsObject.SendMessage("TagLoadDidSucceed", "menu");
        tagsObject.SendMessage("LoadTagDidFail", "menu");
        tags.TagDisplayDidSuccedd("menu");
        webTags.TagDisplayDidSucceed("menu");
        Assert.Equal(new[] { "loaded menu", "wk loaded menu", "failed menu", "wk failed menu", "shown menu", "wk shown menu" }, raised);

        string system = SystemInfo.operatingSystem;
        try
        {
            // With the older OS string LoadWebView opens the URL outside the app; with the newer
            // one it does not, so only the first URL is opened.
            SystemInfo.operatingSystem = "Android OS 8.1.0 / API-27";
            PMWKTagsBinding.LoadWebView("https://tags.example/old");
            SystemInfo.operatingSystem = "Android OS 12 / API-31";
            PMWKTagsBinding.LoadWebView("https://tags.example/new");
        }
        finally
        {
            SystemInfo.operatingSystem = system;
        }
        Assert.Equal(new[] { "https://tags.example/old" }, Host.OpenedUrls);
        // The manager events do not make the binding report the tag as ready.
        Assert.False(PMTagsBinding.IsTagReady("menu"));
    }

    [Fact]
    public void StoreExamplePrintsEachEvent()
    {
        // The default reply makes the example's validation fail, so the refusal line is printed.
        Host.HttpHandler = new ValidationServer();
        string text = Output(StoreExample.Run);

        Assert.Contains("inventory: 2 products", text);
        Assert.Contains("purchase failed: coins_100", text);
        Assert.Contains("validation refused: coins_100", text);
        Assert.Contains("consent page shown: https://consent.example/page?v=1&lang=English", text);
        Assert.Contains("consent closed", text);
    }
}
