/*
 * Reads a text file of shader property descriptors, one per line as name/type or name/type/u, and
 * answers questions by line index: the name, the numeric type code, whether the property is
 * flagged universal, and which indices apply to a given material. Each accessor loads the file on
 * first use if the list is still null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public static class PropertiesUtils {

        /// <summary>
        /// An entry's index is the property id used by every method here, so the file's line order
        /// defines the ids.
        /// </summary>
        public static List<string> propertiesList; //list of string name of properties and their type

        /// <summary>
        /// Type codes: 0 color, 1 vector, 2 float, 3 range, 4 texture, 5 boolean, 6 string.
        /// </summary>
        public static bool isColor(int id)
        {
            return getType(id) == 0;
        }

        public static bool isRange(int id)
        {
            return getType(id) == 3;
        }


        public static bool isFloat(int id)
        {
            return getType(id) == 2;
        }

        public static bool isVector(int id)
        {
            return getType(id) == 1;
        }

        public static bool isTexture(int id)
        {
            return getType(id) == 4;
        }

        public static bool isBoolean(int id)
        {
            return getType(id) == 5;
        }

        public static bool isString(int id)
        {
            return getType(id) == 6;
        }

    public static void loadProperties()
    {
            
        string shaderParamPath = Application.persistentDataPath + "/" + PathUtils.FILE_SHADER_PARAMS;
        // Throws if the file is missing. ReadAllLines keeps empty lines, and getType then fails on
        // an entry that has no slash.
        string[] lines = System.IO.File.ReadAllLines(shaderParamPath);

        propertiesList = new List<string>();
        propertiesList.AddRange(lines);

    }

    public static List<int> getPropertiesOfMaterial(Material m) {
        if (null == propertiesList)
        {
            loadProperties();
        }
        List<int> propertiesInMat = new List<int>();
        for(int i = 0; i < propertiesList.Count; i++)
        {
            // GetTag returns the sentinel default when the tag is absent, so any other value means
            // a tag of that name exists.
            if (m.HasProperty(getName(i))  || m.GetTag(getName(i), false, "azerty") != "azerty" || isThisParamUniversal(i))
            {
                propertiesInMat.Add(i);
            }
        }

        return propertiesInMat;
    }

    public static string getName(int id)
    {
        if (null == propertiesList)
        {
            loadProperties();
        }
        return propertiesList[id].Split('/')[0];
    }

    public static int getType(int id)
    {
        if (null == propertiesList)
        {
            loadProperties();
        }
        // For a line such as _Color/0 this parses 0, so isColor is true; a non-numeric second
        // field throws FormatException.
        return Int32.Parse(propertiesList[id].Split('/')[1]);
    }

    public static bool isThisParamUniversal(int id)
    {
        if (null == propertiesList)
        {
            loadProperties();
        }
        string[] splittedProp = propertiesList[id].Split('/');
        if (splittedProp.Length > 2 && splittedProp[2] == "u")
        {
            return true;
        }
        else
        {
            return false;
        }
    }

}
