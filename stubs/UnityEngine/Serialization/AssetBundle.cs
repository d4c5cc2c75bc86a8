// Stand-in for Unity's UnityEngine.AssetBundle and AssetBundleCreateRequest (the engine is not available here).
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        // No asset bundles exist here: as Unity does for a missing or unreadable archive, the request ends with no bundle.
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            Debug.LogError("No asset bundle at " + path);
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // Ignores the flag; in Unity, true also destroys assets loaded from the bundle.
            DestroyImmediate(this);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle
        {
            get { return null; }
        }
    }
}
