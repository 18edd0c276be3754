using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class AssetTests
{
    [Fact]
    public void getScriptFindsATypeInTheGamesAssembly()
    {
        File.Copy(typeof(Conf).Assembly.Location, Application.persistentDataPath + "/" + PathUtils.FILE_ASSEMBLY, true);
        AssemblyUtils.assembly = null;

        Assert.Equal("Conf", AssemblyUtils.getScript("Conf").Name);
        Assert.Null(AssemblyUtils.getScript("Absent"));
    }

    [Fact]
    public void assetBundlesAreLoadedSearchedAndCleared()
    {
        string path = Application.persistentDataPath + "/decor";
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

        AssetBundleUtils.clearExternalBundles();
        Assert.Null(AssetBundleUtils.loadAsset<TextAsset>("logo"));
    }
}
