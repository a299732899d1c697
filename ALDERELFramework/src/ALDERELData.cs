/*
 * The ALDEREL data the service serves: brands, families, vehicles and external apps. It travels
 * as JSON, and the app keeps the last copy in its local SQLite database.
 */
namespace ALDEREL.Framework
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Microsoft.Data.Sqlite;
	using Newtonsoft.Json;

	/// <summary>
	/// Kept in SQLite as one JSON text in the row whose ID is 1: saveToDB overwrites that row and
	/// FromDB reads it back, so only the most recent copy is ever held.
	/// </summary>
	public class ALDERELData
	{
		public List<Brand> Brands { get; set; } = new List<Brand>();
		public List<Family> Families { get; set; } = new List<Family>();
		public List<Vehicle> Vehicles { get; set; } = new List<Vehicle>();
		public List<ExternalAppInfo> ExternalApps { get; set; } = new List<ExternalAppInfo>();

		public static string DatabasePath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "alderel.db"); }
		}

		/// <summary>
		/// Orders by Name, and brands with equal names by ID; it returns a new list and leaves the
		/// list passed in unchanged.
		/// </summary>
		public List<Brand> Sort(List<Brand> brands)
		{
			return brands.OrderBy(b => b.Name).ThenBy(b => b.ID).ToList();
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}

		public static ALDERELData FromJson(string json)
		{
			return JsonConvert.DeserializeObject<ALDERELData>(json);
		}

		public static ALDERELData FromDB()
		{
			using (var connection = Open())
			using (var command = connection.CreateCommand())
			{
				command.CommandText = "SELECT Json FROM ALDERELData WHERE ID = 1";
				var json = command.ExecuteScalar() as string;
				// ExecuteScalar gives null when nothing has been saved yet, so callers get null
				// rather than an empty data set.
				return json == null ? null : FromJson(json);
			}
		}

		public static void saveToDB(ALDERELData data)
		{
			using (var connection = Open())
			using (var command = connection.CreateCommand())
			{
				// INSERT OR REPLACE with the fixed key 1 keeps the table at a single row, whether
				// or not a copy already exists.
				command.CommandText = "INSERT OR REPLACE INTO ALDERELData (ID, Json) VALUES (1, $json)";
				command.Parameters.AddWithValue("$json", data.ToJson());
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Creates the table on every open, so FromDB works on a new database before any save. The
		/// caller owns and disposes the returned connection.
		/// </summary>
		static SqliteConnection Open()
		{
			var connection = new SqliteConnection("Data Source=" + DatabasePath);
			connection.Open();
			using (var command = connection.CreateCommand())
			{
				command.CommandText = "CREATE TABLE IF NOT EXISTS ALDERELData (ID INTEGER PRIMARY KEY, Json TEXT NOT NULL)";
				command.ExecuteNonQuery();
			}
			return connection;
		}
	}
}
