/*
 * Checks Localisation against games APIs on the local machine: a GameServer serving a folder of
 * JSON files, and a small HttpListener that returns set status codes. Language versions are
 * compared so that only newer languages are downloaded. The saved versions file is written only
 * when the downloads succeed, and finish is not called when the version request fails or no server
 * answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalisationTests
{
    /// <summary>
    /// Gives the request a callback that sets done, then runs frames until that callback has been
    /// called, since the requests complete while frames run.
    /// </summary>
    private static void call(System.Action<System.Action> request)
    {
        bool done = false;
        request(() => done = true);
        Scene.playUntil(() => done);
    }

    [Fact]
    public void languagesAreDownloadedWhenNewerAndTranslateTheScene()
    {
        Scene.reset();
        // A Guid in the name keeps this folder apart from other runs, and its parent folder is the
        // one handed to GameServer.
        string api = Path.Combine(Path.GetTempPath(), "games-api-" + System.Guid.NewGuid(), "localisations");
        Directory.CreateDirectory(api);
        File.WriteAllText(api + "/versions.json", "{\"fr\":{\"version\":1},\"en\":{\"version\":1}}");
        File.WriteAllText(api + "/fr.json", "{\"Hello\":\"Bonjour\"}");
        File.WriteAllText(api + "/en.json", "{\"Hello\":\"Hello\"}");
        // Emptying the local folder makes the first update download every language.
        foreach (string file in Directory.GetFiles(Localisation.PATH_LOCALISATIONS)) File.Delete(file);
        GameServer server = new GameServer("jeu", Path.GetDirectoryName(api), TextWriter.Null);
        server.Start();
        try
        {
            Localisation.URL = "http://127.0.0.1:" + GameServer.HTTP_PORT + "/api/games/";
            call(finish => Localisation.updateLocalisations("jeu", finish));
            Assert.True(File.Exists(Localisation.PATH_LOCALISATIONS + "en.json"));
            Assert.Contains("\"fr\":{\"version\":1}", File.ReadAllText(Localisation.PATH_LOCALISATIONS_VERSIONS));

            // Seule la langue dont la version monte est téléchargée à nouveau
            File.Delete(Localisation.PATH_LOCALISATIONS + "en.json");
            // en.json was deleted just above so that a new download would show, and only fr's
            // version rises here.
            File.WriteAllText(api + "/versions.json", "{\"fr\":{\"version\":2},\"en\":{\"version\":1}}");
            File.WriteAllText(api + "/fr.json", "{\"Hello\":\"Bonjour à tous\"}");
            call(finish => Localisation.updateLocalisations("jeu", finish));
            Assert.False(File.Exists(Localisation.PATH_LOCALISATIONS + "en.json"));

            Localisation.setLocale("fr");
            Text title = new GameObject().AddComponent<Text>();
            title.text = "Hello";
            // A TextMesh whose text has no entry in fr keeps that text, and t returns the key
            // itself when there is no translation.
            new GameObject().AddComponent<TextMesh>().text = "Sans traduction";
            Localisation.translateAllAssets();
            Assert.Equal("Bonjour à tous", title.text);
            Assert.Equal("Sans traduction", Localisation.t("Sans traduction"));

            new GameObject().AddComponent<TextMesh>().text = "Bonjour à tous";
            // The scene now holds 'Sans traduction' once and 'Bonjour à tous' twice, in the Text
            // title and in a TextMesh, and the expected template lists each text once with an
            // empty value.
            call(finish => Localisation.exportLocalisationTemplateFile("jeu", finish));
            Assert.Equal("{\"Sans traduction\":\"\",\"Bonjour à tous\":\"\"}", File.ReadAllText(api + "/template.json"));
        }
        finally
        {
            server.Stop();
        }
    }

    // The games API answering each request with the status and body given for the end of its path.
    private static HttpListener api(Dictionary<string, KeyValuePair<int, string>> answers)
    {
        HttpListener http = new HttpListener();
        // Port HTTP_PORT + 2 keeps this listener apart from the GameServer port.
        http.Prefixes.Add("http://127.0.0.1:" + (GameServer.HTTP_PORT + 2) + "/");
        http.Start();
        // The loop runs on a background thread until Close makes GetContext throw, which ends the
        // thread without an error.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = http.GetContext();
                    // The answer is chosen by the last segment of the path, so a path ending in
                    // /version takes the "version" entry.
                    KeyValuePair<int, string> answer = answers[context.Request.Url.AbsolutePath.Split('/').Last()];
                    context.Response.StatusCode = answer.Key;
                    byte[] body = Encoding.UTF8.GetBytes(answer.Value);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }) { IsBackground = true }.Start();
        return http;
    }

    [Fact]
    public void aFailedRequestIsReportedAndItsLanguagesAreAskedForAgain()
    {
        Scene.reset();
        File.Delete(Localisation.PATH_LOCALISATIONS_VERSIONS);
        Localisation.URL = "http://127.0.0.1:" + (GameServer.HTTP_PORT + 2) + "/api/games/";
        Dictionary<string, KeyValuePair<int, string>> answers = new Dictionary<string, KeyValuePair<int, string>>();
        // The version answer lists only de, so the update asks for that language, and the
        // localisations request then fails with status 500.
        answers["version"] = new KeyValuePair<int, string>(200, "{\"versions\":{\"de\":{\"version\":1}}}");
        answers["localisations"] = new KeyValuePair<int, string>(500, "\"Erreur interne\"");
        HttpListener http = api(answers);
        try
        {
            // Le téléchargement échoue : finish est appelé mais les versions ne sont pas gardées
            call(finish => Localisation.updateLocalisations("jeu", finish));
            Assert.False(File.Exists(Localisation.PATH_LOCALISATIONS_VERSIONS));

            // La demande de version échoue : l'erreur est notée, rien d'autre n'est fait
            answers["version"] = answers["localisations"];
            // With the version request now answering 500, finish must not be called, and waiting
            // until no ConnectionTask is left shows that the request is over.
            bool finished = false;
            Localisation.updateLocalisations("jeu", () => finished = true);
            Scene.playUntil(() => Resources.FindObjectsOfTypeAll<ConnectionTask>().Length == 0);
            Assert.False(finished);
        }
        finally
        {
            http.Close();
        }
    }

    [Fact]
    public void withNoServerNothingIsWrittenAndFinishIsNotCalled()
    {
        Scene.reset();
        File.Delete(Localisation.PATH_LOCALISATIONS_VERSIONS);
        // HTTP_PORT + 1 is used so that no server answers.
        Localisation.URL = "http://127.0.0.1:" + (GameServer.HTTP_PORT + 1) + "/api/games/";
        bool finished = false;

        Localisation.updateLocalisations("jeu", () => finished = true);
        Scene.playUntil(() => Resources.FindObjectsOfTypeAll<ConnectionTask>().Length == 0);

        Assert.False(finished);
        Assert.False(File.Exists(Localisation.PATH_LOCALISATIONS_VERSIONS));
    }
}
