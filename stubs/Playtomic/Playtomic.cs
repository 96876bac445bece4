// Stand-in for the Playtomic SDK (the game's server): scores are kept in a file on this machine (folder PLAYTOMIC_DIR) and listed back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Playtomic
{
	public class PDictionary : Dictionary<string, object>
	{
	}

	public class PlayerScore
	{
		public string playername;
		public string playerid;
		public long points;
		public string table;
		public PDictionary fields = new PDictionary();
		public bool allowduplicates;
	}

	public class PLeaderboardOptions
	{
		public string table;
		public string playerid;
	}

	public class PResponse
	{
		public bool success;
	}

	public static class Playtomic
	{
		// The keys and address go unused: no call ever reaches the address.
		public static void Initialize(string publicKey, string privateKey, string apiURL)
		{
			Debug.Log("Playtomic: local scores in " + Leaderboards.Dir);
		}
	}

	public static class Leaderboards
	{
		static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

		internal static string Dir
		{
			get { return Environment.GetEnvironmentVariable("PLAYTOMIC_DIR") ?? Path.Combine(AppContext.BaseDirectory, "Playtomic"); }
		}

		static string FilePath
		{
			get { return Path.Combine(Dir, "scores.json"); }
		}

		static List<PlayerScore> Load()
		{
			return File.Exists(FilePath) ? JsonSerializer.Deserialize<List<PlayerScore>>(File.ReadAllText(FilePath), json) : new List<PlayerScore>();
		}

		// Without allowduplicates a player keeps one score in a table: the new one replaces it.
		public static void Save(PlayerScore score, Action<PResponse> callback)
		{
			List<PlayerScore> scores = Load();
			if (!score.allowduplicates)
				scores.RemoveAll(s => s.table == score.table && s.playerid == score.playerid);
			scores.Add(score);
			Directory.CreateDirectory(Dir);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(scores, json));
			Debug.Log("Playtomic: saved " + score.table + " of " + score.playerid);
			callback(new PResponse { success = true });
		}

		// The scores of the table (of the player, if named), highest first.
		public static void List(PLeaderboardOptions options, Action<List<PlayerScore>, int, PResponse> callback)
		{
			List<PlayerScore> scores = Load().Where(s => s.table == options.table && (string.IsNullOrEmpty(options.playerid) || s.playerid == options.playerid))
				.OrderByDescending(s => s.points).ToList();
			Debug.Log("Playtomic: listed " + scores.Count + " of " + options.table);
			callback(scores, scores.Count, new PResponse { success = true });
		}
	}
}
