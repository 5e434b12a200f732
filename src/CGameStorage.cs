/*
 * Keeps the resumable game in a static key-value dictionary that is mirrored to game.json in the
 * persistent data path, with the file's hash held through CApplication. Load accepts the file only
 * when its hash matches and otherwise calls Delete. The typed Get and Set methods change memory
 * only, until Save writes the JSON and records its new hash.
 */
using System.IO;
using System.Diagnostics;
using UnityEngine;

public class CGameStorage {
	
	private const string DEBUG_PRINT_SCOPE = "GS";
	
	//--------------------------------------------------
	
	private static CDictionary s_dictionary = new CDictionary();
	private static bool s_validIs = false;
	
	public static bool ValidIs() {
		return s_validIs;
	}
	
	public static void Load() {
		s_validIs = false;
		string l_path = PathJsonGet();
		if (File.Exists(l_path)) {
			string json = File.ReadAllText(l_path);
			string integrity = CApplication.GameIntegrityGet();
			// If the file is missing or the hash does not match, s_validIs stays false, and the
			// Delete below clears the file, the stored hash and the dictionary.
			if (CStorage.HashVerify(json, integrity)) {
				s_dictionary.JsonDeserialize(json);
				s_validIs = true;
			}
		}
		if (!s_validIs) {
			Delete();
		}
	}
	
	public static void Save() {
		if (s_dictionary == null) {
			return;
		}
		string path = PathJsonGet();
		string json = s_dictionary.JsonSerialize();
		// Integrity
		string integrity = CStorage.HashCompute(json);
		// The file is written first, and only then is the new hash stored for the next Load to
		// check against.
		File.WriteAllText(path, json);
		CApplication.GameIntegritySet(integrity);
	}
	
	public static void Delete() {
		string path = PathJsonGet();
		if (File.Exists(path)) {
			File.Delete(path);
		}
		CApplication.GameIntegritySet(string.Empty);
		s_dictionary.Clear();
		s_validIs = false;
	}
	
	private static string PathJsonGet() {
		return Application.persistentDataPath + "/game.json";
	}
	
	public static int Get(string a_key, int a_valueDefault) {
		return s_dictionary.Get(a_key, a_valueDefault);
	}
	
	public static void Set(string a_key, int a_value) {
		s_dictionary.Set(a_key, a_value);
	}
	
	public static long Get(string a_key, long a_valueDefault) {
		return s_dictionary.Get(a_key, a_valueDefault);
	}
	
	public static void Set(string a_key, long a_value) {
		s_dictionary.Set(a_key, a_value);
	}
	
	public static string Get(string a_key, string a_valueDefault) {
		return s_dictionary.Get(a_key, a_valueDefault);
	}
	
	public static void Set(string a_key, string a_value) {
		s_dictionary.Set(a_key, a_value);
	}
	
	public static bool Check(string a_key) {
		return s_dictionary.Check(a_key);
	}
	
	// DEBUG
	[Conditional("DEBUG_CONSOLE")]
	private static void DebugPrint(string a_message) {
	}
	
}
