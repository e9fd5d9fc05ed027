/*
 * A bindable node of a financial statement tree, holding a name, id, parent id and child nodes.
 * Amounts, IsSelected and BRWStrona raise PropertyChanged when set, so a bound view refreshes.
 * Name, Id, ParentId, IsRoot and Children do not. HasChildren and IsLeaf are computed from
 * Children on each read.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.ViewLayer.ViewModel
{
    public class FinancialStatementTreeItem : INotifyPropertyChanged
    {
        public FinancialStatementTreeItem()
        {
            // Starts empty, so a new item is a leaf until children are added.
            Children = new ObservableCollection<FinancialStatementTreeItem>();
        }
        public string Name { get; set; }
        public string Id { get; set; }
        public string ParentId { get; set; }
        public bool IsRoot { get; set; }

        /// <summary>
        /// Replacing the collection raises no PropertyChanged.
        /// </summary>
        public ObservableCollection<FinancialStatementTreeItem> Children { get; set; }
        
        private decimal[] _amounts;
        public decimal[] Amounts
        {
            get { return _amounts; }
            set
            {
                _amounts = value;
                OnPropertyChanged();
            }
        }
        private bool? _isSelected;
        /// <summary>
        /// Holds three states: true, false or null.
        /// </summary>
        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged();
            }
        }

        private _BRWStrona _brwStrona;
        public _BRWStrona BRWStrona
        {
            get { return _brwStrona; }
            set
            {
                _brwStrona = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no listeners attached, this does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return $"{Name} (ID: {Id})";
        }

        // Properties helping with tree navigation
        public bool HasChildren => Children?.Count > 0;
        /// <summary>
        /// Also true when Children is null: null Count compared with 0 gives false, so HasChildren
        /// is false.
        /// </summary>
        public bool IsLeaf => !HasChildren;
    }
} 
