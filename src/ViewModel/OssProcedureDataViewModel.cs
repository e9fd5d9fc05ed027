/*
 * Passes OSS detailed data with its period and year on to whatever view subscribes to LoadData,
 * and exposes a change-notifying flag for a wait indicator.
 */
using System;
using System.Collections.Generic;
using Sage.PL.Common.Wpf.ViewModel;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class OssProcedureDataViewModel : ViewModelBase
    {
        public event Action<IEnumerable<OSSDetailedDataDTO>, short, short> LoadData;

        private bool showWaitIndicator;

        public bool ShowWaitIndicator
        {
            get => showWaitIndicator;
            set
            {
                if (showWaitIndicator != value)
                {
                    showWaitIndicator = value;
                    OnPropertyChanged(nameof(ShowWaitIndicator));
                }
            }
        }

        public void SetOssProcedureDataContext(IEnumerable<OSSDetailedDataDTO> data, short period, short year)
        {
            // Does nothing when no handler is attached, since the data is not stored here.
            LoadData?.Invoke(data, period, year);
        }
    }
}
