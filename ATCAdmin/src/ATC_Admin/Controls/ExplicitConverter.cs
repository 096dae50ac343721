using System;
using System.Windows.Data;
using System.Globalization;
using AtcAdminDatabase;
using System.Windows;
using AtcDataContracts;
using System.Windows.Controls;
using Common;

namespace ATC_Admin.Controls
{
    /// <summary>
    ///
    /// Converter class that passes bound values through unchanged in both directions.
    ///
    /// </summary>
    public class ExplicitConverter : IValueConverter
    {
        #region Public_Methods

        /// <summary>
        ///
        /// Returns the input value unchanged.
        ///
        /// Parameter(s):
        ///
        ///     value           Current value of the binding
        ///     targetType      Object into which value is being converted
        ///     parameter       Conversion information
        ///     culture         Culture in which value is being stored
        ///                          
        /// </summary>
        public Object Convert (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The binding value is passed through as-is, with no type conversion for targetType.
            return value;
        }

        /// <summary>
        ///
        /// Returns the value received from the GUI unchanged.
        ///
        /// </summary>
        public Object ConvertBack (Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The edited value goes back to the source unchanged.
            return value;
        }

        #endregion
    }
}
