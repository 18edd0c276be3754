/*
 * Checks the lookup of scripts in the game assembly and the asset bundle helpers, using files
 * written under Application.persistentDataPath. The first test copies the test assembly in as the
 * game assembly. The second writes a zip archive, which is the form AssetBundle reads here, and
 * follows that bundle through loading, search by asset name, the platform's internal bundle and
 * clearing.
 */
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AssetTests
{
    [Fact]
    public void getScriptFindsATypeInTheGamesAssembly()
    {
        File.Copy(typeof(Conf).Assembly.Location, Application.persistentDataPath + "/" + PathUtils.FILE_ASSEMBLY, true);
        // Clearing the held assembly makes getScript load the copied file again, and the lookup
        // after the delete depends on the same reset.
        AssemblyUtils.assembly = null;

        Assert.Equal("Conf", AssemblyUtils.getScript("Conf").Name);
        Assert.Null(AssemblyUtils.getScript("Absent"));

        // Sans le fichier de l'assembly, rien n'est trouvé
        File.Delete(Application.persistentDataPath + "/" + PathUtils.FILE_ASSEMBLY);
        AssemblyUtils.assembly = null;
        Assert.Null(AssemblyUtils.getScript("Conf"));
    }

    [Fact]
    public void assetBundlesAreLoadedSearchedAndCleared()
    {
        string path = Application.persistentDataPath + "/decor";
        // The file is deleted first because ZipFile.Open in Create mode fails on a file that
        // already exists.
        File.Delete(path);
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        using (StreamWriter writer = new StreamWriter(zip.CreateEntry("logo").Open()))
        {
            writer.Write("image");
        }

        AssetBundleUtils.loadAssetBundle("decor");
        TextAsset logo = AssetBundleUtils.loadAsset<TextAsset>("logo");
        Assert.Equal("image", System.Text.Encoding.UTF8.GetString(logo.bytes));
        Assert.NotNull(AssetBundleUtils.loadExternalAsset<TextAsset>("logo"));
        Assert.Null(AssetBundleUtils.loadInternalAsset<TextAsset>("logo"));
        Assert.Single(AssetBundleUtils.loadAllFromAssetBundleName<TextAsset>("decor"));

        // Un bundle absent n'est pas gardé ; une plateforme sans bundle interne n'en a aucun, et les
        // bundles externes servent encore
        AssetBundleUtils.loadAssetBundle("absent");
        // The internal bundle and the platform are saved here so that finally can put them back
        // for later tests.
        AssetBundle internalBundle = AssetBundleUtils.internalBundle;
        Application.platform = RuntimePlatform.LinuxPlayer;
        try
        {
            // initInternalBundle is private, so reflection runs it again with the platform set to
            // Linux, where no internal bundle is expected.
            AssetBundleUtils.internalBundle = (AssetBundle)typeof(AssetBundleUtils)
                .GetMethod("initInternalBundle", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Assert.Null(AssetBundleUtils.internalBundle);
            Assert.NotNull(AssetBundleUtils.loadAsset<TextAsset>("logo"));
        }
        finally
        {
            AssetBundleUtils.internalBundle = internalBundle;
            Application.platform = RuntimePlatform.Android;
        }

        AssetBundleUtils.clearExternalBundles();
        Assert.Null(AssetBundleUtils.loadAsset<TextAsset>("logo"));
    }
}
