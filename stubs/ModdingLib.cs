// Stand-in for the modding library (FhpSLib, SLMA): HelpLibrary reads and writes the game's own
// content lists, SLMALoader names the game's live blueprints and sprites, and SLMATool copies a
// blueprint. SLMALoader and SLMATool stand in the global namespace, where src/ finds them. A
// namespace that src/ only names in a using holds one internal Marker class.
using System.Collections.Generic;
using System.Linq;
using DM;
using Landfall.TABS;
using UnityEngine;

namespace FhpSLib
{
    public static class HelpLibrary
    {
        static LandfallContentDatabase Game => ContentDatabase.Instance().LandfallContentDatabase;

        public static Dictionary<DatabaseID, GameObject> m_weapons { get => Game.Weapons; set => Game.Weapons = value; }
        public static Dictionary<DatabaseID, GameObject> m_characterProps { get => Game.CharacterProps; set => Game.CharacterProps = value; }
        public static Dictionary<DatabaseID, GameObject> m_unitBases { get => Game.UnitBases; set => Game.UnitBases = value; }
    }
}

namespace FhpSLib.Unlockables { class Marker { } }

namespace JalveviaSLib { class Marker { } }

public class SLMALoader
{
    static SLMALoader instance;
    public static Dictionary<string, Dictionary<string, dynamic>> SDic = new Dictionary<string, Dictionary<string, dynamic>>();

    public static SLMALoader GetInstance()
    {
        SDic["blueprints"] = ByName<UnitBlueprint>();
        SDic["sprites"] = ByName<Sprite>();
        return instance ??= new SLMALoader();
    }

    static Dictionary<string, dynamic> ByName<T>() where T : Object =>
        Resources.FindObjectsOfTypeAll<T>().Where(o => o.name != null).GroupBy(o => o.name).ToDictionary(g => g.Key, g => (dynamic)g.First());
}

public static class SLMATool
{
    public static UnitBlueprint CreateUnit(string name, UnitBlueprint baseBlueprint, object faction, Sprite icon)
    {
        var blueprint = Object.Instantiate(baseBlueprint);
        blueprint.name = name;
        return blueprint;
    }
}
