/*
 * Holds one named, revisioned version of metagame entities and answers lookups into it. The
 * constructor indexes the same entities twice, by key and by numeric ID. Each typed getter takes a
 * path whose first element picks an entity by key and whose remaining elements go to that entity's
 * GetProperty.
 */
using System;
using System.Collections.Generic;

namespace WeldaTix.Internal
{
	internal class MetagameVersion
	{
		Dictionary<string, MetagameEntity> entitiesMap;
		Dictionary<ulong, MetagameEntity> entitiesByID;
        public readonly string name;
        public readonly string id;
        public readonly long revision;

		public MetagameVersion(string name, string id, long rev, MetagameEntity[] entities)
		{
            this.name = name;
            this.id = id;
            this.revision = rev;
			this.entitiesMap = new Dictionary<string, MetagameEntity>();

			// Dictionary.Add throws on a repeated key, so two entities sharing a key, or later an
			// ID, make construction fail.
			foreach (MetagameEntity entity in entities)
			{
				this.entitiesMap.Add(entity.Key, entity);
			}

			this.entitiesByID = new Dictionary<ulong, MetagameEntity>();

			foreach (MetagameEntity entity in entities)
			{
				this.entitiesByID.Add(entity.ID, entity);
			}
		}

        public string GetName()
        {
            return name;
        }


		/// <summary>
		/// Drops the first element, so ["hero","stats","hp"] gives ["stats","hp"]; an empty array
		/// comes back as it is.
		/// </summary>
		static private string[] RestOfPath(string[] path)
		{
			// Copy everything after first element
			if (path.Length > 0)
			{
				List<string> list = new List<string>(path);
				list.RemoveAt(0);
				string[] restOfPath = new string[path.Length - 1];
				list.CopyTo(restOfPath);
				return restOfPath;
			}
			return path;
		}


		private T GetProperty<T>(params string[] path) where T : class, new()
		{
			if (entitiesMap.ContainsKey(path[0]))
			{
				MetagameEntity entity = entitiesMap[path[0]];

				string[] restOfPath = RestOfPath(path);

				return entity.GetProperty<T>(restOfPath);
			}
			else
			{

                Logging.LogWarning("Couldn't find entity property: " + path[0] + "." + path[1] + "... - an entity with this key doesn't exist in the current metagame version.");
				// A missing entity yields a new default T rather than null, after a warning.
				return new T();
			}
		}

		public MetagameNumber GetNumber(params string[] path)
		{
			return GetProperty<MetagameNumber>(path);
		}

		public MetagameString GetString(params string[] path)
		{
			return GetProperty<MetagameString>(path);
		}

		/// <summary>
		/// Enums are stored as strings, so this is the same lookup as GetString.
		/// </summary>
		public MetagameString GetEnum(params string[] path)
		{
			return GetString(path);
		}

		public MetagameList GetArray(params string[] path)
		{
			return GetProperty<MetagameList>(path);
		}

		public MetagameFlag GetFlag(params string[] path)
		{
			return GetProperty<MetagameFlag>(path);
		}

		public MetagameEntity GetEntity(params string[] path)
		{
			// Only the first path element is used; any further elements are ignored.
			if (entitiesMap.ContainsKey(path[0]))
			{
				return entitiesMap[path[0]];
			}
			else
			{
				Logging.LogWarning("Couldn't find entity: " + path[0] + "... - an entity with this key doesn't exist in the current metagame version.");
                return MetagameEntity.CreateEmptyEntity();
			}
		}

        public MetagameEntity GetEntity(ulong id)
        {
            if (entitiesByID.ContainsKey(id))
            {
                return entitiesByID[id];
            }
            else
            {
                // Unlike the key lookup, a missing ID gives null rather than an empty entity.
                return null;
            }
        }
	}
}
