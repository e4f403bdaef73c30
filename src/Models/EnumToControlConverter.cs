using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Media3D;

namespace ActivatorViewer.Models
{
    /// <summary>
    /// Enum to control converter allows to display localized controls when 
    /// combining it with LocalizableDescriptionAttribute.
    /// </summary>
    public class EnumToControlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses the first DescriptionAttribute when it has text, and falls back to the enum
            // name otherwise.
            Func<FieldInfo, string> func = fi => fi == null ? string.Empty : new Func<DescriptionAttribute[], string>(attributes =>
            {
                string s;
                if (attributes.Length != 0 && string.IsNullOrEmpty(attributes[0].Description).Equals(false))
                    s = attributes[0].Description;
                else
                    s = value.ToString();
                return s;

            })((DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false));
            // A null value, or a value whose name is not a field, converts to an empty string.
            return func(value?.GetType().GetField(value?.ToString() ?? string.Empty));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable<FieldInfo> literals = targetType.GetFields().Where(@field => @field.IsLiteral);
            // Matches by localized description text among the enum's constants and returns that
            // constant's enum value, or null when no description matches.
            return literals.FirstOrDefault(@field => @field.GetCustomAttributes(typeof(DescriptionAttribute), false).Any(attribute => ((DescriptionAttribute)attribute).Description.Equals(value)))?.GetValue(null);
        }

    }
}
