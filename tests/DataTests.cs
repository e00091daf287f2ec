/*
 * Tests the Valtanix data layer through DataManager instances built over hand-made container
 * configs, next to the shipped container that Core starts. Each test writes values, often calls
 * Restart, and then reads them back through a fresh DataManager over the same config, so a value
 * that comes back after Restart is one that storage kept. Host.Pause, Host.Quit, Host.Run and
 * Host.Frame drive the pause, quit and frame events that the saving modes react to. Several checks
 * also read PlayerPrefs keys directly to see exactly what was written. The provider subclasses and
 * converters at the top are plug-ins that single tests name by type name in their storing configs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Valtanix;
using Valtanix.Data;
using Valtanix.Data.Config;
using Valtanix.Utility;
using Xunit;

/// <summary>
/// Multiplies the stored int by ten. The cast unboxes Value and throws unless it holds an int, so
/// this suits int properties only.
/// </summary>
public class TimesTenConverter : ISmartPropertyConverter
{
    public ISmartProperty ConvertSmartProperty(ISmartProperty smartProperty)
    {
        return new SmartProperty<int> { Value = (int)smartProperty.Value * 10 };
    }
}

/// <summary>
/// Adds one to the stored int. Run after TimesTenConverter it turns a stored 5 into 51; run alone
/// it turns 5 into 6.
/// </summary>
public class PlusOneConverter : ISmartPropertyConverter
{
    public ISmartProperty ConvertSmartProperty(ISmartProperty smartProperty)
    {
        return new SmartProperty<int> { Value = (int)smartProperty.Value + 1 };
    }
}

/// <summary>An older storing setup on PlayerPrefs, with a key list of its own.</summary>
public class LegacyPrefsProvider : PlayerPrefsDataProvider
{
    /// <summary>
    /// A metadata key of its own keeps this provider's key list apart from that of a plain
    /// PlayerPrefsDataProvider, so setups in one history do not share one list.
    /// </summary>
    public override string GetMetadataKey()
    {
        return "legacy_meta_" + DataIdentifier;
    }
}

public class OlderPrefsProvider : PlayerPrefsDataProvider
{
    /// <summary>
    /// A third prefix lets HistoryIsWalkedNewestFirst store two competing values side by side.
    /// </summary>
    public override string GetMetadataKey()
    {
        return "older_meta_" + DataIdentifier;
    }
}

public class NeverReadyProvider : PlayerPrefsDataProvider
{
    /// <summary>
    /// Reports failure at once without touching storage, so a test can check that no write follows
    /// a failed start.
    /// </summary>
    public override void Initialize(Action<bool> callback)
    {
        callback(false);
    }
}

/// <summary>Tells of data that another instance of the app wrote, and counts the saves of one property.</summary>
public class WatchedPrefsProvider : PlayerPrefsDataProvider
{
    /// <summary>
    /// Every constructor call sets Instance, so it points at the newest instance. PropertySaves is
    /// static and never reset, so tests compare it before and after an action instead of against a
    /// fixed number.
    /// </summary>
    public static WatchedPrefsProvider Instance;
    public static int PropertySaves;
    private event Action dataUpdated;

    public WatchedPrefsProvider()
    {
        Instance = this;
    }

    /// <summary>
    /// Backing the overridden event with a private field lets RaiseDataUpdated fire it, because
    /// only the declaring class may invoke an event.
    /// </summary>
    public override event Action DataUpdated
    {
        add { dataUpdated += value; }
        remove { dataUpdated -= value; }
    }

    public void RaiseDataUpdated()
    {
        dataUpdated?.Invoke();
    }

    /// <summary>
    /// Counts every property save before doing the normal save, so the test sees saves caused by
    /// reloads as well as saves caused by assignments.
    /// </summary>
    public override void SaveProperty(string key, Action<bool> callback)
    {
        PropertySaves++;
        base.SaveProperty(key, callback);
    }
}

public class DataTests : EngineTest
{
    /// <summary>
    /// Formatter types go in by full name because DataStoringConfig holds them as strings.
    /// </summary>
    private const string DictionaryKind = "Valtanix.Data.DictionaryContainerFormatter";
    private const string StringKind = "Valtanix.Data.StringContainerToDictionaryProviderFormatter";

    /// <summary>
    /// The provider defaults to PlayerPrefsDataProvider and the format to Json; provider types are
    /// stored by FullName.
    /// </summary>
    private static DataStoringConfig Storing(string formatter, SerializationFormat format = SerializationFormat.Json, Type provider = null)
    {
        return new DataStoringConfig
        {
            providerTypeName = (provider ?? typeof(PlayerPrefsDataProvider)).FullName,
            formatterTypeName = formatter,
            serializationFormat = format
        };
    }

    /// <summary>
    /// Key and data identifier are both "test", which is why later checks read PlayerPrefs keys
    /// such as dict_formatter_meta_test and chunk_test_0. The tests pass older setups first and the
    /// current one last.
    /// </summary>
    private static DataContainerConfig Container(SavingMode mode, params DataStoringConfig[] history)
    {
        return new DataContainerConfig { key = "test", uniqueDataIdentifier = "test", savingMode = mode, storingConfigHistory = history.ToList() };
    }

    /// <summary>A DataManager over one container, beside the shipped one that Core starts and whose profiles it shares.</summary>
    private static DataManager Start(DataContainerConfig container, Action<DataManager> beforeInitialize = null)
    {
        // Core is started only once, so repeated Start calls in one test share the same profiles
        // and internal container.
        if (!Core.IsInitialized)
        {
            Core.Initialize();
        }
        var config = ScriptableObject.CreateInstance<DataConfig>();
        config.defaultDataContainerKey = container.key;
        config.internalContainerKey = "internal";
        config.dataContainers.Add(container);
        var data = new DataManager();
        // The hook runs before Initialize so that handlers such as DataFormatError are attached
        // before the container loads its stored data.
        beforeInitialize?.Invoke(data);
        data.Initialize(config);
        return data;
    }

    [Fact]
    public void StartMakesTheHostInitializesContainersAndStoresTheProfileList()
    {
        // Besides the flags, this checks that the profile list was written under coreDataProfiles
        // and that this key is listed under the internal container's metadata key.
        Core.Initialize();

        Assert.True(Core.IsInitialized);
        Assert.NotNull(GameObject.Find("Core").GetComponent<MonoBehaviourHost>());
        Assert.Equal(new[] { "main" }, Core.Data.Profiles.GetProfilesKeys());
        Assert.Contains("coreDataProfiles", PlayerPrefs.GetString("dict_formatter_meta_internal"));
        Assert.Contains("\"main\"", PlayerPrefs.GetString("coreDataProfiles"));
    }

    [Fact]
    public void AggresivePropertyIsWrittenAtOnceAndOutlivesTheProgram()
    {
        Core.Initialize();
        // An Aggresive property is written as soon as it is set, so neither restart below needs a
        // Save or a Quit.
        Core.Data.GetProperty<int>("coins", 0).Value = 7;

        Restart();
        Core.Initialize();
        var coins = Core.Data.GetProperty<int>("coins", 0);
        Assert.Equal(7, coins.Value);
        coins.Value = 8;

        Restart();
        Core.Initialize();
        Assert.Equal(8, Core.Data.GetProperty<int>("coins", 0).Value);
    }

    [Fact]
    public void LazyContainerWritesOnPauseAndQuitOnly()
    {
        var container = Container(SavingMode.Lazy, Storing(DictionaryKind));
        // Without a pause or a quit the value never reaches storage, so the next run sees the
        // default 0.
        Start(container).GetProperty<int>("coins", 0).Value = 7;
        Restart();
        var data = Start(container);
        Assert.Equal(0, data.GetProperty<int>("coins", 0).Value);

        data.GetProperty<int>("coins", 0).Value = 7;
        // Pausing alone writes the lazy container; Quit does the same for the 9 below.
        Host.Pause(true);
        Restart();
        data = Start(container);
        Assert.Equal(7, data.GetProperty<int>("coins", 0).Value);

        data.GetProperty<int>("coins", 0).Value = 9;
        Host.Quit();
        Restart();
        Assert.Equal(9, Start(container).GetProperty<int>("coins", 0).Value);
    }

    [Fact]
    public void ManualOnlyContainerWritesOnSaveOnly()
    {
        var container = Container(SavingMode.ManualOnly, Storing(StringKind));
        Start(container).GetProperty<int>("coins", 0).Value = 7;
        // Neither pause nor quit writes a ManualOnly container, so only the Save further down
        // persists 7.
        Host.Pause(true);
        Host.Quit();
        Restart();
        var data = Start(container);
        Assert.Equal(0, data.GetProperty<int>("coins", 0).Value);

        data.GetProperty<int>("coins", 0).Value = 7;
        data.Save("test");
        Restart();
        Assert.Equal(7, Start(container).GetProperty<int>("coins", 0).Value);
    }

    [Fact]
    public void BatchedSavesAreWrittenTogetherOnceTheDurationHasPassed()
    {
        var container = Container(SavingMode.ManualOnly, Storing(DictionaryKind));
        container.enableSaveBatching = true;
        container.saveBatchingDuration = 1f;
        var data = Start(container);
        // Reads what storage holds by starting a fresh DataManager over the same config on each
        // call.
        Func<string, int> stored = key => Start(container).GetProperty<int>(key, 0).Value;

        data.GetProperty<int>("a", 0).Value = 1;
        data.GetProperty<int>("b", 0).Value = 2;
        data.SaveProperty("a");
        // Timeline with saveBatchingDuration 1: a is queued at 0 s and b at 0.5 s, and nothing is
        // written yet. After 0.6 s more, 1.1 s in total, both are written together.
        Host.Run(0.5f);
        data.SaveProperty("b");
        Assert.Equal(0, stored("a"));

        Host.Run(0.6f);
        Assert.Equal(1, stored("a"));
        Assert.Equal(2, stored("b"));

        data.GetProperty<int>("a", 0).Value = 3;
        data.GetProperty<int>("b", 0).Value = 4;
        data.SaveProperty("a");
        // Save writes the whole container at once, including the pending batched save of a,
        // without waiting out the duration.
        data.Save("test");
        Assert.Equal(3, stored("a"));
        Assert.Equal(4, stored("b"));

        // The config object is shared, so this change makes the next Start serialize on a thread.
        container.serializeOnThread = true;
        data = Start(container);
        data.GetProperty<int>("a", 0).Value = 5;
        data.GetProperty<int>("b", 0).Value = 6;
        data.SaveProperty("a");
        Host.Frame(1.1f);
        Host.Frame();
        data.SaveProperty("b");
        // The threaded write lands later, so the loop sleeps and advances frames until b holds 6
        // or 200 tries have passed.
        for (int i = 0; i < 200 && !PlayerPrefs.GetString("b").Contains("\"value\":6"); i++)
        {
            System.Threading.Thread.Sleep(5);
            Host.Frame(0.1f);
        }
        Assert.Contains("\"value\":6", PlayerPrefs.GetString("b"));
    }

    [Fact]
    public void ProfilesKeepTheirOwnValues()
    {
        Core.Initialize();
        Core.Data.Profiles.CreateProfile("second");
        // The first profile created gets identifier a, while main has none.
        Assert.Equal("a", Core.Data.Profiles.GetProfile("second").dataIdentifier);
        var coins = Core.Data.GetProperty<int>("coins", 0);
        coins.Value = 3;

        Core.Data.SwitchProfile("second");
        coins.Value = 5;
        // Profile data lands under keys prefixed with the profile's identifier, here
        // a_chunk_default_0.
        Assert.Contains("\"value\":5", PlayerPrefs.GetString("a_chunk_default_0"));

        // After the switch the same SmartProperty object shows main's 3 again, so switching
        // reloads existing properties in place.
        Core.Data.SwitchProfile("main");
        Assert.Equal(3, coins.Value);

        Restart();
        Core.Initialize();
        Assert.Equal(new[] { "main", "second" }, Core.Data.Profiles.GetProfilesKeys());
    }

    [Fact]
    public void ProfilesOfADictionaryContainerKeepTheirOwnValues()
    {
        var container = Container(SavingMode.Aggresive, Storing(DictionaryKind));
        // Profile support is turned on in the current storing config, and the profiles themselves
        // come from Core, which Start shares.
        container.CurrentDataStoringConfig.enableProfileSupport = true;
        string corrupted = null;
        var data = Start(container, d => d.DataFormatError += key => corrupted = key);
        Core.Data.Profiles.CreateProfile("second");
        var coins = data.GetProperty<int>("coins", 0);
        coins.Value = 3;

        data.SwitchProfile("second");
        coins.Value = 5;
        Assert.Contains("\"value\":5", PlayerPrefs.GetString("a_coins"));
        data.SwitchProfile("main");
        Assert.Equal(3, coins.Value);
        data.SwitchProfile("second");
        Assert.Equal(5, coins.Value);
        // Switching back and forth must not be reported as damaged data.
        Assert.Null(corrupted);
    }

    [Fact]
    public void ProfileIdentifiersFollowEachOtherInOrder()
    {
        Core.Initialize();
        Core.Data.Profiles.CreateProfile("second");
        Core.Data.Profiles.CreateProfile("third");

        Assert.Null(Core.Data.Profiles.GetProfile("main").dataIdentifier);
        Assert.Equal("b", Core.Data.Profiles.GetProfile("third").dataIdentifier);
        // NextGuid turns z into za and turns zz into a string that sorts after zz ordinally, so
        // generated identifiers keep rising.
        Assert.Equal("za", SimpleGuid.NextGuid("z"));
        Assert.True(string.CompareOrdinal(SimpleGuid.NextGuid("zz"), "zz") > 0);
    }

    [Fact]
    public void ConvertersRunFromTheStoredVersionOn()
    {
        var container = Container(SavingMode.Aggresive, Storing(DictionaryKind));
        // First run: fresh has no converters configured and upgraded has one, so both hold 5 but
        // are stored at different versions.
        Start(container).GetProperty<int>("fresh", 5);
        container.propertiesConfigs.Add(new PropertyConfig { key = "upgraded", converters = { typeof(TimesTenConverter).FullName } });
        Start(container).GetProperty<int>("upgraded", 5);

        Restart();
        var converters = new[] { typeof(TimesTenConverter).FullName, typeof(PlusOneConverter).FullName }.ToList();
        container.propertiesConfigs[0].converters = converters;
        container.propertiesConfigs.Add(new PropertyConfig { key = "fresh", converters = converters });
        // Second run with both converters configured. Fresh runs both: 5 times 10 plus 1 gives 51.
        // Upgraded has already passed the first converter, so only plus one runs: 5 plus 1 gives
        // 6.
        var data = Start(container);

        Assert.Equal(51, data.GetProperty<int>("fresh").Value);
        Assert.Equal(6, data.GetProperty<int>("upgraded").Value);
    }

    [Fact]
    public void DataOfAnOlderStoringSetupIsLoadedAndWrittenUnderTheCurrentOne()
    {
        // The old setup differs from the current one in formatter, format and provider at once.
        var legacy = Storing(StringKind, SerializationFormat.Binary, typeof(LegacyPrefsProvider));
        var data = Start(Container(SavingMode.ManualOnly, legacy));
        data.GetProperty<int>("coins", 0).Value = 4;
        data.Save("test");

        Restart();
        // Loading through a history of old then current setup rewrites the data under the current
        // one, even in ManualOnly mode with no Save, because the next run with the current setup
        // alone still finds 4.
        Assert.Equal(4, Start(Container(SavingMode.ManualOnly, legacy, Storing(DictionaryKind))).GetProperty<int>("coins", 0).Value);
        Restart();
        Assert.Equal(4, Start(Container(SavingMode.ManualOnly, Storing(DictionaryKind))).GetProperty<int>("coins", 0).Value);
    }

    [Fact]
    public void HistoryIsWalkedNewestFirst()
    {
        var older = Storing(DictionaryKind, SerializationFormat.Json, typeof(OlderPrefsProvider));
        var legacy = Storing(StringKind, SerializationFormat.Binary, typeof(LegacyPrefsProvider));
        var data = Start(Container(SavingMode.ManualOnly, older));
        data.GetProperty<int>("coins", 0).Value = 1;
        data.Save("test");
        data = Start(Container(SavingMode.ManualOnly, legacy));
        data.GetProperty<int>("coins", 0).Value = 2;
        data.Save("test");

        Restart();
        // Older holds 1 and legacy holds 2. The entry nearer the end of the list wins, and the
        // unknown formatter name Gone.Formatter does not stop the load.
        Assert.Equal(2, Start(Container(SavingMode.ManualOnly, older, legacy, Storing("Gone.Formatter"), Storing(DictionaryKind))).GetProperty<int>("coins", 0).Value);
    }

    [Fact]
    public void DamagedDataMarksTheContainerCorruptedAndIsNeverOverwritten()
    {
        // Writes from outside a key list naming coins and a coins value that is not a property.
        PlayerPrefs.SetString("dict_formatter_meta_test", "coins");
        PlayerPrefs.SetString("coins", "not a property");
        string corrupted = null;

        var data = Start(Container(SavingMode.Aggresive, Storing(DictionaryKind)), d => d.DataFormatError += key => corrupted = key);
        data.GetProperty<int>("coins", 1).Value = 2;
        data.Save("test");
        Host.Quit();

        // The error names the container key, and the damaged value survives a set, a Save and a
        // Quit.
        Assert.Equal("test", corrupted);
        Assert.Equal("not a property", PlayerPrefs.GetString("coins"));

        Restart();
        PlayerPrefs.DeleteKey("dict_formatter_meta_test");
        data = Start(Container(SavingMode.Aggresive, Storing(StringKind)));
        data.GetProperty<int>("gems", 1).Value = 2;
        data.DeleteProperty("gems");
        // Damage written after the container has loaded is still respected: the next write leaves
        // the chunk as it is.
        PlayerPrefs.SetString("chunk_test_0", "not a container");
        data.GetProperty<int>("gems", 1).Value = 3;
        Assert.Equal("not a container", PlayerPrefs.GetString("chunk_test_0"));
    }

    [Fact]
    public void NothingIsSavedBeforeTheContainerIsInitialized()
    {
        var data = Start(Container(SavingMode.Aggresive, Storing(DictionaryKind, SerializationFormat.Json, typeof(NeverReadyProvider))));
        data.GetProperty<int>("coins", 0).Value = 2;
        data.Save("test");
        Host.Quit();

        // Set, Save and Quit all run after the provider has reported failure, yet coins is never
        // written.
        Assert.False(PlayerPrefs.HasKey("coins"));
    }

    [Fact]
    public void PropertiesBeingSetFromStorageAreNotSavedBack()
    {
        var data = Start(Container(SavingMode.Aggresive, Storing(DictionaryKind, SerializationFormat.Json, typeof(WatchedPrefsProvider))));
        var coins = data.GetProperty<int>("coins", 1);
        coins.Value = 2;
        // Edits the stored JSON behind the manager's back. The replace relies on compact JSON with
        // no space after the colon.
        PlayerPrefs.SetString("coins", PlayerPrefs.GetString("coins").Replace("\"value\":2", "\"value\":5"));
        int saves = WatchedPrefsProvider.PropertySaves;

        WatchedPrefsProvider.Instance.RaiseDataUpdated();

        // Reloading after DataUpdated changes the value without a property save, while a later
        // assignment saves once as usual.
        Assert.Equal(5, coins.Value);
        Assert.Equal(saves, WatchedPrefsProvider.PropertySaves);
        coins.Value = 6;
        Assert.Equal(saves + 1, WatchedPrefsProvider.PropertySaves);
    }

    /// <summary>
    /// The last case passes the provider's own type name where the other cases pass a formatter's.
    /// </summary>
    [Theory]
    [InlineData(DictionaryKind, SerializationFormat.Json)]
    [InlineData(DictionaryKind, SerializationFormat.Binary)]
    [InlineData(StringKind, SerializationFormat.Json)]
    [InlineData(StringKind, SerializationFormat.Binary)]
    [InlineData("Valtanix.Data.PlayerPrefsDataProvider", SerializationFormat.Json)]
    public void EachFormatAndContainerKindBringsAPropertyBack(string formatter, SerializationFormat format)
    {
        var container = Container(SavingMode.Aggresive, Storing(formatter, format));
        Start(container).GetProperty("names", new System.Collections.Generic.List<string>()).Value = new System.Collections.Generic.List<string> { "x", "y" };

        Restart();
        // A List<string> checks that a generic reference type round-trips, not only an int.
        Assert.Equal(new[] { "x", "y" }, Start(container).GetProperty<System.Collections.Generic.List<string>>("names").Value);
    }

    [Fact]
    public void DataStoredUnderAFormerTypeNameLoads()
    {
        PlayerPrefs.SetString("dict_formatter_meta_test", "coins");
        // The $type names here point at the assemblies Assembly-CSharp and ValtanixData, and
        // loading must still resolve them to the current types and give 42.
        PlayerPrefs.SetString("coins", "{\"$type\":\"Valtanix.Data.PropertyData, Assembly-CSharp\",\"property\":{\"$type\":" +
            "\"Valtanix.SmartProperty`1[[System.Int32, System.Private.CoreLib]], ValtanixData\",\"value\":42},\"version\":0}");

        Assert.Equal(42, Start(Container(SavingMode.Aggresive, Storing(DictionaryKind))).GetProperty<int>("coins", 0).Value);

        Restart();
        PlayerPrefs.SetString("dict_formatter_meta_internal", "coreDataProfiles");
        PlayerPrefs.SetString("coreDataProfiles", "{\"$type\":\"Valtanix.Data.PropertyData, Assembly-CSharp\",\"property\":{\"$type\":" +
            "\"Valtanix.SmartProperty`1[[System.Collections.Generic.List`1[[Valtanix.Data.Profile, Assembly-CSharp]], System.Private.CoreLib]], ValtanixData\"," +
            "\"value\":[{\"$type\":\"Valtanix.Data.Profile, Assembly-CSharp\",\"key\":\"main\",\"dataIdentifier\":null}," +
            "{\"$type\":\"Valtanix.Data.Profile, Assembly-CSharp\",\"key\":\"old\",\"dataIdentifier\":\"a\"}]},\"version\":0}");
        // The same holds for the internal container's profile list, which must also take a new
        // profile afterwards and store it.
        Core.Initialize();
        Assert.Equal(new[] { "main", "old" }, Core.Data.Profiles.GetProfilesKeys());
        Core.Data.Profiles.CreateProfile("third");
        Assert.Contains("\"third\"", PlayerPrefs.GetString("coreDataProfiles"));
    }

    [Theory]
    [InlineData(DictionaryKind, SavingMode.Aggresive)]
    [InlineData(DictionaryKind, SavingMode.ManualOnly)]
    [InlineData(StringKind, SavingMode.Aggresive)]
    [InlineData(StringKind, SavingMode.ManualOnly)]
    public void DeletedPropertiesAreGoneFromPropertiesAndStorage(string formatter, SavingMode mode)
    {
        var container = Container(mode, Storing(formatter));
        var data = Start(container);
        data.GetProperty<int>("a", 0).Value = 1;
        data.GetProperty<int>("b", 0).Value = 2;
        data.GetProperty<int>("c", 0).Value = 3;
        data.Save("test");

        data.DeleteProperty("a");
        // GetTemporaryProperty gives the default -1 for the deleted key.
        Assert.Equal(-1, data.GetTemporaryProperty("a", -1).Value);
        Host.Quit();
        Restart();
        data = Start(container);
        Assert.Equal(-1, data.GetProperty("a", -1).Value);
        Assert.Equal(2, data.GetProperty("b", -1).Value);

        data.DeleteProperty("b");
        data.GetProperty("c", -1).Value = 4;
        // Only c is saved, yet the earlier deletion of b also reaches storage, so the next run
        // misses b in both saving modes.
        data.SaveProperty("c");
        Restart();
        data = Start(container);
        Assert.Equal(-1, data.GetProperty("b", -1).Value);
        Assert.Equal(4, data.GetProperty("c", -1).Value);

        // DeleteAllProperties removes c from storage, while d, set afterwards, survives.
        data.DeleteAllProperties("test");
        data.GetProperty("d", 0).Value = 5;
        data.SaveProperty("d");
        Restart();
        data = Start(container);
        Assert.Equal(-1, data.GetProperty("c", -1).Value);
        Assert.Equal(5, data.GetProperty("d", -1).Value);
    }

    [Fact]
    public void SerializingOnAThreadAnswersOnTheMainThread()
    {
        var container = Container(SavingMode.Aggresive, Storing(StringKind));
        container.serializeOnThread = true;
        var data = Start(container);
        data.GetProperty<int>("coins", 0).Value = 6;
        System.Threading.Thread.Sleep(50);
        // 50 ms after the set nothing is written yet; the threaded result is applied only when a
        // frame runs on the main thread.
        Assert.DoesNotContain("\"value\":6", PlayerPrefs.GetString("chunk_test_0"));

        for (int i = 0; i < 200 && !PlayerPrefs.GetString("chunk_test_0").Contains("\"value\":6"); i++)
        {
            System.Threading.Thread.Sleep(5);
            Host.Frame();
        }

        Assert.Contains("\"value\":6", PlayerPrefs.GetString("chunk_test_0"));
    }

    [Fact]
    public void DataExampleCountsUpOverTwoRuns()
    {
        // Output captures what DataExample prints over two runs; the second run counts on from the
        // counter the first run stored.
        string output = Output(() =>
        {
            DataExample.Run();
            Restart();
            DataExample.Run();
        });

        Assert.Contains("counter saved: 1", output);
        Assert.Contains("counter saved: 2", output);
        Assert.Contains("profiles: main", output);
    }
}
