// Stand-in for the maker's shared library: the helpers the reports call.
using System;
using System.Globalization;

namespace Bralerio.Shared
{
    /// <summary>
    /// Null handling for values read from the database.
    /// </summary>
    public class DBLibrary
    {
        /// <summary>
        /// Returns the value, or the default of the type ("" for text) where it is null.
        /// </summary>
        public static object IsNull(object value, Type type)
        {
            if (value != null && value != DBNull.Value)
            {
                return value;
            }
            if (type == typeof(string))
            {
                return string.Empty;
            }
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        /// <summary>
        /// Returns the value, or the given default where it is null.
        /// </summary>
        public static object IsNull(object value, Type type, object defaultValue)
        {
            return (value == null || value == DBNull.Value) ? defaultValue : value;
        }
    }

    /// <summary>
    /// Date helpers.
    /// </summary>
    public class DateLibrary
    {
        /// <summary>
        /// The date as yyyy-MM-dd, which both DataTable filters and SQL read in any culture.
        /// </summary>
        public static string ConvertDateToInternational(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Financial calculations; the reports only construct it.
    /// </summary>
    public class Financial
    {
    }
}
