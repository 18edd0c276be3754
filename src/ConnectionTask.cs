/*
 * Sends a form-encoded HTTP POST off the main thread and reports the outcome back on it. postHTTP
 * makes a throwaway GameObject to host the task, fills its fields and starts the thread.
 * ThreadFunction builds the body from the posts and reads the reply, or the error's reply. It then
 * queues the callback, followed by the destruction of that GameObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;

/*
 * Requête HTTP POST faite dans un thread ; le callback est appelé sur le thread principal avec le
 * succès (réponse 2xx) et le texte de la réponse, ou false et le texte de l'erreur.
 */
public class ConnectionTask : ThreadedMonoBehavior
{
    private string url;
    private Dictionary<string, string> posts;
    private Action<bool, string> callback;

    public static void postHTTP(string url, Dictionary<string, string> posts, object headers, Action<bool, string> callback)
    {
        ConnectionTask task = new GameObject("ConnectionTask").AddComponent<ConnectionTask>();
        task.url = url;
        task.posts = posts;
        task.callback = callback;
        task.StartThread();
    }

    public override void ThreadFunction()
    {
        bool success;
        string response;
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // Each pair becomes key=value with both sides URL-encoded, and the pairs are joined by
            // &; for example {a: "x y", b: "1"} gives a=x+y&b=1, and null posts send an empty
            // body.
            byte[] body = Encoding.UTF8.GetBytes(posts == null ? "" : string.Join("&", posts.Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(p.Value))));
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (HttpWebResponse answer = (HttpWebResponse)request.GetResponse())
            {
                // Integer division by 100 keeps only the hundreds digit, so 204 gives 2 and counts
                // as success while 301 gives 3.
                success = (int)answer.StatusCode / 100 == 2;
                response = new StreamReader(answer.GetResponseStream()).ReadToEnd();
            }
        }
        catch (WebException e)
        {
            success = false;
            // A server that answered with an error status still has a body, and that body is
            // returned; with no response at all, such as a failed connection, the exception's
            // message is used instead.
            response = e.Response != null ? new StreamReader(e.Response.GetResponseStream()).ReadToEnd() : e.Message;
        }
        postToMainThread(() =>
        {
            callback(success, response);
            // The object is destroyed only after the callback, so it stays alive until its result
            // has been handed over.
            Destroy(gameObject);
        });
    }
}
