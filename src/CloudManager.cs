/*
 * Keeps the game's saved values in one in-memory dictionary and writes it to a tab-separated text
 * file under Application.persistentDataPath. Initialize sets the static Instance and reloads that
 * file. Save and ForceSave write into the dictionary, and the typed Load methods read it back,
 * falling back to a default when a key is missing or holds another type. Nothing reaches the disk
 * until SaveToDisk runs, which happens when the app is paused or quits.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System;

public class CloudManager : Manager {

	/// <summary>
	/// Set only by Initialize, so it stays null until Initialize has run.
	/// </summary>
	public static CloudManager Instance { get; private set; }

	private const string fileName = "save.txt";

	private Dictionary<string, object> values = new Dictionary<string, object> ();

	public override void Initialize () {
		Instance = this;
		// LoadFromDisk clears the dictionary first, so any value saved before Initialize is
		// dropped.
		LoadFromDisk ();
	}

	/// <summary>
	/// Keys are "section=name". A value a cloud sync would carry only moves forward: a stored
	/// higher number, later date or true is kept and returned. Local values and strings are
	/// always overwritten.
	/// </summary>
	public T Save<T> (T value, string key, bool cloud = false) {
		object stored;
		// The guard runs only for non-string cloud values whose key already holds a value of the
		// same type. A stored value of another type is simply overwritten.
		if (cloud && typeof (T) != typeof (string) && values.TryGetValue (key, out stored) && stored is T) {
			// Comparer<T>.Default orders numbers, dates and bools, with false before true.
			// Example: stored 120, new 80; Compare is positive, so 120 is kept and returned. A new
			// value of 150 would replace it.
			if (Comparer<T>.Default.Compare ((T)stored, value) > 0)
				return (T)stored;
		}
		values [key] = value;
		return value;
	}
	/// <summary>
	/// Skips the comparison, so a cloud value can move backward here. The cloud flag is ignored.
	/// </summary>
	public T ForceSave<T> (T value, string key, bool cloud = false) {
		values [key] = value;
		return value;
	}

	/// <summary>
	/// All the Load methods ignore the cloud flag. A missing key gives 0, 0f, false or an empty
	/// string.
	/// </summary>
	public int LoadInt (string key, bool cloud) {
		return Load (key, 0);
	}
	public float LoadFloat (string key, bool cloud) {
		return Load (key, 0f);
	}
	public bool LoadBool (string key, bool cloud) {
		return Load (key, false);
	}
	public string LoadString (string key, bool cloud) {
		return Load (key, string.Empty);
	}
	public DateTime LoadDateTime (string key, DateTime defaultValue, bool cloud = false) {
		return Load (key, defaultValue);
	}
	T Load<T> (string key, T defaultValue) {
		object stored;
		// The stored type must match exactly. A boxed int read through LoadFloat is not a float,
		// so the default comes back.
		if (values.TryGetValue (key, out stored) && stored is T)
			return (T)stored;
		return defaultValue;
	}

	//DISK
	string GetPath () {
		return Path.Combine (Application.persistentDataPath, fileName);
	}
	public void SaveToDisk () {
		// One "key<TAB>type<TAB>value" line per value.
		List<string> lines = new List<string> ();
		foreach (KeyValuePair<string, object> pair in values) {
			string type, text;
			if (pair.Value is int) {
				type = "int";
				text = ((int)pair.Value).ToString (CultureInfo.InvariantCulture);
			} else if (pair.Value is float) {
				type = "float";
				text = ((float)pair.Value).ToString (CultureInfo.InvariantCulture);
			} else if (pair.Value is bool) {
				type = "bool";
				// bool.ToString gives True or False, which bool.Parse reads back on load.
				text = pair.Value.ToString ();
			} else if (pair.Value is DateTime) {
				type = "date";
				// The round-trip format "o" keeps the DateTimeKind, and RoundtripKind restores it
				// when loading.
				text = ((DateTime)pair.Value).ToString ("o", CultureInfo.InvariantCulture);
			} else {
				type = "string";
				text = pair.Value as string;
			}
			lines.Add (pair.Key + "\t" + type + "\t" + text);
		}
		// Creates the folder if it is missing. WriteAllLines then replaces the whole file.
		Directory.CreateDirectory (Application.persistentDataPath);
		File.WriteAllLines (GetPath (), lines);
	}
	void LoadFromDisk () {
		values.Clear ();
		if (!File.Exists (GetPath ()))
			return;
		foreach (string line in File.ReadAllLines (GetPath ())) {
			// Splitting into at most three parts keeps any tabs inside a value intact, provided
			// keys hold none.
			string[] parts = line.Split ('\t', 3);
			// Any type name other than int, float, bool or date is loaded as a string.
			if (parts [1] == "int")
				values [parts [0]] = int.Parse (parts [2], CultureInfo.InvariantCulture);
			else if (parts [1] == "float")
				values [parts [0]] = float.Parse (parts [2], CultureInfo.InvariantCulture);
			else if (parts [1] == "bool")
				values [parts [0]] = bool.Parse (parts [2]);
			else if (parts [1] == "date")
				values [parts [0]] = DateTime.Parse (parts [2], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			else
				values [parts [0]] = parts [2];
		}
	}

	/// <summary>
	/// Unity calls this with true when the app goes to the background, so values are on disk even
	/// if the app is closed while paused.
	/// </summary>
	void OnApplicationPause (bool paused) {
		if (paused)
			SaveToDisk ();
	}
	void OnApplicationQuit () {
		SaveToDisk ();
	}
}
