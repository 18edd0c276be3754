/*
 * Keeps one built-in asset bundle, read from a Resources text asset for the current platform, plus
 * a registry of external bundles loaded from the persistent data folder and keyed by their
 * relative path. Lookups search the built-in bundle first, then the external ones in dictionary
 * order, and most of them return a new instance of the found object rather than the loaded asset.
 * External bundles must be registered with loadAssetBundle before lookups can find them.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;


public static class AssetBundleUtils
{
    /// <summary>
    /// Built once by the static initializer; it stays null when the platform's resource is absent,
    /// and each lookup that uses it checks for that.
    /// </summary>
    public static AssetBundle internalBundle = initInternalBundle();
    /// <summary>
    /// The key is the path passed to loadAssetBundle, relative to persistentDataPath.
    /// </summary>
    public static Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>(); 


    private static AssetBundle initInternalBundle() {
        string platformFolder = ClientUtils.getFolderNameById(ClientUtils.getIdByPlateform());
        TextAsset myTextAsset = Resources.Load<TextAsset>(platformFolder + "/zenneto_internal");
        if (null == myTextAsset) {
            Debug.LogWarning("Assetbundle from resources " + platformFolder + "/zenneto_internal" + " not found");
            return null;
        }
        return AssetBundle.LoadFromMemory(myTextAsset.bytes);
    }

    internal static T loadInternalAsset<T>(string nameAsset) where T : UnityEngine.Object
    {
        if (internalBundle != null && internalBundle.Contains(nameAsset))
        {
            return loadAssetFromAssetBundle<T>(internalBundle, nameAsset);
        }
        return null;
    }

    /// <summary>
    /// Loads every asset of type T from each external bundle and matches on asset name, which
    /// returns the loaded asset itself without cloning. If no name matches, it falls back to
    /// Contains, which clones through loadAssetFromAssetBundleName.
    /// </summary>
    internal static T loadExternalAsset<T>(string nameAsset) where T : UnityEngine.Object
    {
        foreach (var pair in assetBundles)
        {
            Debug.Log("AssetBundle " + pair.Key + " ");
            T[] allAssets = pair.Value.LoadAllAssets<T>();
            foreach (var asset in allAssets)
            {
                if (asset.name.Equals(nameAsset))
                {
                    return asset;
                }
            }

            if (pair.Value.Contains(nameAsset) == true)
            {
                return loadAssetFromAssetBundleName<T>(pair.Key, nameAsset);
            }

            T bidon = pair.Value.LoadAsset<T>(nameAsset);
            Debug.Log("Asset bundle " + pair.Key + " not contains " + nameAsset + " asset is null ? -> " + (bidon == null));
        }
        return null;
    }

    /// <summary>
    /// Unlike loadExternalAsset, this finds assets only through Contains and always goes through
    /// the cloning path. The built-in bundle wins when both bundles hold the name.
    /// </summary>
    internal static T loadAsset<T>(string nameAsset) where T : UnityEngine.Object
    {
        if (internalBundle != null && internalBundle.Contains(nameAsset))
        {
            return loadAssetFromAssetBundle<T>(internalBundle, nameAsset);
        }
        foreach (var pair in assetBundles)
        {
            if (pair.Value.Contains(nameAsset) == true)
            {
                return loadAssetFromAssetBundleName<T>(pair.Key, nameAsset);
            }
        }
        return null;
    }

    internal static T loadAssetFromAssetBundleName<T>(string nameAssetBundle,string nameAsset) where T : UnityEngine.Object
    {
        if (assetBundles.ContainsKey(nameAssetBundle))
        {
            return loadAssetFromAssetBundle<T>(assetBundles[nameAssetBundle], nameAsset);
        }
        Debug.LogWarning("This assetBundle " + nameAssetBundle + " does not exist.");
        return null;
    }

    /// <summary>
    /// Returns the loaded object unchanged for fonts or when needClone is false, and otherwise
    /// returns a new instance made by Instantiate, leaving the loaded asset as it is. The cast to T
    /// throws if the stored asset is not a T.
    /// </summary>
    private static T loadAssetFromAssetBundle<T>(AssetBundle assetBundle,  string nameAsset, bool needClone = true)where T : UnityEngine.Object
    {
        if (assetBundle.Contains(nameAsset))
        {
            UnityEngine.Object prefab = assetBundle.LoadAsset(nameAsset);
            if (prefab != null)
            {
                if (prefab is Font || needClone == false)
                {
                    return (T)prefab;
                }
                return (T)UnityEngine.GameObject.Instantiate(prefab);
            }
            else
            {
                Debug.LogWarning("This assetBundle " + assetBundle.name + " has a null prefab for " + nameAsset);
            }
        }
        else
        {
            Debug.LogWarning("This assetBundle " + assetBundle.name + " does not contains asset " + nameAsset);
        } 
        return null;
    }

    /// <summary>
    /// Resolves name against persistentDataPath. It logs an error and returns null when the file is
    /// absent or Unity cannot load it.
    /// </summary>
    private static AssetBundle loadAssetBundleFromPath(string name) {
        string filePath = Application.persistentDataPath + "/" + name;

        if (!File.Exists(filePath))
        {
            Debug.LogError("AssetBundle "+ name +" not exist at path :" + filePath);
            return null;
        }
        string basePath = "file://" + filePath;

        AssetBundle assetBundle = AssetBundle.LoadFromFile(filePath);
        if (null == assetBundle)
        {
            Debug.LogError("Failed to load AssetBundle  " + name + " ! ");
            return null;
        }

        return assetBundle;
    }

    /// <summary>
    /// Returns every asset of type T in the named bundle without cloning, or null when no bundle is
    /// registered under that name.
    /// </summary>
    internal static T[] loadAllFromAssetBundleName<T>(string nameAssetBundle) where T : UnityEngine.Object
    {
        if (assetBundles.ContainsKey(nameAssetBundle))
        {
            return assetBundles[nameAssetBundle].LoadAllAssets<T>();
        }
        Debug.LogWarning("This assetBundle " + nameAssetBundle + " does not exist.");
        return null;
    }

    /// <summary>
    /// Unload(true) also destroys objects already loaded from each bundle, so references obtained
    /// from earlier lookups become invalid. The built-in bundle stays loaded.
    /// </summary>
    internal static void clearExternalBundles()
    {
        foreach (var pair in assetBundles)
        {
            pair.Value.Unload(true);
        }
        assetBundles.Clear();
    }

    internal static void loadAssetBundle(string filePath)
    {
        AssetBundle assetBundle = loadAssetBundleFromPath(filePath);
        if(null == assetBundle)
        {
            Debug.LogWarning("Asset bundle at " + filePath + " is null");
            return;
        }
        // Assigning through the indexer overwrites an existing entry for the same path instead of
        // throwing as Add would.
        assetBundles[filePath] = assetBundle;
    }
}
