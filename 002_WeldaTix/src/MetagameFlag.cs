/*
 * Holds a boolean metagame property and converts implicitly to bool, so a flag from GetFlag can be
 * tested directly.
 */
namespace WeldaTix
{
    /// <summary>
    /// A flag object, containing a boolean
    /// </summary>
    public class MetagameFlag : Internal.MetagameProperty
    {
        private bool value;

        internal MetagameFlag(bool value)
        {
            this.value = value;
        }
        /// <summary>
        /// Yields false; GetFlag returns such a flag when the lookup fails.
        /// </summary>
        public MetagameFlag()
        {
            this.value = false;
        }

        internal override PropertyType GetPropertyType()
        {
            return PropertyType.Flag;
        }
        //Implicit conversions
        public static implicit operator bool(MetagameFlag rhs)
        {
            return rhs.value;
        }
    }
}
