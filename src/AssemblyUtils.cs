/*
 * Lazily loads a DLL from the persistent data folder and resolves types from it by name through
 * reflection.
 */
using System;
using UnityEngine;
using System.IO;
using System.Reflection;

public class AssemblyUtils
{
    public static Assembly assembly;

    public static Type getScript(string name) {
        if (null == assembly)
        {
            loadAssembly();
        }

      // If the file was missing, assembly stays null and this returns null; the next call tries
      // the load again.
      return assembly?.GetType(name);
    }

    public static void loadAssembly() {
        string path = Application.persistentDataPath + "/" + PathUtils.FILE_ASSEMBLY;
        if (!File.Exists(path))
        {
            Debug.LogError("assembly file not exist at path :" + path);
            return;
        }

        assembly = System.Reflection.Assembly.LoadFile(path);
    }
}
