/*
 * Loads an asset bundle embedded in this assembly as the manifest resource "more" and registers
 * each new weapon, prop and unit in it with the game's lookups. Each such object gets a
 * NumberofMoreContent marker and goes through Setthing. It is then keyed by its entity GUID in a
 * HelpLibrary map and, through reflection, in the asset loader's private non-streamable asset map.
 * Init then appends the bundle's sound categories to the live sound bank, refreshes mods, and
 * merges a translation text asset into the localizer's private table. Last, it loads hidden
 * weapons and creates a WeaponsCore object that hosts ScenesManager.
 */
using Landfall.TABS;
using Landfall.TABS.AI.Components;
using Localizer;
using ModIO.UI;
using MoreContent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using FhpSLib;
using static MoreContent.MoreContentDatas;
using DM;
using Landfall.TABS.Workshop;
using HarmonyLib;
using Debug = MoreContent.MoreContentDatas.Tools.Debug;

namespace MoreContent
{
    public static class UManager
    {
        public static string modname = "More Content";
        public static string modder = "BriveRa";
        private static string com;
        /// <summary>
        /// Holds weapons in registration order, and each weapon's index here is the number its
        /// marker receives. Props use -2 and units use -1, so only weapons have numbers of zero or
        /// more.
        /// </summary>
        public static List<GameObject> weapons = new List<GameObject>();
        /// <summary>
        /// Holds the '#'-separated entries of the most recently parsed translation asset.
        /// </summary>
        private static string[] translations;
        public static void EditBlueprint(UnitBlueprint unit, LandfallContentDatabase db)
        {

            return;
        }
        public static void EditClothes(GameObject cloth, CharacterItem item, PropItemData data, Unit unit, int index, LandfallContentDatabase db)
        {

            return;
        }
        public static void EditProjectiles(GameObject proj, ProjectileHit projhit, Unit unit, LandfallContentDatabase db)
        {

            return;
        }
        public static void EditCombatMoves(GameObject move, int index, Unit unit, LandfallContentDatabase db)
        {

            return;
        }
        public static void CodeAfterSpawn(Unit unit, LandfallContentDatabase db)
        {

            return;
        }
        public static void Init(LandfallContentDatabase db)
        {

            AssetBundle MainBM;
            using (var MainM = Assembly.GetExecutingAssembly().GetManifestResourceStream("more"))
            {
                MainBM = AssetBundle.LoadFromStream(MainM);
            }
            // Every later lookup uses the key "weapons", so this one bundle also supplies the
            // props, units, sounds, translations and hidden weapons.
            MoreContentDatas.AddAssetBundle("weapons", MainBM);
            // Logs every asset in the bundle, of any type, as a warning.
            foreach (UnityEngine.Object UO in GetAssetBundle("weapons").LoadAllAssets<UnityEngine.Object>()) Debug.LogWarning("load:" + UO);
            // The three checks below are independent, so an object that carries more than one of
            // these components is registered once for each.
            foreach (GameObject ABO in GetAssetBundle("weapons").LoadAllAssets<GameObject>())
            {

                #region 武器
                    // The guard checks only HelpLibrary's map. An object whose GUID is already
                    // there is skipped, so its Add is never reached.
                    if (ABO.GetComponent<WeaponItem>() && !HelpLibrary.m_weapons.ContainsKey(ABO.GetComponent<WeaponItem>().Entity.GUID))
                    {
                        GameObject item = ABO.gameObject;
                        weapons.Add(item);
                        Debug.LogError("Weapon:" + item.name);
                        // IndexOf runs after the Add, so it returns the weapon's position. For
                        // example, the third weapon registered gets 2.
                        item?.AddComponent<NumberofMoreContent>().Init(weapons.IndexOf(item), item.name);
                        Setthing(item?.GetComponent<NumberofMoreContent>());
                        var L1 = HelpLibrary.m_weapons;
                        // GetComponentInChildren checks the object itself first, so it finds the
                        // same WeaponItem whose GUID was tested above.
                        L1.Add(ABO.GetComponentInChildren<WeaponItem>().Entity.GUID, ABO.gameObject);
                        HelpLibrary.m_weapons = L1;
                        // GetValue hands back the loader's own dictionary instance, so the Add
                        // below changes the live map. The SetValue that follows stores that same
                        // instance back.
                        var da = (Dictionary<DatabaseID, UnityEngine.Object>)((typeof(DM.AssetLoader)).GetField("m_nonStreamableAssets", BindingFlags.Instance | BindingFlags.NonPublic)).GetValue(DM.ContentDatabase.Instance().AssetLoader);
                        da.Add(ABO.GetComponentInChildren<WeaponItem>().Entity.GUID, ABO.gameObject);
                        (typeof(DM.AssetLoader)).GetField("m_nonStreamableAssets", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(DM.ContentDatabase.Instance().AssetLoader, da);
                    }
                    #endregion
                #region 服饰
                    if (ABO.GetComponent<PropItem>() && !HelpLibrary.m_characterProps.ContainsKey(ABO.GetComponent<PropItem>().Entity.GUID))
                    {
                        GameObject item = ABO.gameObject;
                        Debug.LogError("Prop:" + item.name);
                        item.AddComponent<NumberofMoreContent>().Init(-2, item.name);
                        Setthing(item?.GetComponent<NumberofMoreContent>());
                        var L1 = HelpLibrary.m_characterProps;
                        L1.Add(ABO.GetComponentInChildren<PropItem>().Entity.GUID, ABO.gameObject);
                        HelpLibrary.m_characterProps = L1;
                        var da = (Dictionary<DatabaseID, UnityEngine.Object>)((typeof(DM.AssetLoader)).GetField("m_nonStreamableAssets", BindingFlags.Instance | BindingFlags.NonPublic)).GetValue(DM.ContentDatabase.Instance().AssetLoader);
                        da.Add(ABO.GetComponentInChildren<PropItem>().Entity.GUID, ABO.gameObject);
                        (typeof(DM.AssetLoader)).GetField("m_nonStreamableAssets", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(DM.ContentDatabase.Instance().AssetLoader, da);
                    }
                #endregion
                #region 单位
                    if (ABO.GetComponent<Unit>() && !HelpLibrary.m_unitBases.ContainsKey(ABO.GetComponent<Unit>().Entity.GUID))
                    {
                        GameObject item = ABO.gameObject;
                        // Units are also recorded in UnitBasesData.bases before they receive a
                        // marker.
                        UnitBasesData.bases.Add(ABO.GetComponent<Unit>());
                        item.AddComponent<NumberofMoreContent>().Init(-1, item.name);
                        Debug.LogError("Unit:" + item.name);
                        Setthing(item?.GetComponent<NumberofMoreContent>());
                        var L1 = HelpLibrary.m_unitBases;
                        L1.Add(ABO.GetComponentInChildren<Unit>().Entity.GUID, ABO.gameObject);
                        HelpLibrary.m_unitBases = L1;
                        var da = (Dictionary<DatabaseID, UnityEngine.Object>)((typeof(DM.AssetLoader)).GetField("m_nonStreamableAssets", BindingFlags.Instance | BindingFlags.NonPublic)).GetValue(DM.ContentDatabase.Instance().AssetLoader);
                        da.Add(ABO.GetComponentInChildren<Unit>().Entity.GUID, ABO.gameObject);
                        (typeof(DM.AssetLoader)).GetField("m_nonStreamableAssets", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(DM.ContentDatabase.Instance().AssetLoader, da);
                    }
                #endregion
            }
            #region 音效
            // Categories are appended with no duplicate check. The array is rebuilt through a list
            // because arrays cannot grow in place.
            foreach (SoundBank SoundBankObjects in GetAssetBundle("weapons").LoadAllAssets<SoundBank>())
            {
                SoundBank bank = ServiceLocator.GetService<SoundPlayer>().soundBank;
                List<SoundBankCategory> categories = bank.Categories.ToList();
                foreach (SoundBankCategory category in SoundBankObjects.Categories) categories.Add(category);
                bank.Categories = categories.ToArray();
            }
            #endregion
            // Mods are refreshed only after all bundle content has been registered.
            ServiceLocator.GetService<CustomContentLoaderModIO>().QuickRefresh(WorkshopContentType.Mods, null);
            // Maps a field's position in a translation entry to its language. Position 0 is
            // English, and 7 is Spanish.
            Dictionary<int, Language> La = new Dictionary<int, Language>();
            La.Add(0, Language.English);
            La.Add(1, Language.ChineseSimplified);
            La.Add(2, Language.Japanese);
            La.Add(3, Language.German);
            La.Add(4, Language.French);
            La.Add(5, Language.Russian);
            La.Add(6, Language.Hungarian);
            La.Add(7, Language.Spanish);

            TextAsset TA = GetAssetBundle("weapons").LoadAsset<TextAsset>("翻译");
            var dictionary = (Dictionary<Language, Dictionary<string, string>>)((typeof(Localizer.Localizer)).GetField("m_localization", BindingFlags.Static | BindingFlags.NonPublic)).GetValue(null);

            // Entries are split on '#' only, and nothing is trimmed. Any line breaks around the
            // separators therefore become part of the keys and texts.
            translations = TA.text.Split(new[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string text in translations)
            {
                // Field 0 is the key, and field j is stored under La[j]. For example, the entry
                // "Blade=A=B" maps Blade to Blade in English, to A in ChineseSimplified and to B
                // in Japanese. An entry with more than eight fields throws at La[8]. TryAdd leaves
                // any key the localizer already has unchanged.
                for (int j = 0; j < text.Split('=').Length; j++)
                {
                    Debug.LogWarning("add" + j.ToString() + ":" + text.Split('=')[0] + "  " + text.Split('=')[j]);
                    dictionary[La[j]].TryAdd(text.Split('=')[0], text.Split('=')[j]);
                }
            }
            (typeof(Localizer.Localizer)).GetField("m_localization", BindingFlags.Static | BindingFlags.NonPublic).SetValue(typeof(Localizer.Localizer), dictionary);
            #region 隐藏武器
            MoreContentDatas.HiddenWeapons.LoadAssets(GetAssetBundle("weapons"));
            #endregion
            #region 脚本挂载
            // The DontSave flag keeps this object out of any saved scene.
            GameObject WeaponsCore = new GameObject();
            WeaponsCore.name = "WeaponsCore";
            WeaponsCore.hideFlags = HideFlags.DontSave;
            WeaponsCore.AddComponent<ScenesManager>();
            #endregion
        }
        public static void EditWeapons(GameObject weapon, Team team, Unit unit, MeleeWeapon melee, RangeWeapon range, LandfallContentDatabase db)
        {
            return;
        }
        /// <summary>
        /// Adds BZSL only when the marked object has a TextMesh whose text is exactly "CRBZ". In
        /// every other case it does nothing.
        /// </summary>
        public static void Setthing(NumberofMoreContent number)
        {
            if (number.gameObject.GetComponent<TextMesh>() && number.gameObject.GetComponent<TextMesh>().text == "CRBZ") number.gameObject.AddComponent<BZSL>();
        }
    }
}
