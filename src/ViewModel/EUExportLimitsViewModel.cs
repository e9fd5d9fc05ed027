/*
 * Backs a dialog over a list of EU export limits. The constructor loads the list once from the
 * repository into Source. Apply saves that same list back, sets DialogResult to Ok and invokes
 * CloseView; Cancel sets Cancel and closes without saving. The two layout fields cache the user's
 * grid layout and window size settings, so the restore methods read from the settings service only
 * when the cache is empty, and the save methods write only when the value changed. CloseView is
 * not assigned here, so without it the commands only set DialogResult.
 */
using Prism.Commands;
using Prism.Mvvm;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.Subjects.Interfaces.Contractors;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.Services;
using Sage.PL.Users.Interfaces.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using MessageResult = Sage.PL.Common.Interfaces.MessageResult;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class EUExportLimitsViewModel : INotifyPropertyChanged
    {
        private readonly IContractorChecksUIService contractorChecksUIService;
        private readonly ILoginService loginService;
        private readonly ICommonLayoutSettingsService settingsService;
        private readonly IShowMessage showMessage;
        private readonly IEUExportLimitsRepository euExportLimitsRepository;
        /// <summary>
        /// Cached grid layout setting shared by SaveDefaultLayoutSettings and
        /// RestoreLastUsedLayoutSettings; null until one of them fills it.
        /// </summary>
        private CommonUserSetting layout;
        private CommonUserSetting layoutWindow;

        //==============

        public IList<EUExportLimit> Source { get; set; }

        public EUExportLimit CurrentItem { get; set; }

        public MessageResult DialogResult { get; set; }
        public DelegateCommand ApplyCmd { get; set; }
        public ICommand CancelEditCmd { get; set; }
        public DelegateCommand EditCmd { get; set; }
        public ICommand UpdateSelectedEntityCommand { get; set; }
        public DelegateCommand CloseView { get; set; }

        //===========

        public EUExportLimitsViewModel(IShowMessage showMessage, IContractorChecksUIService contractorChecksUIService, ICommonLayoutSettingsService settingsService, ILoginService loginService, IEUExportLimitsRepository euExportLimitsRepository)
        {
            this.showMessage = showMessage;
            this.contractorChecksUIService = contractorChecksUIService;
            this.settingsService = settingsService;
            this.loginService = loginService;
            this.euExportLimitsRepository = euExportLimitsRepository;

            this.ApplyCmd = new DelegateCommand(ApplyExecute, CanApplyExecute);
            this.CancelEditCmd = new DelegateCommand(CancelExecute, CanCancelExecute);
            this.EditCmd = new DelegateCommand(EditExecute, CanEditExecute);
            // The list is read once here and nothing in this class reloads it, so edits stay in
            // this same list until ApplyExecute saves it.
            this.Source = euExportLimitsRepository.ReadEUExportLimits();
        }

        #region Zapisywanie ustawien widokow
        /// <summary>
        /// Does nothing without a logged-in user. The first call builds the setting with key
        /// FKapi_{viewName}_{gridName}, e.g. viewName "Limits" and gridName "Grid" give
        /// "FKapi_Limits_Grid". Later calls keep that key, ignore the names passed, change only
        /// Value, and skip the save when the value is unchanged.
        /// </summary>
        public void SaveDefaultLayoutSettings(string value, string viewName, string gridName)
        {
            if (loginService.CurrentUser == null)
                return;

            if (layout == null)
            {
                layout = new CommonUserSetting
                {
                    App = @"FKF",
                    Irremovable = false,
                    LastUsed = true,
                    SettingKey = $"FKapi_{viewName}_{gridName}",
                    SettingName = "DefaultView",
                    UserId = loginService.CurrentUser.Id,
                    Value = value
                };
            }
            else
            {
                if (layout.Value == value)
                    return;

                layout.Value = value;
            }

            settingsService.SaveLayoutSetting(layout);
        }

        /// <summary>
        /// Reads from the settings service only when nothing is cached or the cached value is
        /// empty; returns an empty string when the service finds nothing.
        /// </summary>
        public string RestoreLastUsedLayoutSettings(string viewName, string gridName)
        {
            if (layout == null || layout.Value == "")
                layout = settingsService.ReadLayoutSetting("FKF", $"FKapi_{viewName}_{gridName}", true);

            return layout?.Value ?? "";
        }

        /// <summary>
        /// Same flow as SaveDefaultLayoutSettings but for the window size, keyed
        /// FKapi_{viewName}_WindowSize and cached in layoutWindow.
        /// </summary>
        public void SaveDefaultWindowSizeSettings(string value, string viewName)
        {
            if (loginService.CurrentUser == null)
                return;

            if (layoutWindow == null)
            {
                layoutWindow = new CommonUserSetting
                {
                    App = @"FKF",
                    Irremovable = false,
                    LastUsed = true,
                    SettingKey = $"FKapi_{viewName}_WindowSize",
                    SettingName = "DefaultWindow",
                    UserId = loginService.CurrentUser.Id,
                    Value = value
                };
            }
            else
            {
                if (layoutWindow.Value == value)
                    return;

                layoutWindow.Value = value;
            }

            settingsService.SaveLayoutSetting(layoutWindow);
        }

        public string RestoreDefaultWindowSizeSettings(string viewName)
        {
            if (layoutWindow == null || layoutWindow.Value == "")
                layoutWindow = settingsService.ReadLayoutSetting("FKF", $"FKapi_{viewName}_WindowSize", true);

            return layoutWindow?.Value ?? "";
        }

        #endregion

        #region Property change events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot cause a null reference.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        #endregion

        #region Apply/Cancel/Edit

        private bool CanApplyExecute()
        {
            return true;
        }

        private void ApplyExecute()
        {
            // The dialog edits a copy of the saved limits; only Apply writes it back.
            this.euExportLimitsRepository.SaveEUExportLimits(this.Source);
            DialogResult = MessageResult.Ok;
            // Null-conditional because CloseView is assigned from outside; when it is unset the
            // dialog result is still recorded.
            CloseView?.Execute();
        }

        public void Dispose()
        {
            // Nothing
        }

        private bool CanCancelExecute()
        {
            return true;
        }

        private void CancelExecute()
        {
            // Source is not saved here; nothing reverts changes already made to its items in this
            // instance.
            DialogResult = MessageResult.Cancel;
            CloseView?.Execute();
        }

        private bool CanEditExecute()
        {
            return true;
        }

        private void EditExecute()
        {
        }

        #endregion
    }
}
