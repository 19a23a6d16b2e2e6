using WeldaTix.Internal;

namespace WeldaTix
{
        /// <summary>
        /// Represents a String. It can be treated as a string using casting. Example:
        /// MetagameString m = new MetagameString();
        /// string s = ( string )m;
        /// </summary>
    public class MetagameString : MetagameProperty
    {
        /// <summary>
        /// Starts as empty text, but the internal constructor stores whatever it is given.
        /// </summary>
        string value = "";
        internal MetagameString( string value )
        {
            this.value = value;
        }

        /// <summary>
        /// Constructs an empty (empty) string
        /// </summary>
        public MetagameString()
        {
            this.value = "";
        }

        internal override PropertyType GetPropertyType()
        {
            return PropertyType.String;
        }

        public static implicit operator string( MetagameString rhs )
        {
            // Returns the stored text unchanged, with no trimming or null substitution.
            return rhs.value;
        }
    }

}
