/*
 * Provides text lookup through a static dictionary, filled once when the class loads, that maps
 * fixed source phrases to English text; t returns the mapped text, or the key itself when there is
 * no entry.
 */
using System.Collections.Generic;

public class T {

    public static string lang = "en";
    /// <summary>
    /// Set by the static field initializer, so the table exists before the first call to t.
    /// </summary>
    public static Dictionary<string, string> translations = loadTranslations();


    public T()
    {

    }

    public static Dictionary<string, string> loadTranslations()
    {
        Dictionary<string, string> translations = new Dictionary<string, string>();
        translations["En attente de connexion"] = "Waiting for connection";
        translations["Transmission des informations de la plateforme"] = "Transmitting additional platform information";
        translations["Reception des informations du jeu"] = "Receving game information";
        translations["Reception de la scène"] = "Receving scene";
        translations["Decompression des données de jeu"] = "Uncompressing additional game data";
        translations["Decompression de la scène"] = "Uncompressing scene";
        translations["Chargement de la scène"] = "Loading scene";
        translations["Erreur dans le chargement de la scène"] = "Error occured when loading scene";
        translations["Vous avez été déconnecté par le jeu"] = "You have been disconnected by the game";
        translations["Nombre d'objets chargés"] = "Objects loaded";

        return translations;
    }

    /// <summary>
    /// Unknown keys pass through unchanged, so a phrase missing from the table is shown in its
    /// original wording instead of failing.
    /// </summary>
    public static string t(string key)
    {
        if (translations.ContainsKey(key))
        {
            return translations[key];
        }
        return key;
    }

}
