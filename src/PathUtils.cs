/*
 * Holds file names and relative paths used by the loaders; the bundle path embeds the platform
 * folder name, resolved when the class initializes.
 */
using UnityEngine;

public class PathUtils {

    public static readonly string FILE_SHADER_PARAMS = "ShaderParams";
    public static readonly string FILE_ZENNETO_BUNDLE = "AssetBundles/" + ClientUtils.getOSName() + "/cvrbundle";
    public static readonly string FILE_ASSEMBLY = "ZENNETOAssembly.dll";
    public static readonly string FILE_USER_SETTINGS = "settings";
}
