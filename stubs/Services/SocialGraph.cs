// Stand-in for the social network's servers: the signed-in user and their friends come from a JSON data file
// (stubs/Services/facebook.json unless SocialStandIn.DataPath says otherwise); the scores posted are kept in the
// persistent data folder and read back over the file's.
// Data file: { "app_id": "...", "me": { "id", "name", "first_name", "gender", ..., "score" }, "friends": [ { "id", "name", "score" } ] }
// ("me" may be left out: signing in then fails; "score" may be left out: no score yet).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class SocialStandIn
{
    public const string FILE_NAME = "facebook.json";

    private static string s_dataPath;

    // Read at the first use after each engine reset.
    public static string DataPath
    {
        get
        {
            if (s_dataPath == null)
            {
                s_dataPath = DataPathFind();
            }
            return s_dataPath;
        }
        set { s_dataPath = value; }
    }

    // The repo's stubs/Services/facebook.json above the program or working folder, else the copy next to the program.
    private static string DataPathFind()
    {
        foreach (string start in new string[] { AppContext.BaseDirectory, Environment.CurrentDirectory })
        {
            for (DirectoryInfo folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
            {
                string path = Path.Combine(folder.FullName, "stubs", "Services", FILE_NAME);
                if (File.Exists(path))
                {
                    return path;
                }
            }
        }
        return Path.Combine(AppContext.BaseDirectory, FILE_NAME);
    }
}

internal sealed class SocialGraph
{
    private const string SCORES_FILE = "facebook-scores.json";

    public readonly string appId = "0";
    public readonly JObject me;
    private readonly List<JObject> m_users = new List<JObject>();
    private readonly Dictionary<string, long?> m_kept = new Dictionary<string, long?>();
    private readonly string m_keptPath;

    public SocialGraph()
    {
        string path = SocialStandIn.DataPath;
        if (File.Exists(path))
        {
            JObject root = JObject.Parse(File.ReadAllText(path));
            appId = (string)root["app_id"] ?? appId;
            me = root["me"] as JObject;
            if (me != null)
            {
                m_users.Add(me);
            }
            foreach (JObject friend in (root["friends"] as JArray ?? new JArray()))
            {
                m_users.Add(friend);
            }
        }
        if (!string.IsNullOrEmpty(Application.persistentDataPath))
        {
            m_keptPath = Path.Combine(Application.persistentDataPath, SCORES_FILE);
            if (File.Exists(m_keptPath))
            {
                m_kept = JsonConvert.DeserializeObject<Dictionary<string, long?>>(File.ReadAllText(m_keptPath));
            }
        }
    }

    public JObject UserFind(string a_id)
    {
        return m_users.Find(user => (string)user["id"] == a_id);
    }

    // What anyone may read of a user: the file's fields but the score.
    public static JObject Profile(JObject a_user)
    {
        JObject profile = (JObject)a_user.DeepClone();
        profile.Remove("score");
        return profile;
    }

    public long? ScoreGet(JObject a_user)
    {
        long? kept;
        string id = (string)a_user["id"];
        return m_kept.TryGetValue(id, out kept) ? kept : (long?)a_user["score"];
    }

    // A null score deletes it.
    public void ScoreSet(string a_id, long? a_score)
    {
        m_kept[a_id] = a_score;
        if (m_keptPath != null)
        {
            File.WriteAllText(m_keptPath, JsonConvert.SerializeObject(m_kept));
        }
    }

    public JObject ScoreEntry(JObject a_user)
    {
        return new JObject(new JProperty("user", new JObject(new JProperty("id", a_user["id"]), new JProperty("name", a_user["name"]))),
            new JProperty("score", ScoreGet(a_user)));
    }

    // Every user with a score, highest first (ties in file order).
    public JArray Scores()
    {
        List<JObject> scored = m_users.FindAll(user => ScoreGet(user) != null);
        JArray entries = new JArray();
        foreach (JObject user in scored.OrderByDescending(user => ScoreGet(user).Value))
        {
            entries.Add(ScoreEntry(user));
        }
        return entries;
    }

    public List<JObject> Friends()
    {
        return m_users.FindAll(user => user != me);
    }
}
