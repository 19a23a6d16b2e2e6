/*
 * Converts the metagame database JSON into a dictionary of MetagameVersion objects keyed by
 * version name. JsonUtility fills the nested serializable classes, whose public field names must
 * match the JSON keys. For each version, every property record is converted to a typed
 * MetagameProperty, array properties are then filled with the properties they list, and each
 * entity the version names gets a key-to-property dictionary built from those objects. An
 * exception anywhere aborts the whole parse and returns null, while a database with no versions
 * returns an empty dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using WeldaTix.Internal;

namespace WeldaTix.Internal
{
	internal class MetagameVersionParser
	{
		//
		// Utility types used to parse the JSON
		//
		[Serializable]
		class EntityLookup
		{
			public UInt64 id;
		}

		[Serializable]
		class SelectOption
		{
			public UInt64 id;
		}

		[Serializable]
		class PropertyLookup
		{
			public UInt64 id;
		}

		[Serializable]
		class Version
		{
			public UInt64 id;
			public String name;
			public EntityLookup[] entities;
			public Boolean live;
            /// <summary>
            /// Defaults to -1, and that value is passed on to MetagameVersion unless the JSON sets
            /// a revision.
            /// </summary>
            public long revision = -1;
		}

		[Serializable]
		class EntityProperty
		{
			public UInt64 id;
			public String key;
			public String type;
			public String select_value;
			public SelectOption[] select_options;
			public String number_value;
			public String text_value;
			public Boolean flag_value;
			public UInt64 reference_value;
			public PropertyLookup[] array_values;
		}
		[Serializable]
		class Entity
		{
			public UInt64 id;
			public String key;
			public PropertyLookup[] properties;
		}

		[Serializable]
		class JsonConfig
		{
			/// <summary>
			/// These field names match the top-level JSON keys, underscore included.
			/// </summary>
			public Version[] Version;
			public EntityProperty[] Entity_Property;
			public Entity[] Entity;
		}

		static private MetagameProperty EntityPropertyToConfig(EntityProperty property)
		{
			if (property.type == "number")
			{
                // A number property with no value becomes the number "0".
                if (property.number_value != null)
                {
                    return new MetagameNumber(property.number_value);
                }
                else
                {
                    return new MetagameNumber("0");
                }
			}
            else if (property.type == "select")
            {
                return new MetagameString(property.select_value);
            }
            else if (property.type == "text")
            {
                return new MetagameString(property.text_value);
            }
			else if (property.type == "array")
			{
				// Arrays start empty because their elements may not be converted yet; Parse fills
				// them in a second pass.
				return new MetagameList();
			}
			else if (property.type == "flag")
			{
				return new MetagameFlag(property.flag_value);
			}
			else if (property.type == "reference")
			{
				return new MetagameReference(property.reference_value);
			}
			// Any other type string, null included, falls through to a false flag.
			Logging.LogWarningInternal("Don't know how to deal with unexpected property type " + property.type + ". Substituting a flag instead.");
			return new MetagameFlag(false);
		}


		static private void FixupArray(MetagameList array, Dictionary<UInt64, MetagameProperty> propertyMap, PropertyLookup[] property)
		{
			foreach (PropertyLookup propertyId in property)
			{
				// Element ids missing from the property map are logged and skipped, leaving the
				// array shorter than its id list.
				if (propertyMap.ContainsKey(propertyId.id))
				{
					array.value.Add(propertyMap[propertyId.id]);
				}
				else
				{
					Logging.LogErrorInternal("Metagame parsing error: " + propertyId.id + " was not found in entity properties.");
				}
			}
		}

		/// <summary>
		/// Parse takes a metagame database in JSON format, parses it, constructs a
		/// MetagameVersion for each version in the database and returns them as a Dictionary
		/// keyed by version name.
		/// </summary>
		/// <param name="JSON"> Raw JSON data straight from the web</param>
		static public Dictionary<string, MetagameVersion> Parse(string JSON)
		{
            try
            {
                JsonConfig parsed = JsonUtility.FromJson<JsonConfig>(JSON);

                // No versions is not an error: the caller gets an empty dictionary, whereas a
                // caught exception gives null.
                if (parsed.Version == null || parsed.Version.Length == 0)
                {
                    Logging.LogInternal("Metagame database had no versions.");
                    return new Dictionary<string, MetagameVersion>();
                }

                Dictionary<UInt64, Entity> entityMap = new Dictionary<UInt64, Entity>();

                // Entities are indexed by id because versions refer to them only through
                // EntityLookup ids; a repeated entity id makes Add throw and the parse return
                // null.
                foreach (Entity entity in parsed.Entity)
                {
                    entityMap.Add(entity.id, entity);
                }

                Dictionary<string, MetagameVersion> outputConfigs = new Dictionary<string, MetagameVersion>();

                foreach (Version version in parsed.Version)
                {
                    // Here we preprocess the general properties
                    Dictionary<UInt64, MetagameProperty> generalPropertyMap = new Dictionary<UInt64, MetagameProperty>();

                    // Property objects are rebuilt for every version, so each version gets its own
                    // instances, shared only among that version's entities and arrays.
                    foreach (EntityProperty property in parsed.Entity_Property)
                    {
                        generalPropertyMap.Add(property.id, EntityPropertyToConfig(property));
                    }

                    // Second pass: every property is now in the map, so an array can list
                    // properties declared after it.
                    foreach (EntityProperty property in parsed.Entity_Property)
                    {
                        if (property.type == "array")
                        {
                            if (generalPropertyMap.ContainsKey(property.id))
                            {
                                if (generalPropertyMap[property.id].GetPropertyType() == MetagameProperty.PropertyType.Array)
                                {
                                    FixupArray((MetagameList)generalPropertyMap[property.id], generalPropertyMap, property.array_values);
                                }
                                else
                                {
                                    Logging.LogErrorInternal("Metagame parsing error: Property array " + property.id + " is unexpectedly not an array in the mapping");
                                }
                            }
                            else
                            {
                                Logging.LogErrorInternal("Metagame parsing error:  Property array " + property.id + " not present in the property map");
                            }
                        }
                    }

                    // The raw records by id supply each property's key, which is needed when
                    // entities store their properties by name.
                    Dictionary<UInt64, EntityProperty> propertyMap = new Dictionary<UInt64, EntityProperty>();

                    foreach (EntityProperty property in parsed.Entity_Property)
                    {
                        propertyMap.Add(property.id, property);
                    }

                    MetagameEntity[] entities = new MetagameEntity[version.entities.Length];

                    for (int j = 0; j < version.entities.Length; j++)
                    {
                        // An entity id that a version lists but Entity lacks throws
                        // KeyNotFoundException, ending the parse with null.
                        Entity entity = entityMap[version.entities[j].id];
                        entities[j] = new MetagameEntity(entity.id, entity.key);

                        entities[j].Properties = new Dictionary<string, MetagameProperty>();

                        foreach (PropertyLookup propertyLookup in entity.properties)
                        {
                            // Properties are stored under their key; two properties with the same
                            // key on one entity make Add throw and fail the whole parse.
                            if (propertyMap.ContainsKey(propertyLookup.id) && generalPropertyMap.ContainsKey(propertyLookup.id))
                            {
                                string key = propertyMap[propertyLookup.id].key;
                                MetagameProperty prop = generalPropertyMap[propertyLookup.id];
                                entities[j].Properties.Add(key, prop);
                            }
                            else
                            {
                                Logging.LogErrorInternal("Metagame parsing error: Can't match entity " + entity.id + " to property " + propertyLookup.id);
                            }
                        }
                    }

                    // Versions are keyed by name, so two versions with the same name also abort
                    // the parse; the numeric id is passed on as a string.
                    outputConfigs.Add(version.name, new MetagameVersion(version.name, version.id.ToString(), version.revision, entities));

                }

                return outputConfigs;
            }
            catch(Exception e)
            {
                Logging.LogErrorInternal("Failed to parse Metagame data. Exception: " + e + " JSON:" + JSON);
            }

            // Reached only after an exception has been caught and logged.
            return null;
        }
	}
}
