using WeldaTix.Internal;
using System;
using System.Collections.Generic;

namespace WeldaTix
{
    /// <summary>
    /// Loaded Metagame entity (as opposed to MetagameReference).
    /// </summary>
    [Serializable]
    public class MetagameEntity
    {
        private string key;
        private ulong id; // Internal to gw
        private Dictionary<string, Internal.MetagameProperty> properties;

        /// <summary>
        /// The name of this entity, defined by Metagame
        /// </summary>
        public string Key { get { return key; } }

        internal Dictionary<string, Internal.MetagameProperty> Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        internal ulong ID
        {
            get { return id; }
        }

        /// <summary>
        /// Creates empty entity
        /// </summary>
        internal static MetagameEntity CreateEmptyEntity()
        {
            return new MetagameEntity();
        }

        /// <summary>
        /// Creates empty entity, for internal use only i.e. config default
        /// </summary>
        public MetagameEntity()
        {
            key = "";
            id = 0;
        }

        internal MetagameEntity(ulong id, string key)
        {
            this.key = key;
            this.id = id;
        }

        /// <summary>
        /// Drops the first key, for example {"a","b","c"} becomes {"b","c"}. An empty path is
        /// returned as it is.
        /// </summary>
        static private string[] RestOfPath(string[] path)
        {
            if (path.Length > 0)
            {
                var remainingPath = new List<string>(path);
                remainingPath.RemoveAt(0);
                var retPath = new string[path.Length - 1];
                remainingPath.CopyTo(retPath);
                return retPath;
            }
            return path;
        }

        /// <summary>
        /// Each key but the last must name a reference property, and the walk follows it into the
        /// referenced entity. Any lookup failure returns a default-constructed T rather than null.
        /// </summary>
        internal T GetProperty<T>(params string[] path) where T : class, new()
        {
            if (path.Length > 0)
            {
                // An empty entity has no dictionary, since the constructors leave it null.
                if (properties != null && properties.ContainsKey(path[0]))
                {
                    if (path.Length > 1)
                    {
                        MetagameReference reference = properties[path[0]] as MetagameReference;
                        if (reference != null)
                        {
                            // The reference converts implicitly to the entity it points to.
                            MetagameEntity referencedEntity = reference;
                            return referencedEntity.GetProperty<T>(RestOfPath(path));
                        }
                    }
                    else
                    {
                        // An exact type match is returned directly. A reference is only accepted
                        // below when the caller asked for an entity.
                        T prop = properties[path[0]] as T;
                        if (prop != null)
                        {
                            return prop;
                        }
                        MetagameReference refProp = properties[path[0]] as MetagameReference;
                        if (refProp != null)
                        {
                            T entity = (MetagameEntity)refProp as T;
                            if (entity != null)
                            {
                                return entity;
                            }
                        }
                        Logging.LogWarning("Invalid requested type for property: " + path[0] + " (Property type is " + properties[path[0]].GetPropertyType() + ")");
                    }
                }
                else
                {
                    Logging.LogWarning("Couldn't find entity property: " + key + "." + path[0]);
                }
            }
            else
            {
                Logging.LogWarning("Require at least one key in path to extract property");
            }
            // Failures return empty values, for example a MetagameNumber from its default
            // constructor, so chained calls do not hit null.
            return new T();
        }

        /// <summary>
        /// Gets a MetagameNumber object associated with this entity
        /// </summary>
        /// <param name="path">A list of strings which is Metagame entities linked together to get to the property you want from this one.</param>
        /// <returns>MetagameNumber object at specified path in entity</returns>
        public MetagameNumber GetNumber(params string[] path)
        {
            return GetProperty<MetagameNumber>(path);
        }

        /// <summary>
        /// Similar to GetNumber, returns a MetagameString object
        /// </summary>
        public MetagameString GetString(params string[] path)
        {
            return GetProperty<MetagameString>(path);
        }

        /// <summary>
        /// Similar to GetNumber, returns a MetagameList object
        /// </summary>
        public MetagameList GetList(params string[] path)
        {
            return GetProperty<MetagameList>(path);
        }

        /// <summary>
        /// Similar to GetNumber, returns a MetagameFlag object
        /// </summary>
        public MetagameFlag GetFlag(params string[] path)
        {
            return GetProperty<MetagameFlag>(path);
        }

        /// <summary>
        /// Similar to GetNumber, returns a MetagameEntity object. If the path does not contain a reference property, an empty entity is returned.
        /// </summary>
        public MetagameEntity GetEntity(params string[] path)
        {
            return GetProperty<MetagameEntity>(path);
        }
    }
}
