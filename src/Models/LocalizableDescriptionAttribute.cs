using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace ActivatorViewer.Models
{
    /// <summary>
    /// Generic description attribute that allows localization
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private readonly Type _resourcesType;
        private bool _isLocalized;

        /// <summary>
        /// Creates new localizable description attribute.
        /// </summary>
        /// <param name="description">Description text.</param>
        /// <param name="resourcesType">Resources type for description lookup.</param>
        public LocalizableDescriptionAttribute(string description, Type resourcesType)
        : base(description)
        {
            _resourcesType = resourcesType;
        }

        /// <summary>
        /// Returns localized description text.
        /// </summary>
        /// <returns>Localized description.</returns>
        public override string Description
        {
            get
            {
                // The lookup runs once. After that DescriptionValue holds the translation, so a
                // later culture change is not picked up by this instance.
                if (_isLocalized.Equals(false))
                {
                    _isLocalized = true;
                    Action<System.Resources.ResourceManager> action = resMan =>
                    {
                        // The original description text is used as the resource key. A missing key
                        // keeps that text as the description.
                        if ((resMan == null).Equals(false)) DescriptionValue = resMan.GetString(DescriptionValue, _resourcesType.InvokeMember("Culture", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, null, new object[] { }) as System.Globalization.CultureInfo) ?? DescriptionValue;
                    };
                    // The resources type must expose static ResourceManager and Culture
                    // properties, as the generated Strings class does.
                    action(_resourcesType.InvokeMember("ResourceManager", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty, null, null, new object[] { }) as System.Resources.ResourceManager);

                }
                return DescriptionValue;
            }
        }
    }
}
