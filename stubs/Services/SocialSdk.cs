// Stand-in for the social network's SDK (FB, FBResult, Facebook.HttpMethod, Facebook.FacebookDelegate): sign-in,
// Graph requests, app requests and feed posts answered locally from SocialGraph. Every callback comes across the
// PhoneNetwork, as the SDK answers asynchronously on a phone; a request made offline fails (initialising doesn't).
// App requests and feed posts are printed.
using System;
using System.Collections.Generic;
using Facebook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}

public sealed class FBResult
{
    public string Text { get; private set; }
    public string Error { get; private set; }
    public Texture2D Texture { get; private set; }

    internal FBResult(string a_text, string a_error, Texture2D a_texture)
    {
        Text = a_text;
        Error = a_error;
        Texture = a_texture;
    }
}

public static class FB
{
    private const string ERROR_SIGNED_OUT = "401 Unauthorized: not signed in";
    private const string ERROR_OFFLINE = "Network unreachable: the phone is offline";

    private sealed class State : SessionState
    {
        public bool initialized;
        public string userId;
        public string[] granted = new string[0];
        public int sent;
        private SocialGraph m_graph;

        public SocialGraph Graph
        {
            get { return m_graph ?? (m_graph = new SocialGraph()); }
        }
    }

    private static State s_state;

    private static State Current
    {
        get { return PhoneNetwork.StateGet(ref s_state); }
    }

    public static string AppId { get { return Current.Graph.appId; } }
    public static bool IsLoggedIn { get { return Current.userId != null; } }
    public static string UserId { get { return Current.userId ?? string.Empty; } }

    private static void Answer(FacebookDelegate a_callback, JToken a_text, string a_error = null, Texture2D a_texture = null)
    {
        if (a_callback != null)
        {
            a_callback(new FBResult(a_text == null ? null : a_text.ToString(Formatting.None), a_error, a_texture));
        }
    }

    // No dialog covers the game here, so the visibility callback is never needed.
    public static void Init(Action onInitComplete, Action<bool> onHideUnity)
    {
        State state = Current;
        PhoneNetwork.Post(() =>
        {
            state.initialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        });
    }

    // Signs in the data file's user, granting the permissions asked for (comma-separated).
    public static void Login(string scope, FacebookDelegate callback)
    {
        State state = Current;
        PhoneNetwork.Post(() =>
        {
            JObject me = state.Graph.me;
            if (!state.initialized || me == null)
            {
                Answer(callback, null, state.initialized ? "Login failed: no user in " + SocialStandIn.DataPath : "Login failed: not initialised");
                return;
            }
            state.userId = (string)me["id"];
            // Every permission asked for is granted at once, whereas the SDK's sign-in dialog lets
            // the user decline some of them.
            state.granted = (scope ?? string.Empty).Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            EngineHost.Print("facebook: signed in " + me["name"]);
            Answer(callback, new JObject(new JProperty("is_logged_in", true), new JProperty("user_id", state.userId)));
        }, () => Answer(callback, null, "Login failed: " + ERROR_OFFLINE));
    }

    public static void Logout()
    {
        State state = Current;
        if (state.userId != null)
        {
            EngineHost.Print("facebook: signed out");
        }
        state.userId = null;
        state.granted = new string[0];
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
    {
        State state = Current;
        PhoneNetwork.Post(() => Respond(state, query, method, formData, callback), () => Answer(callback, null, ERROR_OFFLINE));
    }

    // Answers /me, /me/permissions, /{id}/picture, GET, POST and DELETE /me/scores, GET /{app id}/scores.
    private static void Respond(State a_state, string a_query, HttpMethod a_method, Dictionary<string, string> a_form, FacebookDelegate a_callback)
    {
        if (a_state.userId == null)
        {
            Answer(a_callback, null, ERROR_SIGNED_OUT);
            return;
        }
        SocialGraph graph = a_state.Graph;
        int mark = a_query.IndexOf('?');
        string[] parts = (mark < 0 ? a_query : a_query.Substring(0, mark)).Trim('/').Split('/');
        string id = parts[0] == "me" ? a_state.userId : parts[0];
        string request = a_method + " " + (parts.Length == 2 ? parts[1] : parts.Length == 1 ? string.Empty : "?");
        bool mine = id == a_state.userId;
        JObject user = graph.UserFind(id);
        string score;
        long value;
        if (id == graph.appId && request == "GET scores")
        {
            Answer(a_callback, new JObject(new JProperty("data", graph.Scores())));
        }
        else if (user == null)
        {
            Answer(a_callback, null, "404 Not Found: no object " + id);
        }
        else if (request == "GET ")
        {
            Answer(a_callback, SocialGraph.Profile(user));
        }
        else if (request == "GET picture")
        {
            // A blank texture of the asked width and height (50 by 50 when the query gives none)
            // stands in for the picture, where the SDK's answer carries the user's actual image.
            Texture2D picture = new Texture2D(QueryGet(a_query, "width", 50), QueryGet(a_query, "height", 50));
            picture.name = "picture " + id;
            Answer(a_callback, null, null, picture);
        }
        else if (request == "GET permissions" && mine)
        {
            JObject granted = new JObject(new JProperty("installed", 1));
            foreach (string permission in a_state.granted)
            {
                granted[permission] = 1;
            }
            Answer(a_callback, new JObject(new JProperty("data", new JArray(granted))));
        }
        else if (request == "GET scores")
        {
            JArray data = new JArray();
            if (graph.ScoreGet(user) != null)
            {
                data.Add(graph.ScoreEntry(user));
            }
            Answer(a_callback, new JObject(new JProperty("data", data)));
        }
        else if (request == "POST scores" && mine && a_form != null && a_form.TryGetValue("score", out score) && long.TryParse(score, out value))
        {
            graph.ScoreSet(id, value);
            EngineHost.Print("facebook: score posted " + value);
            Answer(a_callback, new JValue(true));
        }
        else if (request == "DELETE scores" && mine)
        {
            graph.ScoreSet(id, null);
            EngineHost.Print("facebook: score deleted");
            Answer(a_callback, new JValue(true));
        }
        else
        {
            Answer(a_callback, null, "400 Bad Request: " + a_method + " " + a_query);
        }
    }

    private static int QueryGet(string a_query, string a_key, int a_default)
    {
        int mark = a_query.IndexOf('?');
        foreach (string pair in mark < 0 ? new string[0] : a_query.Substring(mark + 1).Split('&'))
        {
            int value;
            string[] keyValue = pair.Split('=');
            if (keyValue.Length == 2 && keyValue[0] == a_key && int.TryParse(keyValue[1], out value))
            {
                return value;
            }
        }
        return a_default;
    }

    // Sent to the friends named in to (all of them when null), less excludeIds, up to maxRecipients.
    public static void AppRequest(string message, string[] to, string[] filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
    {
        State state = Current;
        PhoneNetwork.Post(() =>
        {
            if (state.userId == null)
            {
                Answer(callback, null, ERROR_SIGNED_OUT);
                return;
            }
            JArray ids = new JArray();
            List<string> names = new List<string>();
            foreach (JObject friend in state.Graph.Friends())
            {
                string id = (string)friend["id"];
                if ((to == null || Array.IndexOf(to, id) >= 0) && (excludeIds == null || Array.IndexOf(excludeIds, id) < 0) && (maxRecipients == null || ids.Count < maxRecipients))
                {
                    ids.Add(id);
                    names.Add((string)friend["name"]);
                }
            }
            EngineHost.Print("facebook: app request \"" + title + "\" \"" + message + "\" to " + (names.Count == 0 ? "nobody" : string.Join(", ", names)));
            Answer(callback, new JObject(new JProperty("request", (++state.sent).ToString()), new JProperty("to", ids)));
        }, () => Answer(callback, null, ERROR_OFFLINE));
    }

    // Posted on the wall of toId (the signed-in user's when empty); the fields given are printed.
    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
    {
        State state = Current;
        PhoneNetwork.Post(() =>
        {
            if (state.userId == null)
            {
                Answer(callback, null, ERROR_SIGNED_OUT);
                return;
            }
            string line = "facebook: feed post";
            string[] fields = { "to", toId, "link", link, "name", linkName, "caption", linkCaption, "description", linkDescription, "picture", picture, "source", mediaSource, "action", actionName, "action link", actionLink, "ref", reference };
            for (int i = 0; i < fields.Length; i += 2)
            {
                if (!string.IsNullOrEmpty(fields[i + 1]))
                {
                    line += " " + fields[i] + "=\"" + fields[i + 1] + "\"";
                }
            }
            if (properties != null)
            {
                foreach (KeyValuePair<string, string[]> property in properties)
                {
                    line += " " + property.Key + "=\"" + string.Join(", ", property.Value) + "\"";
                }
            }
            EngineHost.Print(line);
            string wall = string.IsNullOrEmpty(toId) ? state.userId : toId;
            Answer(callback, new JObject(new JProperty("id", wall + "_" + (++state.sent))));
        }, () => Answer(callback, null, ERROR_OFFLINE));
    }
}
