/*
 * Base for typed metagame values; each subclass reports which PropertyType it holds, which
 * conversion error messages print.
 */
namespace WeldaTix.Internal
{
    public abstract class MetagameProperty
    {
        internal enum PropertyType
        {
            Number,
            String,
            Array,
            Flag,
            Reference,
        }
        
        // The type of this property
        internal abstract PropertyType GetPropertyType();
    }
}
