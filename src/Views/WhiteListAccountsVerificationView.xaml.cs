/*
 * Code-behind for a grid view that keeps its grid layout and its window's size and position
 * between openings. On Loaded it sets a minimum window size, restores the saved window geometry
 * and then the grid layout. On Unloaded it saves the grid layout and serializes the window
 * geometry to XML; both are keyed by this class's name and stored through the view model. Grid
 * events keep the view model's selection state current, and the number column sorts by its numeric
 * part.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using Prism.Commands;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Window = System.Windows.Window;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Interfaces;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    public partial class WhiteListAccountsVerificationView : UserControl, ICustomZoomAreas
    {
		public WhiteListAccountsVerificationViewModel ViewModel { get; set; }

		public WhiteListAccountsVerificationView(WhiteListAccountsVerificationViewModel viewModel)
		{
			InitializeComponent();

			this.DataContext = ViewModel = viewModel;
			// The view model closes the dialog by executing this command, which runs CloseWindow
			// below.
			ViewModel.CloseView = new DelegateCommand(CloseWindow);
		}

		private void SaveLayoutSettings()
		{
			// The type name is the storage key, so renaming this class leaves previously saved
			// layouts and window sizes unfound.
			GridControlHelper.SaveLayoutSettings(this.GetType().Name, GridView, ViewModel.SaveDefaultLayoutSettings);
		}

		private void RestoreLayoutSettings()
		{
			GridControlHelper.RestoreLayoutSettings(this.GetType().Name, GridView, ViewModel.RestoreLastUsedLayoutSettings);
		}

		private void SaveDefaultWindowSizeSettings()
		{
			var window = Window.GetWindow(this);

			var serializer = new XmlSerializer(typeof(WindowSettings));
			WindowSettings windowSettings = new WindowSettings()
			{
				Width = window.Width,
				Height = window.Height,
				Left = window.Left,
				Top = window.Top
			};

			string xml = "";
			using (var sw = new StringWriter())
			{
				using (XmlWriter writer = XmlWriter.Create(sw))
				{
					serializer.Serialize(writer, windowSettings);
					xml = sw.ToString();
				}
			}

			ViewModel.SaveDefaultWindowSizeSettings(xml, this.GetType().Name);
		}

		private void RestoreDefaultWindowSizeSettings()
		{
			// Any exception, such as stored text that fails to deserialize, is swallowed so
			// loading the view continues.
			try
			{
				string xmlString = ViewModel.RestoreDefaultWindowSizeSettings(this.GetType().Name);
				// Null or empty means nothing was saved, so the window keeps its current geometry.
				if (string.IsNullOrEmpty(xmlString))
					return;

				XmlSerializer serializer = new XmlSerializer(typeof(WindowSettings));
				StringReader sr = new StringReader(xmlString);
				WindowSettings windowSettings = (WindowSettings)serializer.Deserialize(sr);

				// Builds the bounding box of all screens, starting from zero so point (0,0) is
				// always inside it. Example: screens at (-1920,0,1920x1080) and (0,0,2560x1440)
				// give Left -1920..2560 and Top 0..1440. A saved Top of 1420 then becomes 1390,
				// and a saved Left of -2500 becomes -1920.
				var minLeft = 0;
				var maxLeft = 0;
				var minTop = 0;
				var maxTop = 0;

				foreach (var screen in System.Windows.Forms.Screen.AllScreens)
				{
					Rectangle screenBounds = screen.Bounds;
					if (minLeft > screenBounds.Left)
						minLeft = screenBounds.Left;
					if (maxLeft < (screenBounds.Left + screenBounds.Width))
						maxLeft = (screenBounds.Left + screenBounds.Width);
					if (minTop > screenBounds.Top)
						minTop = screenBounds.Top;
					if (maxTop < (screenBounds.Top + screenBounds.Height))
						maxTop = (screenBounds.Top + screenBounds.Height);
				}

				var window = Window.GetWindow(this);

				window.Width = windowSettings.Width;
				window.Height = windowSettings.Height;
				window.Top = windowSettings.Top < minTop
					? minTop
					: windowSettings.Top > maxTop - 50
						? maxTop - 50
						: windowSettings.Top;
				window.Left = windowSettings.Left < minLeft
					? minLeft
					: windowSettings.Left > maxLeft - 50
						? maxLeft - 50
						: windowSettings.Left;
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Passes true as the close result only when the view model's DialogResult equals
		/// MessageResult.OK.
		/// </summary>
		private void CloseWindow()
		{
			ViewHelper.CloseView(this, ViewModel.DialogResult.Equals(MessageResult.OK));
		}

		#region Event Hadlers
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			var window = Window.GetWindow(this);
			window.MinHeight = 500;
			window.MinWidth = 600;
			RestoreDefaultWindowSizeSettings();

			RestoreLayoutSettings();
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			SaveLayoutSettings();
			SaveDefaultWindowSizeSettings();
		}

		private void GridView_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
		{
			ViewModel.InitializeSelection();
		}
		private void GridView_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
		{
			ViewModel.UpdateSelectedItemsCount();
		}

		/// <summary>
		/// Sorts the number column by the first run of digits in each value rather than as text.
		/// Example: "FV/9" and "FV/12" compare as 9 against 12, so FV/9 comes first. A value with
		/// no digits, or with digits that overflow an int, counts as 0. Other columns keep the
		/// default sort because Handled stays false.
		/// </summary>
		private void GridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
		{
			if (e.Column.FieldName == NumberColumn.FieldName)
			{
				var number1 = 0;
				Int32.TryParse(Regex.Match(e.Value1.ToString(), @"\d+").Value, out number1);
				var number2 = 0;
				Int32.TryParse(Regex.Match(e.Value2.ToString(), @"\d+").Value, out number2);
				e.Result = number1.CompareTo(number2);
				e.Handled = true;
			}
		}
	    #endregion		
	}
}
