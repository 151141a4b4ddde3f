/*
 * Starts the plugin's setup as a coroutine from Awake. The coroutine waits until a ServiceLocator
 * exists in the scene and a save loader service is registered, then initialises UManager with the
 * Landfall content database and applies every Harmony patch in the assembly.
 */
using System.Runtime.CompilerServices;
using BepInEx;
using BepInEx.Configuration;
using JalveviaSLib;
using HarmonyLib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using DM;
using Landfall.TABS;
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using Landfall.TABS.GameState;

namespace MoreContent
{
    [BepInPlugin("MoreContent", "jalvevia.cc.mc", "0.0.1")]
    internal class Loader : BaseUnityPlugin
    {
        //改良必填
        void Awake()
        {
            // The coroutine is looked up by its method name string, so renaming call without
            // changing this string stops setup from running.
            StartCoroutine("call");
        }
        //改良必填
        IEnumerator call()
        {
            Debug.Log("here");
            yield return new WaitUntil(() => FindObjectOfType<ServiceLocator>() != null);
            //保存服务完成加载
            yield return new WaitUntil(() => ServiceLocator.GetService<ISaveLoaderService>() != null);
            SLMALoader.GetInstance();
            LandfallContentDatabase ldb = ContentDatabase.Instance().LandfallContentDatabase;
            UManager.Init(ldb);
            new Harmony(UManager.modname).PatchAll();
            Debug.Log("Loaded " + UManager.modname + " Successfully");
            Debug.Log(UManager.modname + "is made by JalveviaStudio");
            Debug.Log(UManager.modder + "wished you a pleasant trip");
            yield break;
        }
    }
}
