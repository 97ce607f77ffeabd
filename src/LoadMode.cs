/*
 * Two loading sources: the Unity Resources folder or asset bundles.
 */
namespace XXEngine
{
    public enum LoadMode
    {
        Resources,
        Assetbundle,
    }
}
