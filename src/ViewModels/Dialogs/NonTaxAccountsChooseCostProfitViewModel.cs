/*
 * Dialog view model holding the cost and profit options and a selected-item count, with cost
 * chosen by default.
 */
using Sage.PL.Common.Wpf.ViewModel;
using System.ComponentModel;
namespace Sage.PL.FK.Api.ViewLayer.ViewModels.Dialogs;

public class NonTaxAccountsChooseCostProfitViewModel : ViewModelBase, INotifyPropertyChanged
{
    private bool setCost;
    private bool setProfit;
    private int selectedCount;

    public bool SetCost
    {
        get
        {
            return this.setCost;
        }
        set
        {
            // Notification is raised only when the value actually changes, so bindings are not
            // refreshed on repeated assignments.
            if(value != this.setCost)
            {
                this.setCost = value;
                OnPropertyChanged(nameof(SetCost));
            }
        }
    }

    public bool SetProfit
    {
        get
        {
            return this.setProfit;
        }
        set
        {
            if (value != this.setProfit)
            {
                this.setProfit = value;
                OnPropertyChanged(nameof(SetProfit));
            }
        }
    }

    public int SelectedCount
    {
        get
        {
            return this.selectedCount;
        }
        set
        {
            if (value != this.selectedCount)
            {
                this.selectedCount = value;
                OnPropertyChanged(nameof(SelectedCount));
            }
        }
    }

    /// <summary>
    /// Setting SetCost to true raises a change notification, because the backing field starts as
    /// false; setting SetProfit to false does not.
    /// </summary>
    public NonTaxAccountsChooseCostProfitViewModel()
    {
        this.SetCost = true;
        this.SetProfit = false;
    }
}
