/*
 * Stores a metagame number as text and converts it on each implicit cast to double, float, int,
 * uint, long or ulong. When the text cannot be parsed as the target type, the failure is logged
 * with its exception and the cast yields 0 instead of throwing.
 */
using WeldaTix.Internal;

namespace WeldaTix
{
        /// <summary>
        /// Represents a number, it can be treated as a double, float, long, uint, or ulong as expected using inline casting.
        /// If the underlying type doesn't match what it is being casting into an error is logged and it returns 0. Example:
        /// MetagameNumber m = new MetagameNumber();
        /// Debug.Log ( ( float )m );
        /// </summary>
    public class MetagameNumber : MetagameProperty
    {
        /// <summary>
        /// Parsed afresh on every cast; no numeric result is kept.
        /// </summary>
        string value;
        /// <summary>
        /// Internal, so only code in this assembly creates numbers from raw text; the text is not
        /// validated until a cast.
        /// </summary>
        internal MetagameNumber(string value)
        {
            this.value = value;
        }

        /// <summary>
        /// Creates an empty number ( set to 0 ) 
        /// </summary>
        public MetagameNumber()
        {
            // "0" parses for every target type, so an empty number casts to zero without logging.
            this.value = "0";
        }

        internal override PropertyType GetPropertyType()
        {
            return PropertyType.Number;
        }

        /// <summary>
        /// Double and float accept fractions and exponents, such as "1.5e3" giving 1500.
        /// </summary>
        public static implicit operator double( MetagameNumber rhs )
        {
            try
            {
                // The text is read with the invariant culture, whatever the device locale.
                return double.Parse( rhs.value, System.Globalization.CultureInfo.InvariantCulture );
            } 
            catch( System.Exception e )
            {
                Logging.LogError( "Metagame property of type " + rhs.GetPropertyType().ToString() + " cannot be converted to a double, defaulting value to 0.0." + " Exception: " + e );
                // Returning 0 instead of rethrowing lets game code keep running on bad config
                // data; the error log is the only trace.
                return 0;
            }
        }

        public static implicit operator float( MetagameNumber rhs )
        {
            try
            {
                return float.Parse( rhs.value, System.Globalization.CultureInfo.InvariantCulture );
            }
            catch( System.Exception e )
            {
                Logging.LogError( "Metagame property of type " + rhs.GetPropertyType().ToString() + " cannot be converted to a float, defaulting value to 0.0f." +" Exception: " + e );
                return 0;
            }
        }

        /// <summary>
        /// Integer casts parse with the current culture and accept no fraction: "3.5" throws
        /// FormatException, which is logged and returned as 0.
        /// </summary>
        public static implicit operator int( MetagameNumber rhs )
        {
            try
            {
                return int.Parse( rhs.value );
            } 
            catch( System.Exception e )
            {
                Logging.LogError( "Metagame property of type " + rhs.GetPropertyType().ToString() +
                    " cannot be converted to a int, defaulting value to 0." + " Exception: " + e );
                return 0;
            }
        }

        /// <summary>
        /// Negative text such as "-1" overflows uint and gives 0 after logging.
        /// </summary>
        public static implicit operator uint( MetagameNumber rhs )
        {
            try
            {
                return uint.Parse( rhs.value );
            } 
            catch( System.Exception e )
            {
                Logging.LogError( "Metagame property of type " + rhs.GetPropertyType().ToString() +
                    " cannot be converted to a uint, defaulting value to 0." + " Exception: " + e );
                return 0;
            }
        }

        /// <summary>
        /// Wider than int: "5000000000" overflows the int cast but parses here.
        /// </summary>
        public static implicit operator long( MetagameNumber rhs )
        {
            try {
                return long.Parse( rhs.value );
            } 
            catch( System.Exception e )
            {
                Logging.LogError( "Metagame property of type " + rhs.GetPropertyType().ToString() +
                    " cannot be converted to a long, defaulting value to 0." + " Exception: " + e );
                return 0;
            }
        }

        /// <summary>
        /// Like uint, rejects negative text; values up to 18446744073709551615 parse.
        /// </summary>
        public static implicit operator ulong( MetagameNumber rhs )
        {
            try
            {
                return ulong.Parse( rhs.value );
            } 
            catch( System.Exception e )
            {
                Logging.LogError( "Metagame property of type " + rhs.GetPropertyType().ToString() +
                    " cannot be converted to a ulong, defaulting value to 0." + " Exception: " + e );
                return 0;
            }
        }
    }
}
