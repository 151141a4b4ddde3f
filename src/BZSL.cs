using Landfall.TABS;
using MoreContent;
using UnityEngine;

public class BZSL : MeleeWeaponAddEffect
{
    public override void DoEffect(Transform hitTransform, Collision hit)
    {
        GameObject gobj = new GameObject();
        gobj.transform.position = gameObject.transform.position;
        // Needs a bundle registered as "weapons"; if none exists the lookup returns null and this
        // throws.
        Instantiate(MoreContentDatas.GetAssetBundle("weapons").LoadAsset<GameObject>("SZ"), gameObject.transform.position , gameObject.transform.rotation,gobj.transform).AddComponent<SZ>();
        // The weapon object carrying this effect is removed after one hit.
        Destroy(gameObject);
    }
}

public class SZ : MonoBehaviour
{
    public void Start()
    {
        // The spawned visual removes the holder it was spawned under, and so itself, five seconds
        // after it starts.
        Destroy(gameObject.transform.parent.gameObject,5f);
    }
}
