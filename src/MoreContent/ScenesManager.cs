/*
 * Extends the gamepad unit creator and other scenes as they load. In the unit creator it appends
 * custom unit bases to the editor's base list and starts a coroutine that attaches a per-cell
 * component to weapon cells once more than one exists. That component fills a static list of
 * unlock names on its first Start, then each frame disables cells whose unlock key is listed but
 * not yet unlocked in the save data. For listed scenes it instantiates stored objects under a new
 * "Core" object.
 */
using FhpSLib.Unlockables;
using Landfall.TABS;
using Landfall.TABS.UnitEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MoreContent
{
    public class ScenesManager : MonoBehaviour
    {
        /// <summary>
        /// The handler is registered when the instance is constructed, before any Unity callback
        /// runs.
        /// </summary>
        public ScenesManager() => SceneManager.sceneLoaded += SceneLoaded;
        public void SceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            if(scene.name == "UnitCreator_GamepadUI")
            {
                StartCoroutine(Set());

                // Find relies on Unity's implicit bool conversion to pick the first root object
                // with a UnitEditorManager; if none exists the chained GetComponent throws.
                UnitEditorManager unitEditorManager = scene.GetRootGameObjects().ToList().Find(x => x.GetComponent<UnitEditorManager>()).GetComponent<UnitEditorManager>();
                // The array is copied to a list so bases can be added, then written back as a new
                // array.
                var bases = unitEditorManager.UnitBases.ToList();

                foreach(var unit in MoreContentDatas.UnitBasesData.bases)
                {
                    // Each blueprint's name is prefixed with "MoreContent Custom:" plus the base's
                    // entity name.
                    var blueprint = SLMATool.CreateUnit("MoreContent Custom:" + unit.Entity.Name, SLMALoader.SDic["blueprints"]["CustomWobbler"], null, null);
                    blueprint.UnitBase = unit.gameObject;
                    bases.Add(new UnitEditorManager.UnitBaseWrapper()
                    {
                        BaseDisplayName = unit.Entity.Name,
                        BaseIcon = unit.Entity.SpriteIcon,
                        UnitBaseBlueprint = blueprint,
                        UnitBaseRestriction = CharacterItem.UnitBaseRestrictions.none
                    });
                }
                unitEditorManager.UnitBases = bases.ToArray();
            }
            if (MoreContentDatas.HiddenWeapons.scences.Contains(scene.name))
            {
                var core = new GameObject("Core");
                foreach (var go in MoreContentDatas.HiddenWeapons.secrets[scene.name])
                {
                    Instantiate(go, core.transform);
                }
            }
            
        }
        public IEnumerator Set()
        {
            // FindObjectsOfTypeAll also returns inactive objects, so the wait ends once more than
            // one cell exists anywhere.
            yield return new WaitUntil(() => Resources.FindObjectsOfTypeAll<UnitEditorWeaponCell>().Length > 1);

            foreach (var cell in Resources.FindObjectsOfTypeAll<UnitEditorWeaponCell>())
            {
                cell.gameObject.AddComponent<CellMono>();
            }
        }

        public class CellMono : MonoBehaviour
        {
            /// <summary>
            /// Static, so every cell shares one list, and a null value marks it as not yet built.
            /// </summary>
            public static List<string> texts = null;
            public void Update()
            {
                // Save state is checked every frame, but the code only ever disables the cell.
                if (texts.Contains(gameObject.GetComponentInChildren<UnitEditorWeaponCell>().Item.Entity.UnlockKey) && !ServiceLocator.GetService<ISaveLoaderService>().HasUnlockedSecret(gameObject.GetComponentInChildren<UnitEditorWeaponCell>().Item.Entity.UnlockKey))
                {
                    // 锁了，但是不完全锁
                    gameObject.GetComponentInChildren<UnitEditorWeaponCell>().weaponTypeIcon.sprite = SLMALoader.SDic["sprites"]["Secret_Icon1"];
                    gameObject.GetComponentInChildren<Button>().enabled = false;
                    gameObject.GetComponentInChildren<ScaleJiggleAnimation>().enabled = false;
                    gameObject.GetComponentInChildren<UnitEditorWeaponCell>().enabled = false;
                }
            }
            public void Start()
            {
                // Unity runs Start before the first Update, so the list exists before any cell's
                // Update reads it.
                if (texts == null)
                {
                    texts = new List<string>();
                    foreach (var unlock in MoreContentDatas.HiddenWeapons.unlocks)
                    {
                        MoreContentDatas.Tools.Debug.LogWarning(unlock.gameObject.name);
                        texts.Add(unlock.gameObject.name);
                    }
                }
            }

        }


    }
}
