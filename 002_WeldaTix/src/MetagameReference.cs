using WeldaTix.Internal;

namespace WeldaTix
{
    /// <summary>
    /// Represents a reference to an entity. It can be treated as a MetagameEntity using inline casting. The referenced entity is from the version of the metagame
    /// at the time. If a new metagame version is downloaded, the entity may not exist and a warning will be logged if the Metagame Reference is casted to an
    /// entity, causing an Empty MetagameEntity to be returned. Example:
    ///     MetagameReference m = new MetagameReference();
    ///     MetagameEntity entity = (MetagameEntity)m;
    /// </summary>
    public class MetagameReference : MetagameProperty
    {
        /// <summary>
        /// Entity id; the parameterless constructor uses 0 for no entity.
        /// </summary>
        ulong value;
        internal MetagameReference(ulong value)
        {
            this.value = value;
        }

        /// <summary>
        /// Creates an (empty) reference with no entity id being referenced. If this entity is interpereted as a MetagameEntity a warning will log 
        /// and the returned value will be an empty entity.
        /// </summary>
        public MetagameReference()
        {
            this.value = 0;
        }

        internal override PropertyType GetPropertyType()
        {
            return PropertyType.Reference;
        }

        public static implicit operator MetagameEntity( MetagameReference rhs )
        {
            // The lookup uses whichever metagame version is current at cast time, so a newer
            // download can change or drop the target.
            Internal.MetagameVersion version = AssetDeployment.GetMetagameVersionDatabase();
            if ( version != null )
            {
                MetagameEntity entity = version.GetEntity( rhs.value );
                if ( entity != null )
                    return entity;
            }
            // Both a missing version database and an unknown id fall back to an empty entity
            // instead of throwing.
            Logging.LogWarning( "Reference property does not point to an entity in the current metagame version. Returning empty entity" );
            return MetagameEntity.CreateEmptyEntity();
        }
    }
}
