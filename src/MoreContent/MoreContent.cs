/*
 * Holds shared static registries: asset bundles keyed by name, unit bases, and secret unlocks
 * grouped by scene, plus logging that prints only in dev mode. HiddenWeapons.LoadAssets scans a
 * bundle's prefabs for a SecretUnlock component and splits each prefab's name on '#' into a scene
 * key and a new name. It then files the prefab under that scene. NumberofMoreContent is a
 * component that only carries an id and name set through Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using MoreContent;
using BepInEx;
using Landfall.TABS;
using TABSQM;
using UnityEngine.Networking;
using DM;
using ExtendedUI;
using Pathfinding;
using Landfall;
using System.Diagnostics;

namespace MoreContent
{
    public class NumberofMoreContent : MonoBehaviour
    {

        public int id;
        public string name;
        
        public void Init(int id,string name)
        {
            this.id = id;
            this.name = name;
        }
    }
    public static class MoreContentDatas
    {
        
        /// <summary>
        /// Filled by AddAssetBundle and read by GetAssetBundle, which returns null for an absent
        /// name instead of throwing.
        /// </summary>
        public static Dictionary<string, AssetBundle> bundlepools = new Dictionary<string, AssetBundle>();
        public static AssetBundle GetAssetBundle(string name)
        {
            if(name == null) return null;
            if (bundlepools.ContainsKey(name))
            {
                return bundlepools[name];
            }
            return null;
        }
        public static void AddAssetBundle(string name,AssetBundle bundle)
        {
            if(name == null) return;
            if(bundle == null) return;
            // A second bundle under an existing name is stored under that name plus '-', so
            // GetAssetBundle with the plain name still returns the first bundle.
            if (bundlepools.ContainsKey(name))
            {

                bundlepools.Add(name + "-", bundle);
                return;
            }
            bundlepools.Add(name , bundle);
        }
        public static class UnitBasesData
        {
            public static List<Unit> bases = new List<Unit>();
        }
        public static class HiddenWeapons
        {
            public static List<SecretUnlock> unlocks = new List<SecretUnlock>();
            public static List<string> scences = new List<string>();
            public static Dictionary<string, GameObject[]> secrets = new Dictionary<string, GameObject[]>();
            public static void LoadAssets(AssetBundle bundle)
            {
                MoreContentDatas.Tools.Debug.Log(bundle.name);
                MoreContentDatas.Tools.Debug.Log(bundle.LoadAllAssets<SecretUnlock>().Length);
                foreach (GameObject asset in bundle.LoadAllAssets<GameObject>())
                    if (asset.GetComponent<SecretUnlock>())
                    {
                        SecretUnlock su = asset.GetComponent<SecretUnlock>();
                        unlocks.Add(su);
                        MoreContentDatas.Tools.Debug.Log(su.gameObject.name);
                        // Example: a prefab named 'Scene#Sword' gives strs {'Scene','Sword'}, so
                        // it is renamed 'Sword' and listed under 'Scene'. Empty pieces are
                        // dropped, so the name needs two non-empty parts around '#'.
                        string[] strs = su.gameObject.name.Split(new string[] { "#" }, StringSplitOptions.RemoveEmptyEntries);
                        su.gameObject.name = strs[1];
                        if (scences.Contains(strs[0]) == false) scences.Add(strs[0]);
                        if (secrets.ContainsKey(strs[0]))
                        {
                            // Arrays cannot grow, so the stored array is copied to a list,
                            // extended and written back.
                            List<GameObject> go = secrets[strs[0]].ToList();
                            go.Add(su.gameObject);
                            secrets[strs[0]] = go.ToArray();
                        }
                        else
                        {
                            secrets.Add(strs[0], new GameObject[] { su.gameObject });
                        }
                    }
            }

        }
        /// <summary>
        /// Gates every Tools.Debug call; while false, nothing is logged.
        /// </summary>
        public static bool Dev_mode = false;
        public static class Tools
        {
            public static class Debug
            {
                public static void Log(object con)
                {
                    if (Dev_mode)
                        UnityEngine.Debug.Log(con);
                }
                public static void LogWarning(object con)
                {
                    if (Dev_mode)
                        UnityEngine.Debug.LogWarning(con);
                }
                public static void LogError(object con)
                {
                    if (Dev_mode)
                        UnityEngine.Debug.LogError(con);
                }
            }
        }
    }
}
