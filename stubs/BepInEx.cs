// Stand-in for BepInEx, the plug-in loader: the attribute by which the host finds a plug-in class,
// and the plug-in base class. Loading itself is the host's part (example/). BepInEx.Configuration,
// only named in a using, holds one internal Marker class.
using System;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
            this.Version = Version;
        }
        public string Name { get; }
        public string Version { get; }
    }

    public class BaseUnityPlugin : MonoBehaviour { }
}

namespace BepInEx.Configuration { class Marker { } }
