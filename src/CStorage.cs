/*
 * Persists a key-value CDictionary as JSON under Application.persistentDataPath, next to a second
 * file holding an MD5 hash of that JSON. Load must run before Save or HashCompute, because it
 * creates the MD5 instance they use. Load reads both files and deserializes only when the stored
 * hash matches. Get and Set only change memory; changes reach disk on Save.
 */
using UnityEngine;

using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Diagnostics;

public class CStorage
{
    private const string DEBUG_PRINT_SCOPE = "AS";
    private const string KEY = "STORAGE_KEY_PLACEHOLDER";


    // CORE ----------------------------------------------------------
    public static void Load()
    {
        s_algorithm = MD5.Create();

        string pathJson = PathJsonGet();
        string pathIntegrity = PathIntegrityGet();

        if (File.Exists(pathJson) && File.Exists(pathIntegrity))
        {
            string json = File.ReadAllText(pathJson);
            string hash = File.ReadAllText(pathIntegrity);

            // If the hash does not match or either file is missing, the dictionary is left
            // unchanged.
            if (HashVerify(json, hash))
            {
                s_dictionary.JsonDeserialize(json);
            }
        }
    }

    public static void Save()
    {
        if (s_dictionary == null)
        {
            return;
        }

        string pathJson = PathJsonGet();
        string pathIntegrity = PathIntegrityGet();

        string json = s_dictionary.JsonSerialize();
        string hash = HashCompute(json);

        // The JSON is written before its hash, and each call replaces the whole file.
        File.WriteAllText(pathJson, json);
        File.WriteAllText(pathIntegrity, hash);
    }

    private static string PathJsonGet()
    {
        return Application.persistentDataPath + "/storage.json";
    }

    private static string PathIntegrityGet()
    {
        return Application.persistentDataPath + "/storage.dat";
    }

    public static string HashCompute(string a_input)
    {
        // The hash mixes the JSON with a constant and the device identifier, so a file copied from
        // another device fails verification.
        string key = a_input + KEY + SystemInfo.deviceUniqueIdentifier;

        byte[] bytes = Encoding.UTF8.GetBytes(key);
        byte[] binary = s_algorithm.ComputeHash(bytes);

        StringBuilder output = new StringBuilder();

        // Each of MD5's 16 bytes becomes two lowercase hex digits, giving a 32-character string.
        for (int i = 0; i < binary.Length; i++)
        {
            output.Append(binary[i].ToString("x2"));
        }

        return output.ToString();
    }

    public static bool HashVerify(string a_input, string a_hash)
    {
        string hash = HashCompute(a_input);
        // The comparison is ordinal and case-insensitive, so uppercase hex is accepted too.
        StringComparer comparer = StringComparer.OrdinalIgnoreCase;

        if (0 == comparer.Compare(a_hash, hash))
        {
            return true;
        }

        return false;
    }

    // Int
    public static int Get(string a_key, int a_valueDefault)
    {
        return s_dictionary.Get(a_key, a_valueDefault);
    }

    public static void Set(string a_key, int a_value)
    {
        s_dictionary.Set(a_key, a_value);
    }

    // Long
    public static long Get(string a_key, long a_valueDefault)
    {
        return s_dictionary.Get(a_key, a_valueDefault);
    }

    public static void Set(string a_key, long a_value)
    {
        s_dictionary.Set(a_key, a_value);
    }

    // String
    public static string Get(string a_key, string a_valueDefault)
    {
        return s_dictionary.Get(a_key, a_valueDefault);
    }

    public static void Set(string a_key, string a_value)
    {
        s_dictionary.Set(a_key, a_value);
    }

    // COMMON
    public static bool Check(string a_key)
    {
        return s_dictionary.Check(a_key);
    }

    [Conditional("DEBUG_CONSOLE")]
    private static void DebugPrint(string a_message)
    {
    }

    private static MD5 s_algorithm = null;
    private static CDictionary s_dictionary = new CDictionary();
}
