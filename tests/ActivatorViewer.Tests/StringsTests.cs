/*
 * Checks the program's interface texts in three cultures. It checks that the Description labels of
 * two enum values follow the current UI culture, that every key in the invariant resources has a
 * non-blank Russian and Greek text, and that the Filter string splits into label and pattern pairs
 * covering both file types. The test that switches the thread's UI culture puts it back
 * afterwards.
 */
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using ActivatorViewer.Models;
using ActivatorViewer.Resources;
using Xunit;

namespace ActivatorViewer.Tests
{
    /// <summary>
    /// The interface texts in the three languages the program offers.
    /// </summary>
    public class StringsTests
    {
        /// <summary>
        /// Finds the enum field named by value.ToString() and reads its one DescriptionAttribute;
        /// Single throws if the field has none.
        /// </summary>
        private static string Description(object value) =>
            ((DescriptionAttribute)value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false).Single()).Description;

        [Theory]
        [InlineData("en-US", "Discharge", "Hardware error")]
        [InlineData("ru-RU", "Разряд", "Аппаратная ошибка")]
        [InlineData("el-GR", "Εκφόρτιση", "Σφάλμα υλικού")]
        public void EnumLabelsFollowTheInterfaceLanguage(string culture, string discharge, string hardwareError)
        {
            CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                Assert.Equal(discharge, Description(ModeWork.Discharge));
                Assert.Equal(hardwareError, Description(StateCommand.Hardware_Error));
            }
            finally
            {
                // Restoring in finally keeps a failed assertion from leaving the changed culture
                // on the thread for later tests.
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Theory]
        [InlineData("ru-RU")]
        [InlineData("el-GR")]
        public void EveryKeyIsTranslated(string culture)
        {
            // With tryParents false there is no fallback to parent or invariant resources, so a
            // missing translation cannot be hidden by the default text.
            ResourceSet translation = Strings.ResourceManager.GetResourceSet(new CultureInfo(culture), true, false);
            Assert.NotNull(translation);
            foreach (DictionaryEntry entry in Strings.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, false))
                Assert.False(string.IsNullOrWhiteSpace(translation.GetString((string)entry.Key)), $"{entry.Key} has no {culture} text");
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("ru-RU")]
        [InlineData("el-GR")]
        public void FilterPairsLabelsWithPatternsForBothFileTypes(string culture)
        {
            // The Filter text alternates label and patterns: for example, "Files|*.act;*.jac"
            // splits into two parts, and the odd part yields the patterns *.act and *.jac.
            string[] parts = Strings.ResourceManager.GetString("Filter", new CultureInfo(culture)).Split('|');
            Assert.Equal(0, parts.Length % 2);
            string[] patterns = parts.Where((part, index) => index % 2 == 1).SelectMany(part => part.Split(';')).ToArray();
            Assert.Contains("*.act", patterns);
            Assert.Contains("*.jac", patterns);
            Assert.DoesNotContain(parts, string.IsNullOrWhiteSpace);
        }
    }
}
