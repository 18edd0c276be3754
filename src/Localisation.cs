/*
 * Translates on-screen texts by using each text's current string as a key into a per-language JSON
 * file kept under the app's persistent data folder, and keeps those files in step with the game
 * server. updateLocalisations asks the server for each language's version, compares the answer
 * with the versions.json saved last time, downloads only newer or unknown languages, then, once
 * they are downloaded, saves the server's list. setLocale must run before t can find the current
 * language's file, because filePath stays null until then. exportLocalisationTemplateFile goes the
 * other way, sending every scene text to the server as a key with an empty value.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
public static class Localisation
{
    /// <summary>
    /// Restored from PlayerPrefs at startup with "fr" as the default, but filePath is not set from
    /// it here.
    /// </summary>
    public static string locale = PlayerPrefs.GetString("language","fr");
    public static string filePath;
    public static string PATH_LOCALISATIONS = Application.persistentDataPath + "/localisations/";
    public static string PATH_LOCALISATIONS_VERSIONS = PATH_LOCALISATIONS + "versions.json";

    public static string URL = "http://games-api.example/api/games/";
    
    /// <summary>
    /// Runs before the class is first used, so later File.WriteAllText calls into the folder don't
    /// fail on a missing directory.
    /// </summary>
    static Localisation()
    {
        if (!Directory.Exists(PATH_LOCALISATIONS))
        {
            Directory.CreateDirectory(PATH_LOCALISATIONS);
        }
    }

    /// <summary>
    /// Persists the choice so locale starts from it on the next launch, and points filePath at the
    /// code's file, e.g. "en" gives .../localisations/en.json.
    /// </summary>
    public static void setLocale(string localeLoc)
    {
        locale = localeLoc;
        filePath = PATH_LOCALISATIONS + localeLoc + ".json";
        PlayerPrefs.SetString("language", localeLoc);
    }

    public static List<string> getLanguagesSupported()
    {
        
        List<string> languagesSupported = new List<string>();
        // Returns full file paths, not bare codes, and every file other than versions.json counts,
        // whatever its name.
        string[] filePaths = Directory.GetFiles(PATH_LOCALISATIONS);
        
        for(int i =0; i < filePaths.Length ; i++)
        {
            if (!Path.GetFileName(filePaths[i]).Equals("versions.json"))
            {
                languagesSupported.Add(filePaths[i]);
            }
        }
        return languagesSupported;
    }
    
    public static void translateAllAssets() {
        // on récupère tous les textes de la scene
        Text[] uiTexts = Resources.FindObjectsOfTypeAll<Text>();
        TextMesh[] textMeshes = Resources.FindObjectsOfTypeAll<TextMesh>();


        // Each text's current content is the lookup key, so a second run looks up the already
        // translated string, which falls back to itself when it isn't a key.
        foreach (TextMesh textM in textMeshes )
        {
            textM.text = t(textM.text);
        }
        foreach (Text uiText in uiTexts)
        {
            uiText.text = t(uiText.text);
        }
    }

    /// <summary>
    /// Translates one Text or TextMesh in place; any other object is left untouched.
    /// </summary>
    public static void t(Object o)
    {
        if(o is Text)
        {
            ((Text)o).text = t(((Text)o).text);
        }
        else if (o is TextMesh)
        {
            ((TextMesh)o).text = t(((TextMesh)o).text);
        }
    }

    /// <summary>
    /// A locale other than the current one builds its own file path, so any downloaded language can
    /// be read without switching.
    /// </summary>
    public static string t(string strToTranslate, string locale = null)
    {
        if(locale == null)
        {
            locale = Localisation.locale;
        }
        string filePath;
        if (locale != Localisation.locale)
        {
            filePath = PATH_LOCALISATIONS + locale + ".json";
        }
        else
        {
            filePath = Localisation.filePath;
        }


        // The file is read and parsed on every call. A missing file, a null filePath before
        // setLocale, or a missing key all return the input string unchanged.
        if (File.Exists(filePath))
        {
            JSONNode jnode = JSONNode.Parse(File.ReadAllText(filePath));
            string result = jnode[strToTranslate];
            if (result != null)
            {
                return result;
            }
        }
        return strToTranslate;
    }

    /// <summary>
    /// finish runs after the downloads and, when they succeeded, the version save, or at once when
    /// nothing is out of date; if the version request fails it never runs.
    /// </summary>
    public static void updateLocalisations(string gameId, System.Action finish =null)
    {
        getVersionsLocalisation(gameId, delegate (JSONNode localisationVersions)
         {
             string[] localisationsToDlKeys = getLocalisationsNeedUpdate(localisationVersions);

             if(localisationsToDlKeys.Length > 0) {
                 Debug.Log("localisations a telecharger = " + string.Join(",", localisationsToDlKeys));
                 downloadLocalisations(gameId, string.Join(",", localisationsToDlKeys), delegate (bool downloaded)
                 {
                     // Saved only when the download succeeded, so that a failed one is tried again.
                     if (downloaded)
                     {
                         storeLocalisationsVersions(localisationVersions);
                     }
                     if(finish != null)
                     {
                         finish();
                     }
                 });
             }else
             {
                 if (finish != null)
                 {
                     finish();
                 }
             }
         });

    }

    public static void exportLocalisationTemplateFile(string gameId, System.Action finish = null)
    {
        Text[] uiTexts = Resources.FindObjectsOfTypeAll<Text>();
        TextMesh[] textMeshes = Resources.FindObjectsOfTypeAll<TextMesh>();
        JSONObject locJson = new JSONObject();

        foreach (TextMesh textM in textMeshes)
        {
            // Keys are the texts as they currently stand, so the template holds untranslated
            // strings only if translateAllAssets has not run yet.
            locJson.Add(textM.text,"");
        }
        foreach (Text uiText in uiTexts)
        {
            locJson.Add(uiText.text, "");
        }

        // The template passes through a file in the temporary cache, which
        // uploadLocalisationTemplate reads back as the content field.
        File.WriteAllText(Application.temporaryCachePath + "/template_loc.json", locJson.ToString());
        uploadLocalisationTemplate(gameId, finish);
    }

    private static void getVersionsLocalisation(string gameId, System.Action<JSONNode> finish)
    {

        string url = URL + gameId + "/localisations/version";
        ConnectionTask.postHTTP(url, null, null, delegate (bool success, string response)
              {
                  if (success == true)
                  {
                      JSONObject responseJson = (JSONObject)JSONObject.Parse(response);
                      // Only the "versions" member is passed on; a failed request only logs and
                      // never calls finish.
                      finish(responseJson["versions"]);
                  }
                  else
                  {
                      Debug.LogError("Impossible de télécharger le fichier de version des localisations");
                  }
              }
        );
    }

    private static void uploadLocalisationTemplate(string gameId, System.Action finish)
    {
        string url = URL + gameId + "/localisations/template";

        Dictionary<string, string> posts = new Dictionary<string, string>();

        posts.Add("content", File.ReadAllText(Application.temporaryCachePath + "/template_loc.json"));

        ConnectionTask.postHTTP(url, posts, null, delegate (bool success, string response)
            {
                if (success == true)
                {
                    JSONObject responseJson = (JSONObject)JSONObject.Parse(response);
                    Debug.Log("Le fichier template des localisations est en ligne");
                }
                else
                {
                    Debug.LogError("Impossible de charger le fichier de template : " + response);
                }
                // finish runs after success and failure alike.
                if (finish != null)
                {
                    finish();
                }

            }
        );
    }

    private static void downloadLocalisations(string gameId, string localisationsKeys, System.Action<bool> finish)
    {
        string url = URL + gameId + "/localisations";
        
        Dictionary<string, string> keys = new Dictionary<string, string>();
        // codes carries the comma-joined list built by updateLocalisations, e.g. "en,de".
        keys.Add("codes", localisationsKeys);

        ConnectionTask.postHTTP(url, keys, null, delegate (bool success, string response)
              {
                  if (success == true)
                  {
                      JSONObject responseJson = (JSONObject)JSONObject.Parse(response);
                      // Each member of "localisations" maps a language code to its key-to-text
                      // object, which is written to that code's .json file, replacing any older
                      // one.
                      foreach (KeyValuePair<string, JSONNode> kv in responseJson["localisations"])
                      {
                          string localisationPath = PATH_LOCALISATIONS + kv.Key + ".json";
                          // A code such as "../x" resolves outside the folder and is skipped, so a
                          // server key can't put a file anywhere else.
                          if (!isInsideLocalisationsFolder(localisationPath))
                          {
                              Debug.LogError("Code de localisation invalide : " + kv.Key);
                              continue;
                          }
                          File.WriteAllText(localisationPath, kv.Value.AsObject.ToString());
                      }
                  }
                  else
                  {
                      Debug.LogError("Impossible de télécharger les localisations");
                  }
                  // finish always runs, after any files have been written, and tells whether the
                  // request succeeded.
                  finish(success);
              }
        );
    }

    private static bool isInsideLocalisationsFolder(string path)
    {
        string basePath = Path.GetFullPath(PATH_LOCALISATIONS);
        string fullPath = Path.GetFullPath(path);
        // An ordinal prefix test on fully resolved paths, so ".." segments are already collapsed
        // before comparing.
        return fullPath.StartsWith(basePath, System.StringComparison.Ordinal);
    }

    private static string[] getLocalisationsNeedUpdate(JSONNode localisationVersions)
    {
        JSONObject storedVersions = new JSONObject();
        Debug.Log(localisationVersions.ToString());
        // With no versions.json yet, storedVersions stays empty and every language the server
        // lists is downloaded.
        if (File.Exists(PATH_LOCALISATIONS_VERSIONS))
        {
            storedVersions = (JSONObject)JSONObject.Parse(File.ReadAllText(PATH_LOCALISATIONS_VERSIONS));
        }

        List<string> toDownload = new List<string>();
        // Server {"fr":{"version":3},"en":{"version":2}} against stored
        // {"fr":{"version":3},"en":{"version":1}} gives ["en"]: fr is skipped since 3 <= 3, en is
        // kept since 2 > 1. A code missing from the stored file is always downloaded, and stored
        // codes the server no longer lists are ignored.
        foreach (KeyValuePair<string, JSONNode> kv in localisationVersions )
        {
            bool add = true;
            foreach(KeyValuePair<string, JSONNode> storedVersion in storedVersions)
            {
                if(kv.Key == storedVersion.Key && (int)kv.Value["version"] <= (int)storedVersion.Value["version"]){
                    add = false;
                }
            }
            if (add)
            {
                toDownload.Add(kv.Key);
            }
        }

        return toDownload.ToArray();
    }    

    public static void storeLocalisationsVersions(JSONNode localisationVersions)
    {
        // Overwrites the whole file with the server's list, which becomes the baseline for the
        // next comparison.
        File.WriteAllText(PATH_LOCALISATIONS_VERSIONS, localisationVersions.ToString());
    }
}
