/*
 * Drives the plug-in through Host's steps and checks what it adds to the game's content lists,
 * asset loader, sound bank, localization, secret scenes, unit creator and melee hits. The engine
 * stub and the plug-in's static collections persist between tests. For that reason the
 * constructor, which xUnit runs before each test, destroys the live objects, drops sceneLoaded
 * handlers, clears those collections and sends console output into log, and parallel runs are
 * turned off.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using DM;
using Landfall.TABS;
using Landfall.TABS.UnitEditor;
using Localizer;
using MoreContent;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MoreContentTests
{
    readonly StringWriter log = new StringWriter();

    /// <summary>Each test starts from an empty world: tests share the engine's and the plug-in's static state.</summary>
    public MoreContentTests()
    {
        // Destroying a GameObject also destroys its children and components, which may come later
        // in this snapshot; destroying them again only marks them once more.
        foreach (var o in Resources.FindObjectsOfTypeAll<Object>()) Object.Destroy(o);
        // A field-like event keeps its handlers in a private field of the same name; clearing it
        // stops earlier tests' scene handlers from running.
        typeof(SceneManager).GetField("sceneLoaded", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        MoreContentDatas.bundlepools.Clear();
        MoreContentDatas.UnitBasesData.bases.Clear();
        MoreContentDatas.HiddenWeapons.unlocks.Clear();
        MoreContentDatas.HiddenWeapons.scences.Clear();
        MoreContentDatas.HiddenWeapons.secrets.Clear();
        ScenesManager.CellMono.texts = null;
        UManager.weapons.Clear();
        MoreContentDatas.Dev_mode = false;
        System.Console.SetOut(log);
    }

    static SaveLoaderService Load()
    {
        Host.BuildBundle();
        var save = Host.SetUpGame();
        Host.LoadPlugin();
        return save;
    }

    static LandfallContentDatabase Game => ContentDatabase.Instance().LandfallContentDatabase;

    static UnitEditorWeaponCell[] Cells => Resources.FindObjectsOfTypeAll<UnitEditorWeaponCell>();

    [Fact]
    public void PluginLoadsOnceTheGameServicesExist()
    {
        Host.BuildBundle();
        Host.LoadPlugin();
        // Before the game's database and services exist, the plug-in must not load its bundle,
        // whatever frames LoadPlugin ran; two frames after SetUpGame it has.
        Assert.Null(MoreContentDatas.GetAssetBundle("weapons"));

        Host.SetUpGame();
        Host.Frames(2);
        Assert.Equal(Host.BundleName, MoreContentDatas.GetAssetBundle("weapons").name);
        Assert.Contains("Loaded More Content Successfully", log.ToString());
    }

    [Fact]
    public void ContentIsRegisteredWithTheGameAndTheAssetLoader()
    {
        Load();
        // The expected numbering: weapons 0 and 1 in list order, the prop -2 and the unit base -1.
        Assert.Equal(new[] { 0, 1 }, Game.Weapons.Values.Select(w => w.GetComponent<NumberofMoreContent>().id));
        Assert.Equal(-2, Game.CharacterProps[new DatabaseID(3)].GetComponent<NumberofMoreContent>().id);
        Assert.Equal(-1, Game.UnitBases[new DatabaseID(4)].GetComponent<NumberofMoreContent>().id);
        Assert.Same(Game.UnitBases[new DatabaseID(4)], MoreContentDatas.UnitBasesData.bases.Single().gameObject);
        Assert.All(new[] { 1, 2, 3, 4 }, id => Assert.NotNull(ContentDatabase.Instance().AssetLoader.LoadAsset(new DatabaseID(id))));
        Assert.Contains("Workshop: refreshed Mods", log.ToString());
    }

    [Fact]
    public void RegistrationSkipsAGuidAlreadyInTheGame()
    {
        Host.BuildBundle();
        Host.SetUpGame();
        var own = new GameObject("Game's own blade");
        // The game already owns GUID 1, so the bundle's CRBZ Blade must be skipped. It stays out
        // of UManager.weapons, and the Hidden Spear becomes number 0.
        Game.Weapons.Add(new DatabaseID(1), own);
        Host.LoadPlugin();

        Assert.Same(own, Game.Weapons[new DatabaseID(1)]);
        Assert.Equal("Hidden Spear", UManager.weapons.Single().name);
        Assert.Equal(0, Game.Weapons[new DatabaseID(2)].GetComponent<NumberofMoreContent>().id);
    }

    [Fact]
    public void SoundBankCategoriesAreAppendedToTheGameBank()
    {
        var bundled = Host.BuildBundle().LoadAllAssets<SoundBank>().Single().Categories;
        Host.SetUpGame();
        var bank = ServiceLocator.GetService<SoundPlayer>().soundBank;
        var own = bank.Categories;
        Host.LoadPlugin();
        // The game's own categories come first, then the bundle's; the elements are compared by
        // reference.
        Assert.Equal(own.Concat(bundled), bank.Categories);
    }

    [Fact]
    public void TranslationColumnsGoToTheirLanguages()
    {
        Load();
        Assert.Equal("Sword", Localizer.Localizer.GetText("Sword", Language.English));
        Assert.Equal("剑", Localizer.Localizer.GetText("Sword", Language.ChineseSimplified));
        Assert.Equal("剣", Localizer.Localizer.GetText("Sword", Language.Japanese));
        Assert.Equal("Schwert", Localizer.Localizer.GetText("Sword", Language.German));
    }

    [Fact]
    public void FirstTranslationWinsAndEmptyEntriesAreDropped()
    {
        Host.SetUpGame();
        // The bundle under BundleName is replaced by one holding only a translation, with empty
        // entries at both ends and Axe given twice. Only the first Axe is kept, and no empty key
        // is added.
        AssetBundle.Build(Host.BundleName, new TextAsset("##Axe=斧#Axe=戦斧##") { name = "翻译" });
        Host.LoadPlugin();
        Assert.Equal("斧", Localizer.Localizer.GetText("Axe", Language.ChineseSimplified));
        Assert.Null(Localizer.Localizer.GetText("", Language.English));
    }

    [Fact]
    public void HiddenWeaponsAreRenamedAndListedByScene()
    {
        Load();
        Assert.Equal(new[] { Host.SecretScene }, MoreContentDatas.HiddenWeapons.scences);
        // The scene keeps the object itself, renamed to the part after '#'; it is the same
        // GameObject that holds the unlocks list's SecretUnlock.
        Assert.Equal("HiddenSpear", MoreContentDatas.HiddenWeapons.secrets[Host.SecretScene].Single().name);
        Assert.Same(MoreContentDatas.HiddenWeapons.unlocks.Single().gameObject, MoreContentDatas.HiddenWeapons.secrets[Host.SecretScene][0]);
    }

    [Fact]
    public void SecretsOfOneSceneAreGroupedUnderIt()
    {
        var bow = new GameObject("Arena#Bow");
        bow.AddComponent<SecretUnlock>();
        var club = new GameObject("Arena#Club");
        club.AddComponent<SecretUnlock>();
        // LoadAssets is called directly on a bundle built here. Both objects share one scene entry
        // and stay in bundle order.
        MoreContentDatas.HiddenWeapons.LoadAssets(AssetBundle.Build("secrets", bow, club));
        Assert.Equal(new[] { "Arena" }, MoreContentDatas.HiddenWeapons.scences);
        Assert.Equal(new[] { bow, club }, MoreContentDatas.HiddenWeapons.secrets["Arena"]);
    }

    [Fact]
    public void ListedSceneSpawnsItsSecretsUnderCore()
    {
        Load();
        // Core's only child is a copy of the listed object, not the object itself, and it keeps
        // the name and the SecretUnlock.
        var spawned = Host.LoadScene(Host.SecretScene).transform.Cast<Transform>().Single().gameObject;
        Assert.Equal("HiddenSpear", spawned.name);
        Assert.NotSame(MoreContentDatas.HiddenWeapons.secrets[Host.SecretScene][0], spawned);
        Assert.NotNull(spawned.GetComponent<SecretUnlock>());
    }

    [Fact]
    public void UnlistedSceneSpawnsNothing()
    {
        Load();
        Assert.Null(Host.LoadScene("Other_Level"));
    }

    [Fact]
    public void UnitCreatorGetsABaseForEachBundledUnit()
    {
        Load();
        var bases = Host.OpenUnitCreator().UnitBases;
        // The plug-in appends a base after the game's own. Its blueprint is a named copy whose
        // UnitBase is the registered unit object, and its icon is the unit's sprite.
        Assert.Equal(new[] { "Wobbler", "Knight" }, bases.Select(b => b.BaseDisplayName));
        Assert.Equal("MoreContent Custom:Knight", bases[1].UnitBaseBlueprint.name);
        Assert.Same(Game.UnitBases[new DatabaseID(4)], bases[1].UnitBaseBlueprint.UnitBase);
        Assert.Same(Game.UnitBases[new DatabaseID(4)].GetComponent<Unit>().Entity.SpriteIcon, bases[1].BaseIcon);
    }

    [Fact]
    public void SecretWeaponCellIsLockedUntilUnlocked()
    {
        Load();
        Host.OpenUnitCreator();
        var locked = Cells.Single(c => c.Item.Entity.UnlockKey == "HiddenSpear");
        Assert.Equal("Secret_Icon1", locked.weaponTypeIcon.sprite.name);
        // Locking disables the cell, its Button and its ScaleJiggleAnimation; the single other
        // cell, the CRBZ Blade's, must stay enabled.
        Assert.False(locked.enabled || locked.gameObject.GetComponent<Button>().enabled || locked.gameObject.GetComponent<ScaleJiggleAnimation>().enabled);
        Assert.True(Cells.Single(c => c != locked).enabled);
    }

    [Fact]
    public void UnlockedSecretCellStaysUsable()
    {
        // With the key already in the save before the creator opens, no cell is locked and no icon
        // is set.
        Load().UnlockedSecrets.Add("HiddenSpear");
        Host.OpenUnitCreator();
        Assert.All(Cells, c => Assert.True(c.enabled && c.gameObject.GetComponent<Button>().enabled && c.weaponTypeIcon.sprite == null));
    }

    [Fact]
    public void CrbzHitSpawnsSzThatRemovesItselfAfterFiveSeconds()
    {
        Load();
        Assert.Null(Game.Weapons[new DatabaseID(2)].GetComponent<BZSL>());
        var weapon = Object.Instantiate(Game.Weapons[new DatabaseID(1)]);
        weapon.transform.position = new Vector3(1, 2, 3);
        // The hit must remove the weapon at once and spawn SZ at its position under a holder
        // object. With one-second frames, SZ lasts past 4 s, but it and the holder are gone by 6
        // s.
        Host.Hit(weapon);

        var sz = Resources.FindObjectsOfTypeAll<SZ>().Single();
        var holder = sz.transform.parent.gameObject;
        Assert.Equal(new Vector3(1, 2, 3), sz.transform.position);
        Assert.False(weapon);
        Host.Frames(4, 1f);
        Assert.True(sz);
        Host.Frames(2, 1f);
        Assert.False(sz);
        Assert.False(holder);
    }

    [Fact]
    public void AssetBundlePoolKeepsRepeatedNamesApart()
    {
        var first = AssetBundle.Build("first");
        var second = AssetBundle.Build("second");
        // A null name or a null bundle is ignored. A repeated name is stored with '-' appended,
        // and an unknown or null name gives null.
        MoreContentDatas.AddAssetBundle(null, first);
        MoreContentDatas.AddAssetBundle("pool", null);
        Assert.Empty(MoreContentDatas.bundlepools);

        MoreContentDatas.AddAssetBundle("pool", first);
        MoreContentDatas.AddAssetBundle("pool", second);
        Assert.Same(first, MoreContentDatas.GetAssetBundle("pool"));
        Assert.Same(second, MoreContentDatas.GetAssetBundle("pool-"));
        Assert.Null(MoreContentDatas.GetAssetBundle("unknown"));
        Assert.Null(MoreContentDatas.GetAssetBundle(null));
    }

    [Fact]
    public void DevModeLogsOnlyWhenOn()
    {
        // With Dev_mode off, none of the three levels writes anything; with it on, LogError goes
        // through with the stub's "Error: " prefix.
        MoreContentDatas.Tools.Debug.Log("log");
        MoreContentDatas.Tools.Debug.LogWarning("warning");
        MoreContentDatas.Tools.Debug.LogError("error");
        Assert.Empty(log.ToString());

        MoreContentDatas.Dev_mode = true;
        MoreContentDatas.Tools.Debug.LogError("error");
        Assert.Equal("Error: error", log.ToString().Trim());
    }
}
