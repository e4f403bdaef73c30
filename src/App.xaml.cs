/*
 * Sets the thread culture from the saved Language setting when the application starts, and saves
 * all settings when it exits. An empty Language setting becomes en-US first, so that default is
 * saved at exit and reused on the next run.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows;

namespace ActivatorViewer
{
    /// <summary>
    /// Логика взаимодействия для App.xaml.
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            Startup += (sender, e) =>
            {
                if (string.IsNullOrEmpty(ActivatorViewer.Properties.Settings.Default.Language))
                    ActivatorViewer.Properties.Settings.Default.Language = "en-US";

                Action<CultureInfo> action = culture =>
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                };
                // A Language value that CultureInfo cannot resolve as a culture name throws here
                // during startup.
                action(new CultureInfo(ActivatorViewer.Properties.Settings.Default.Language));
            };

            Exit += (sender, e) =>
            {
                ActivatorViewer.Properties.Settings.Default.Save();
            };
        }
    }
}
