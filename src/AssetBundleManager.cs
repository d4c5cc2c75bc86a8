using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO; // used to find streamingassetspath

namespace AdventureCore {
    /// <summary>
    /// Tracks asset bundles by file name under the streaming assets folder: bundles still loading
    /// sit in loadRequests and finished ones sit in loadedBundles.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour {

        [System.Serializable]
        public struct AssetBundleManagerEntry {
            public string sceneID;
            public string[] assetBundles;
        }

        public AssetBundleManagerEntry[] sceneAssetBundles;

        private Dictionary<string, AssetBundle>     _loadedBundles;
        private Dictionary<string, AssetBundleCreateRequest> _loadRequests;

        /// <summary>
        /// Created on first use. Both tables are keyed by the same bundle name that is passed to
        /// LoadAssetBundleAsync.
        /// </summary>
        private Dictionary<string, AssetBundle> loadedBundles {
            get {
                if (_loadedBundles == null) {
                    _loadedBundles = new Dictionary<string, AssetBundle>();
                }
                return _loadedBundles;
            }
        }
        private Dictionary<string, AssetBundleCreateRequest> loadRequests {
            get {
                if (_loadRequests == null) {
                    _loadRequests = new Dictionary<string, AssetBundleCreateRequest>();
                }

                return _loadRequests;
            }
        }

        public bool IsBundleLoading(string bundleName) {
            return loadRequests.ContainsKey(bundleName);
        }

        private IEnumerator LoadAssetBundleAsync(string name) {
            // A name with a pending request is skipped, so overlapping calls for one bundle start
            // only one load.
            if (!loadRequests.ContainsKey(name)) {
                AssetBundleCreateRequest loadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, name));
                loadRequests.Add(name, loadRequest);
                yield return loadRequest;

                // Get the asset bundle that was loaded
                AssetBundle bundle = loadRequest.assetBundle;
                // On failure the request entry is still removed, so a later call can try again.
                // Nothing is added to loadedBundles.
                if (bundle == null) {
                    Debug.Log("Failed to load AssetBundle " + name);
                    loadRequests.Remove(name);
                    yield break;
                }

                // Add the bundle to the list as having been loaded
                loadedBundles[name] = bundle;

                // Remove the bundle from the loading list
                loadRequests.Remove(name);
            }
        }

       private void UnloadBundle(string name) {
            if (loadedBundles.ContainsKey(name)) {
                // First we need to get a reference to the lad bundle
                AssetBundle lb = loadedBundles[name];

                // Next, if the loaded bundle is not null, we unload it
                // we can use false here, if we want to entirely unload the bundle we would send true
                if (lb) {
                    // Passing false frees the bundle's own data but keeps objects already loaded
                    // from it alive.
                    lb.Unload(false);
                }

                // Now we need to remove it from the list of loaded bundles
                loadedBundles.Remove(name);
            } else
            {
                // Reached for names never loaded, for names that failed, and for a second unload
                // of the same name.
                Debug.LogWarning("Attemping to unload bundle " + name + " that does not exist in loaded bundles table");
            }
        }
    }
}
