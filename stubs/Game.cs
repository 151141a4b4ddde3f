// Stand-in for the game: only the types and members that src/ and example/ use. It holds the
// game's content lists, its services and its localization; it is not the game. A namespace that
// src/ only names in a using holds one internal Marker class.
using System;
using System.Collections.Generic;
using System.Linq;
using Landfall.TABS;
using UnityEngine;

namespace Landfall.TABS
{
    public readonly record struct DatabaseID(int Id);

    public class DatabaseEntity
    {
        public string Name;
        public DatabaseID GUID;
        public Sprite SpriteIcon;
        public string UnlockKey;
    }

    public class CharacterItem : MonoBehaviour
    {
        public enum UnitBaseRestrictions { none }
        public DatabaseEntity Entity;
    }

    public class WeaponItem : CharacterItem { }

    public class PropItem : CharacterItem { }

    public class PropItemData { }

    public class Unit : MonoBehaviour
    {
        public DatabaseEntity Entity;
    }

    public class UnitBlueprint : UnityEngine.Object
    {
        public GameObject UnitBase;
    }

    public class SecretUnlock : MonoBehaviour { }

    public class MeleeWeaponAddEffect : MonoBehaviour
    {
        public virtual void DoEffect(Transform hitTransform, Collision hit) { }
    }

    public class ProjectileHit : MonoBehaviour { }

    public class MeleeWeapon : MonoBehaviour { }

    public class RangeWeapon : MonoBehaviour { }

    public class Team { }

    public class ScaleJiggleAnimation : MonoBehaviour { }

    public class ServiceLocator : MonoBehaviour
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService<T>(T service) => services[typeof(T)] = service;
        public static T GetService<T>() where T : class =>
            FindObjectOfType<ServiceLocator>()?.services.GetValueOrDefault(typeof(T)) as T;
    }

    public interface ISaveLoaderService
    {
        bool HasUnlockedSecret(string key);
    }

    public class SaveLoaderService : ISaveLoaderService
    {
        public readonly HashSet<string> UnlockedSecrets = new HashSet<string>();
        public bool HasUnlockedSecret(string key) => UnlockedSecrets.Contains(key);
    }

    public class SoundPlayer
    {
        public SoundBank soundBank;
    }

    public class SoundBank : UnityEngine.Object
    {
        public SoundBankCategory[] Categories = new SoundBankCategory[0];
    }

    public class SoundBankCategory { }

    public class LandfallContentDatabase
    {
        public Dictionary<DatabaseID, GameObject> Weapons = new Dictionary<DatabaseID, GameObject>();
        public Dictionary<DatabaseID, GameObject> CharacterProps = new Dictionary<DatabaseID, GameObject>();
        public Dictionary<DatabaseID, GameObject> UnitBases = new Dictionary<DatabaseID, GameObject>();
    }
}

namespace Landfall.TABS.UnitEditor
{
    public class UnitEditorManager : MonoBehaviour
    {
        public class UnitBaseWrapper
        {
            public string BaseDisplayName;
            public Sprite BaseIcon;
            public UnitBlueprint UnitBaseBlueprint;
            public CharacterItem.UnitBaseRestrictions UnitBaseRestriction;
        }
        public UnitBaseWrapper[] UnitBases = new UnitBaseWrapper[0];
    }

    public class UnitEditorWeaponCell : MonoBehaviour
    {
        public CharacterItem Item;
        public UnityEngine.UI.Image weaponTypeIcon;
    }
}

namespace Landfall.TABS.Workshop
{
    public enum WorkshopContentType { Mods }

    public class CustomContentLoaderModIO
    {
        public void QuickRefresh(WorkshopContentType contentType, Action onDone)
        {
            UnityEngine.Debug.Log("Workshop: refreshed " + contentType);
            onDone?.Invoke();
        }
    }
}

namespace DM
{
    public class ContentDatabase
    {
        static ContentDatabase instance;
        public LandfallContentDatabase LandfallContentDatabase = new LandfallContentDatabase();
        public AssetLoader AssetLoader = new AssetLoader();

        /// <summary>The game makes its database at start; the newest one is the instance.</summary>
        public ContentDatabase() => instance = this;
        public static ContentDatabase Instance() => instance;
    }

    public class AssetLoader
    {
        Dictionary<DatabaseID, UnityEngine.Object> m_nonStreamableAssets = new Dictionary<DatabaseID, UnityEngine.Object>();

        public UnityEngine.Object LoadAsset(DatabaseID id) => m_nonStreamableAssets.GetValueOrDefault(id);
    }
}

namespace Localizer
{
    public enum Language { English, ChineseSimplified, Japanese, German, French, Russian, Hungarian, Spanish }

    public static class Localizer
    {
        static Dictionary<Language, Dictionary<string, string>> m_localization =
            Enum.GetValues<Language>().ToDictionary(l => l, l => new Dictionary<string, string>());

        public static string GetText(string key, Language language) => m_localization[language].GetValueOrDefault(key);
    }
}

namespace Landfall.TABS.GameState { class Marker { } }
namespace Landfall.TABS.AI.Components { class Marker { } }
namespace ModIO.UI { class Marker { } }
namespace TABSQM { class Marker { } }
namespace ExtendedUI { class Marker { } }
namespace Pathfinding { class Marker { } }
