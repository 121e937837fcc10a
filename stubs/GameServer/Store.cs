// Stands in for the game's server: its storage. Store keeps the players (their PlayerData as the game reads it, their
// sign-in, and beside it what only the server sees: merchants' and shop stock, loot waiting to be claimed, ...) and the
// guilds in players.json; Defs reads the def files the game is given in data.tar.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Store
	{
		public readonly string file;

		readonly JObject _root;

		public Store(string folder)
		{
			Directory.CreateDirectory(folder);
			file = Path.GetFullPath(Path.Combine(folder, "players.json"));
			_root = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
			foreach (string key in new string[] { "players", "registerTokens", "guilds" })
			{
				if (_root[key] == null)
				{
					_root[key] = key == "registerTokens" ? (JToken)new JObject() : new JArray();
				}
			}
		}

		public JArray Players
		{
			get { return (JArray)_root["players"]; }
		}

		// The guilds: { id, name, level, members: [{ playerId, rank, joinedUnixTime, bannerId }], activePowerups }.
		public JArray Guilds
		{
			get { return (JArray)_root["guilds"]; }
		}

		// Sign-up tokens handed out by a login that found no player: token -> { guid, social ids }.
		public JObject RegisterTokens
		{
			get { return (JObject)_root["registerTokens"]; }
		}

		public JObject FindPlayer(string key, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			foreach (JObject player in Players)
			{
				if ((string)player[key] == value)
				{
					return player;
				}
			}
			return null;
		}

		// The next number of a counter kept in the store: player ids, gear, chest, mail, fish and trade instance ids.
		public long Next(string counter)
		{
			long value = ((long?)_root[counter] ?? 0) + 1;
			_root[counter] = value;
			return value;
		}

		public void Save()
		{
			string temp = file + ".tmp";
			File.WriteAllText(temp, _root.ToString(Formatting.Indented));
			File.Move(temp, file, true);
		}
	}

	public class Defs
	{
		public readonly string folder;

		readonly Dictionary<string, KeyValuePair<DateTime, JObject>> _files = new Dictionary<string, KeyValuePair<DateTime, JObject>>();

		public Defs(string folder)
		{
			this.folder = Path.GetFullPath(folder);
		}

		// The def file <name>.json (e.g. "GlobalPlayerData", "GearDefs"), an empty object if there is none.
		public JObject File(string name)
		{
			string path = Path.Combine(folder, name + ".json");
			if (!System.IO.File.Exists(path))
			{
				return new JObject();
			}
			DateTime written = System.IO.File.GetLastWriteTimeUtc(path);
			KeyValuePair<DateTime, JObject> cached;
			if (!_files.TryGetValue(name, out cached) || cached.Key != written)
			{
				cached = new KeyValuePair<DateTime, JObject>(written, JObject.Parse(System.IO.File.ReadAllText(path)));
				_files[name] = cached;
			}
			return cached.Value;
		}

		// The entries of an array field of a def file, e.g. List("ItemDefs", "itemDefs").
		public IEnumerable<JObject> List(string name, string field)
		{
			JArray array = File(name)[field] as JArray;
			return array == null ? new JObject[0] : array.Children<JObject>();
		}

		public JObject Find(string name, string field, string idField, long id)
		{
			foreach (JObject def in List(name, field))
			{
				if (((long?)def[idField] ?? 0) == id)
				{
					return def;
				}
			}
			return null;
		}

		// data.tar: a ustar archive of every <Name>.json of the folder, each under its file name.
		public byte[] Tar()
		{
			MemoryStream tar = new MemoryStream();
			if (Directory.Exists(folder))
			{
				List<string> files = new List<string>(Directory.GetFiles(folder, "*.json"));
				files.Sort(StringComparer.Ordinal);
				foreach (string path in files)
				{
					byte[] content = System.IO.File.ReadAllBytes(path);
					byte[] header = new byte[512];
					Field(header, 0, 100, Path.GetFileName(path));
					Field(header, 100, 8, "0000644");
					Field(header, 108, 8, "0000000");
					Field(header, 116, 8, "0000000");
					Field(header, 124, 12, Convert.ToString(content.Length, 8).PadLeft(11, '0'));
					Field(header, 136, 12, Convert.ToString(new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(path)).ToUnixTimeSeconds(), 8).PadLeft(11, '0'));
					Field(header, 148, 8, "        ");
					header[156] = (byte)'0';
					Field(header, 257, 6, "ustar");
					Field(header, 263, 2, "00");
					int sum = 0;
					foreach (byte b in header)
					{
						sum += b;
					}
					Field(header, 148, 8, Convert.ToString(sum, 8).PadLeft(6, '0') + "\0 ");
					tar.Write(header, 0, 512);
					tar.Write(content, 0, content.Length);
					tar.Write(new byte[(512 - content.Length % 512) % 512], 0, (512 - content.Length % 512) % 512);
				}
			}
			tar.Write(new byte[1024], 0, 1024);
			return tar.ToArray();
		}

		static void Field(byte[] header, int offset, int length, string value)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(value);
			Array.Copy(bytes, 0, header, offset, Math.Min(bytes.Length, length));
		}
	}
}
