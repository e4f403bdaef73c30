/*
 * Root view model of the main window: it holds the open tabs and the selected index, switches the
 * UI language, and exposes static routed-command handlers. Most handlers receive this view model
 * as the command parameter, while CloseCommand reads it from the sender's DataContext and takes
 * the tab to close as its parameter.
 */
using ActivatorViewer.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ActivatorViewer.ViewModels
{
	internal class MainViewModel : BaseViewModel
	{
		public ObservableCollection<ActivatorViewModel> ListTabItems { get; set; } = new ObservableCollection<ActivatorViewModel>();

		/// <summary>
		/// -1 means no tab is selected.
		/// </summary>
		public int Index { get; set; } = -1;

		public Dictionary<string, string> ListLanguages { get; } = new Dictionary<string, string> { { "en-US", "English" }, { "ru-RU", "Русский" }, { "el-GR", "Ελληνικά" } };

		public MainViewModel() { }

		public KeyValuePair<string, string> Language
		{
			// The UI culture is matched by its two-letter prefix, so "en-GB" selects English; with
			// no match the default pair, with null key and value, is returned.
			get => ListLanguages.Where(item => System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Substring(0, 2).Equals(item.Key.Substring(0, 2))).FirstOrDefault();
			set
			{
				// Only a different language acts: both thread cultures switch, the choice is saved
				// to settings, and the window's content is rebuilt as a new MainView under the new
				// culture.
				if (Language.Equals(value).Equals(false))
				{
					System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(value.Key);
					System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(value.Key);
					Properties.Settings.Default.Language = value.Key;
					Properties.Settings.Default.Save();
					Application.Current.MainWindow.Content = new Views.MainView();
					Application.Current.MainWindow.Title = Resources.Strings.Title;
				}
			}
		}

		public static ExecutedRoutedEventHandler Load
		{
			get => new ExecutedRoutedEventHandler((sender, e) =>
			{
				Action<MainViewModel, Microsoft.Win32.OpenFileDialog> action = (vm, openFileDialog) =>
				{
					if ((vm == null).Equals(false) && openFileDialog.ShowDialog().Value)
					{
						// If a file fails to load, tabs added for earlier files stay, and the
						// message box shows the error and its stack trace.
						try
						{
							// Each chosen file reuses the tab with the same FileName or gets a new
							// one, and Index becomes the tab of the last file chosen.
							vm.Index = openFileDialog.FileNames.Select((name, index) =>
							{
								Func<ActivatorViewModel, int> func = item =>
								{
									if (item == null)
									{
										// Only this file is opened for reading, and its stream is
										// disposed once the tab is built.
										using (System.IO.Stream fileStream = System.IO.File.OpenRead(name)) { vm.ListTabItems.Add(new ActivatorViewModel(fileStream, name)); }
										return vm.ListTabItems.Count - 1;
									}
									else
									{
										return vm.ListTabItems.IndexOf(item);
									}
								};
								return func(vm.ListTabItems.Where(item => item.FileName.Equals(name)).FirstOrDefault());
							}).Last();
							// Index is a plain auto-property, so the change is announced here by
							// hand.
							vm.RaisePropertyChanged("Index");
						}
						catch (Exception ex) { MessageBox.Show(ex.StackTrace, ex.Message, MessageBoxButton.OK); }
					}
				};
				action(e.Parameter as MainViewModel, new Microsoft.Win32.OpenFileDialog() { Filter = Resources.Strings.Filter, Multiselect = true });
			});
		}

		public static ExecutedRoutedEventHandler ViewChart
		{
			get => new ExecutedRoutedEventHandler((sender, e) =>
			{
				Action<MainViewModel> action = vm =>
				{
					if ((vm == null).Equals(false))
						new ChartsView { DataContext = new ChartsViewModel(vm.ListTabItems), }.ShowDialog();
				};
				action(e.Parameter as MainViewModel);
			});
		}

		public static CanExecuteRoutedEventHandler CanViewChart
		{
			get => new CanExecuteRoutedEventHandler((sender, e) =>
			{
				// Charts are offered only when some tab holds a command whose State is anything
				// other than Not_Executed.
				Func<MainViewModel, bool> func = vm => (vm?.ListTabItems.Count ?? 0) > 0 && vm.ListTabItems.Any(item => item.Commands.Count > 0 && item.Commands.Any(command => command.State.Equals(Models.StateCommand.Not_Executed).Equals(false)));
				e.CanExecute = func(e.Parameter as MainViewModel);
				e.Handled = true;
			});
		}

		public static ExecutedRoutedEventHandler CloseCommand
		{
			get => new ExecutedRoutedEventHandler((sender, e) =>
			{
				Action<MainViewModel> action = vm =>
				{
					// When the last tab is selected, Index steps back first so it still points at
					// a tab after removal; closing the only tab leaves -1.
					if (vm.Index.Equals(vm.ListTabItems.Count - 1))
						vm.Index--;
					vm.ListTabItems.Remove(e.Parameter as ActivatorViewModel);
				};
				action((sender as MainView).DataContext as MainViewModel);
			});
		}

		public static ExecutedRoutedEventHandler HelpExecuted
		{
			get => new ExecutedRoutedEventHandler((sender, e) => {
				Action<AboutView> action = dlg => dlg.ShowDialog();
				action(new AboutView());
			});
		}

		public static ExecutedRoutedEventHandler Close
		{
			get => new ExecutedRoutedEventHandler((sender, e) => Application.Current.MainWindow.Close());
		}
	}
}
