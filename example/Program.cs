// The host's part: what the editor, the game, Unity and BepInEx do around the plug-in, and no
// more. Host's steps are also what the tests call.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using DM;
using Landfall.TABS;
using Landfall.TABS.UnitEditor;
using Landfall.TABS.Workshop;
using Localizer;
using MoreContent;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The steps, shared by Main and MoreContentTests, leave their objects in the engine stub's static
/// lists, so each later step sees what an earlier one made.
/// </summary>
public static class Host
{
    public const string SecretScene = "Secret_Level";
    /// <summary>
    /// Read afresh from the embedded resource "more" of the plug-in's assembly. The stub's
    /// AssetBundle.LoadFromStream takes a stream's text as a bundle name, so building under this
    /// name is how the plug-in finds the bundle. Without that resource, the StreamReader
    /// constructor throws on the null stream.
    /// </summary>
    public static string BundleName => new StreamReader(typeof(UManager).Assembly.GetManifestResourceStream("more")).ReadToEnd().Trim();

    /// <summary>The editor's part: the plug-in's bundle, blank placeholders in place of art.</summary>
    public static AssetBundle BuildBundle()
    {
        var crbz = Item<WeaponItem>("CRBZ Blade", 1);
        // Only this weapon gets a TextMesh. The tests expect a hit with it to spawn SZ, and the
        // Hidden Spear to carry no BZSL.
        crbz.AddComponent<TextMesh>().text = "CRBZ";
        var hidden = Item<WeaponItem>("Hidden Spear", 2);
        // This key links three things: the secret object named after it, the save's
        // HasUnlockedSecret check and the unit creator's cell. The tests expect that cell to stay
        // locked until the save holds the key.
        hidden.GetComponent<WeaponItem>().Entity.UnlockKey = "HiddenSpear";
        var unit = new GameObject("Knight");
        unit.AddComponent<Unit>().Entity = new DatabaseEntity { Name = "Knight", GUID = new DatabaseID(4), SpriteIcon = new Sprite() };
        // Named scene#key. The tests expect the plug-in to list the part before '#' as a scene and
        // to rename the object to the part after it.
        var secret = new GameObject(SecretScene + "#HiddenSpear");
        secret.AddComponent<SecretUnlock>();
        // Build replaces any bundle already stored under BundleName. The translation has '#'
        // between entries and '=' between columns, which the tests read as English, Simplified
        // Chinese, Japanese and German in that order; Shield has only two columns.
        return AssetBundle.Build(BundleName, crbz, hidden, Item<PropItem>("Hat", 3), unit, new GameObject("SZ"),
            new SoundBank { Categories = new[] { new SoundBankCategory(), new SoundBankCategory() } },
            new TextAsset("Sword=剑=剣=Schwert#Shield=盾") { name = "翻译" }, secret);
    }

    static GameObject Item<T>(string name, int id) where T : CharacterItem
    {
        var item = new GameObject(name);
        item.AddComponent<T>().Entity = new DatabaseEntity { Name = name, GUID = new DatabaseID(id) };
        return item;
    }

    /// <summary>The game's part: its database, its services, the CustomWobbler blueprint and the secret icon.</summary>
    public static SaveLoaderService SetUpGame()
    {
        new ContentDatabase();
        var locator = new GameObject("ServiceLocator").AddComponent<ServiceLocator>();
        var save = new SaveLoaderService();
        // Keyed by the interface type, since the stub's locator stores each service under its type
        // argument; GetService<SaveLoaderService> would give null.
        locator.AddService<ISaveLoaderService>(save);
        locator.AddService(new SoundPlayer { soundBank = new SoundBank { Categories = new[] { new SoundBankCategory() } } });
        locator.AddService(new CustomContentLoaderModIO());
        // Kept only in the engine stub's live list, where SLMALoader.GetInstance looks blueprints
        // and sprites up by name.
        new UnitBlueprint { name = "CustomWobbler" };
        new Sprite { name = "Secret_Icon1" };
        return save;
    }

    /// <summary>BepInEx's part: each plug-in class on a manager object, then frames until the
    /// plug-in has made its ScenesManager, in the frame where it logs that it loaded.</summary>
    public static void LoadPlugin()
    {
        var manager = new GameObject("BepInEx_Manager");
        foreach (var type in typeof(UManager).Assembly.GetTypes().Where(t => t.IsDefined(typeof(BepInPlugin))))
        {
            var plugin = type.GetCustomAttribute<BepInPlugin>();
            Console.WriteLine("BepInEx: loading " + plugin.Name + " " + plugin.Version);
            manager.AddComponent(type);
        }
        // At most 100 frames of 0.1 s. If no ScenesManager appears, as when the game's services
        // are still missing, the loop ends without error.
        for (int i = 0; i < 100 && Resources.FindObjectsOfTypeAll<ScenesManager>().Length == 0; i++) Frames(1);
    }

    /// <summary>
    /// Each frame adds seconds to the stub's shared clock, so Frames(4, 1f) lets 4 s pass for
    /// delayed Destroy calls.
    /// </summary>
    public static void Frames(int count, float seconds = 0.1f)
    {
        for (int i = 0; i < count; i++) MonoBehaviour.RunFrame(seconds);
    }

    /// <summary>The unit creator: its editor with the game's own base, and a cell for each weapon in the game's list.</summary>
    public static UnitEditorManager OpenUnitCreator()
    {
        var editor = new GameObject("UnitEditor").AddComponent<UnitEditorManager>();
        editor.UnitBases = new[] { new UnitEditorManager.UnitBaseWrapper { BaseDisplayName = "Wobbler" } };
        // Select is lazy, so the cells are made at ToArray below, from the weapons listed at that
        // moment. Each cell gets the Button, ScaleJiggleAnimation and Image that locking a cell
        // disables or sets.
        var cells = ContentDatabase.Instance().LandfallContentDatabase.Weapons.Values.Select(weapon =>
        {
            var cell = new GameObject("Cell " + weapon.name);
            cell.AddComponent<Button>();
            cell.AddComponent<ScaleJiggleAnimation>();
            var weaponCell = cell.AddComponent<UnitEditorWeaponCell>();
            weaponCell.Item = weapon.GetComponent<WeaponItem>();
            weaponCell.weaponTypeIcon = cell.AddComponent<Image>();
            return cell;
        });
        // The editor is the first root. The stub raises sceneLoaded at once, and the three frames
        // after it let the plug-in's Start, Update and coroutines reach the editor and cells.
        SceneManager.LoadScene("UnitCreator_GamepadUI", cells.Prepend(editor.gameObject).ToArray());
        Frames(3);
        return editor;
    }

    public static GameObject LoadScene(string name)
    {
        SceneManager.LoadScene(name);
        // Returns the newest live object named Core, which the plug-in is expected to make for a
        // listed scene; the result is null when it made none, as for an unlisted scene.
        return Resources.FindObjectsOfTypeAll<GameObject>().LastOrDefault(g => g.name == "Core");
    }

    /// <summary>A melee hit: the game calls each add-effect of the weapon.</summary>
    public static void Hit(GameObject weapon) => weapon.GetComponent<MeleeWeaponAddEffect>().DoEffect(null, new Collision());
}

public static class Program
{
    public static void Main()
    {
        MoreContentDatas.Dev_mode = true;
        Host.BuildBundle();
        var save = Host.SetUpGame();
        Host.LoadPlugin();

        var game = ContentDatabase.Instance().LandfallContentDatabase;
        Console.WriteLine();
        // Throws if any entry lacks NumberofMoreContent. The tests expect the weapons to be
        // numbered 0 and 1, the prop -2 and the unit base -1.
        Console.WriteLine("Game weapons: " + string.Join(", ", game.Weapons.Values.Select(w => w.name + " #" + w.GetComponent<NumberofMoreContent>().id)));
        Console.WriteLine("Game props: " + string.Join(", ", game.CharacterProps.Values.Select(p => p.name + " #" + p.GetComponent<NumberofMoreContent>().id)));
        Console.WriteLine("Game unit bases: " + string.Join(", ", game.UnitBases.Values.Select(u => u.name + " #" + u.GetComponent<NumberofMoreContent>().id)));
        Console.WriteLine("Asset loader by GUID 3: " + ContentDatabase.Instance().AssetLoader.LoadAsset(new DatabaseID(3)));
        Console.WriteLine("Sound bank categories: " + ServiceLocator.GetService<SoundPlayer>().soundBank.Categories.Length);
        foreach (var language in new[] { Language.English, Language.ChineseSimplified, Language.Japanese, Language.German })
            Console.WriteLine("Sword in " + language + ": " + Localizer.Localizer.GetText("Sword", language));
        Console.WriteLine("Hidden weapons: " + string.Join(", ", MoreContentDatas.HiddenWeapons.secrets.Select(s => s.Key + " -> " + string.Join(", ", s.Value.Select(g => g.name)))));

        var editor = Host.OpenUnitCreator();
        Console.WriteLine("Unit creator bases: " + string.Join(", ", editor.UnitBases.Select(b => b.BaseDisplayName + (b.UnitBaseBlueprint ? " (" + b.UnitBaseBlueprint.name + ")" : ""))));
        foreach (var cell in Resources.FindObjectsOfTypeAll<UnitEditorWeaponCell>())
            Console.WriteLine(cell.gameObject.name + ": " + (cell.enabled ? "usable" : "locked, icon " + cell.weaponTypeIcon.sprite.name));
        Console.WriteLine("Secret unlocked in the save: " + save.HasUnlockedSecret("HiddenSpear"));

        var core = Host.LoadScene(Host.SecretScene);
        Console.WriteLine("Spawned under Core in " + Host.SecretScene + ": " + string.Join(", ", core.transform.Cast<Transform>().Select(t => t.gameObject.name)));

        var weapon = Object.Instantiate(game.Weapons[new DatabaseID(1)]);
        weapon.transform.position = new Vector3(1, 2, 3);
        Host.Hit(weapon);
        var sz = Resources.FindObjectsOfTypeAll<SZ>().Single();
        Console.WriteLine("Hit with " + weapon.name + ": SZ spawned at (" + sz.transform.position.x + ", " + sz.transform.position.y + ", " + sz.transform.position.z + "), weapon still there: " + (bool)weapon);
        // The tests expect SZ to last five seconds: still there after 4 s, gone after 6 s.
        Host.Frames(4, 1f);
        Console.WriteLine("After 4 s, SZ still there: " + (bool)sz);
        Host.Frames(2, 1f);
        Console.WriteLine("After 6 s, SZ still there: " + (bool)sz);
    }
}
