/*
 * Hosts a grid-based view whose view model is built here from the injected services, and persists
 * window and grid state through that view model under the control's runtime type name. On Loaded
 * it sets minimum window sizes, restores the stored window bounds and then the grid layout. On
 * Unloaded it saves the grid layout first and then the window bounds. The view model's CloseView
 * command is wired back to close the hosting view, reporting whether DialogResult is OK.
 */
using DevExpress.Xpf.Grid;
using Prism.Commands;
using Sage.PL.Common.Controls;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Styles.Generic.Behaviors;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.ViewLayer.Helpers;
using Sage.PL.FK.Api.ViewLayer.ViewModel;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;
using ClosePopupEventArgs = DevExpress.Xpf.Editors.ClosePopupEventArgs;

namespace Sage.PL.FK.Api.ViewLayer.Views
{
    public partial class EUExportLimitsView : UserControl, ICustomZoomAreas
    {
        public EUExportLimitsView(IShowMessage showMessage, Subjects.Interfaces.Contractors.Services.IContractorChecksUIService contractorChecksUIService
            , ICommonLayoutSettingsService settingsService, Users.Interfaces.Services.ILoginService loginService, FK.Api.Interfaces.Repositories.IEUExportLimitsRepository euExportLimitsRepository)
        {
            this.InitializeComponent();

            // One instance serves as both the binding DataContext and the ViewModel property, so
            // XAML bindings and code-behind calls share the same state.
            this.DataContext = ViewModel = new EUExportLimitsViewModel(showMessage, contractorChecksUIService, settingsService, loginService, euExportLimitsRepository);
            this.ViewModel.CloseView = new DelegateCommand(this.CloseWindow);
        }

        public EUExportLimitsViewModel ViewModel { get; set; }

        private void SaveLayoutSettings()
        {
            // The runtime type name is the storage key here and in the window size methods, so
            // grid layout and bounds are stored per view type.
            GridControlHelper.SaveLayoutSettings(this.GetType().Name, this.GridView, this.ViewModel.SaveDefaultLayoutSettings);
        }

        private void RestoreLayoutSettings()
        {
            GridControlHelper.RestoreLayoutSettings(this.GetType().Name, this.GridView, this.ViewModel.RestoreLastUsedLayoutSettings);
        }

        private void SaveDefaultWindowSizeSettings()
        {
            var win = Window.GetWindow(this);
            var serializer = new XmlSerializer(typeof(WindowSettings));
            // The window's current position and size are serialized to an XML string, which the
            // view model stores under the type name.
            var settings = new WindowSettings { Width = win.Width, Height = win.Height, Left = win.Left, Top = win.Top };
            var data = "";

            using (var sw = new StringWriter())
            {
                using (var writer = XmlWriter.Create(sw))
                {
                    serializer.Serialize(writer, settings);
                    data = sw.ToString();
                }
            }

            this.ViewModel.SaveDefaultWindowSizeSettings(data, this.GetType().Name);
        }

        private void RestoreDefaultWindowSizeSettings()
        {
            // Any failure in reading, deserializing or applying the stored bounds is swallowed, so
            // the window keeps its current bounds.
            try
            {
                var xmlString = this.ViewModel.RestoreDefaultWindowSizeSettings(this.GetType().Name);

                if (string.IsNullOrEmpty(xmlString))
                    return;

                var serializer = new XmlSerializer(typeof(WindowSettings));
                var reader = new StringReader(xmlString);
                var settings = (WindowSettings)serializer.Deserialize(reader);

                // The extremes start at zero, so the origin always lies inside the computed
                // desktop box; for screens at 0,0 1920x1080 and 1920,0 1920x1080 the box is
                // 0..3840 by 0..1080.
                double minX = 0, maxX = 0, minY = 0, maxY = 0;

                foreach (var screen in System.Windows.Forms.Screen.AllScreens)
                {
                    var area = screen.Bounds;

                    if (minX > area.Left) minX = area.Left;
                    if (maxX < area.Left + area.Width) maxX = area.Left + area.Width;
                    if (minY > area.Top) minY = area.Top;
                    if (maxY < area.Top + area.Height) maxY = area.Top + area.Height;
                }

                var win = Window.GetWindow(this);
                win.Width = settings.Width;
                win.Height = settings.Height;
                // Each edge is clamped into the box while keeping at least 50 pixels before the
                // right and bottom limits; with the box above, a stored Left of 5000 becomes 3790
                // and a stored Top of -200 becomes 0.
                win.Top = (settings.Top < minY) ? minY : ((settings.Top > maxY - 50) ? maxY - 50 : settings.Top);
                win.Left = (settings.Left < minX) ? minX : ((settings.Left > maxX - 50) ? maxX - 50 : settings.Left);
            }
            catch (Exception) { }
        }

        private void CloseWindow()
        {
            // The second argument is true only when the view model's DialogResult equals
            // MessageResult.OK.
            ViewHelper.CloseView(this, this.ViewModel.DialogResult == MessageResult.OK);
        }

        private void Dispose() { }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var win = Window.GetWindow(this);
            // Minimums are set before the restore, so a stored size below 600 by 500 is still held
            // to these limits by the window.
            win.MinHeight = 500;
            win.MinWidth = 600;

            this.RestoreDefaultWindowSizeSettings();
            this.RestoreLayoutSettings();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.SaveLayoutSettings();
            this.SaveDefaultWindowSizeSettings();
        }

        private void GridView_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e) { }
    }
}
