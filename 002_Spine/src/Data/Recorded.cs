using System.Text.Json;
using UnityEngine;

namespace Data {
	/// <summary>
	/// An object whose progress (record) is kept apart from the data asset: SaveContext writes it
	/// as JSON to PlayerPrefs under "RECORD_" + key, and LoadContext reads it back, or gives a
	/// fresh record with its defaults when none was saved.
	/// </summary>
	public class Recorded<R> where R : new() {
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public string key;
		public R record = new R();

		public void SaveContext() {
			PlayerPrefs.SetString("RECORD_" + key, JsonSerializer.Serialize(record, options));
			PlayerPrefs.Save();
		}

		public void LoadContext() {
			string json = PlayerPrefs.GetString("RECORD_" + key, "");
			record = json == "" ? new R() : JsonSerializer.Deserialize<R>(json, options);
		}
	}
}
