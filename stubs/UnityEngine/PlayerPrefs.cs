// Stand-in for the Unity engine, which is not rebuilt here: PlayerPrefs as a store that outlives a
// run, in PlayerPrefs.txt in the working directory, one key a line.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public static class PlayerPrefs {
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, object> store;

		// Read at first use.
		static Dictionary<string, object> values {
			get {
				if(store == null) {
					store = new Dictionary<string, object>();
					if(File.Exists(FileName)) {
						foreach(string line in File.ReadAllLines(FileName)) {
							string[] parts = line.Split('\t');
							if(parts[1] == "int") {
								store[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
							} else if(parts[1] == "float") {
								store[parts[0]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
							} else {
								store[parts[0]] = parts[2];
							}
						}
					}
				}
				return store;
			}
		}

		internal static void Forget() {
			store = null;
		}

		public static int GetInt(string key) {
			object value;
			return values.TryGetValue(key, out value) && value is int ? (int)value : 0;
		}

		public static void SetInt(string key, int value) {
			values[key] = value;
		}

		public static float GetFloat(string key) {
			object value;
			return values.TryGetValue(key, out value) && value is float ? (float)value : 0;
		}

		public static void SetFloat(string key, float value) {
			values[key] = value;
		}

		public static string GetString(string key) {
			object value;
			return values.TryGetValue(key, out value) && value is string ? (string)value : string.Empty;
		}

		public static void SetString(string key, string value) {
			values[key] = value;
		}

		public static bool HasKey(string key) {
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key) {
			values.Remove(key);
		}

		public static void DeleteAll() {
			values.Clear();
		}

		/// <summary>
		/// Only this writes the file; Unity also writes the prefs when the application quits.
		/// </summary>
		public static void Save() {
			var lines = new List<string>();
			foreach(KeyValuePair<string, object> pair in values) {
				string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				lines.Add(pair.Key + "\t" + type + "\t" + string.Format(CultureInfo.InvariantCulture, "{0:R}", pair.Value));
			}
			File.WriteAllLines(FileName, lines);
		}
	}
}
