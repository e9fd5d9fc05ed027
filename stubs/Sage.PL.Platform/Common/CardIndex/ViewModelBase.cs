// Stand-in for the host platform's view model base (Sage.PL.Common.Wpf.ViewModel): property change
// notification and the signal manager through which a view model subscribes to events.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sage.PL.App.Interfaces.Services;

namespace Sage.PL.Common.Wpf.ViewModel
{
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        private EventPubSubManager signalManager;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The host hands the view model its signal manager; the view model then subscribes its signals.
        /// </summary>
        public EventPubSubManager SignalManager
        {
            get => this.signalManager;
            set
            {
                if (this.signalManager == value)
                {
                    return;
                }

                this.signalManager = value;
                if (value != null)
                {
                    this.SubscribeSignals();
                }
            }
        }

        /// <summary>
        /// The view model of a window the host does not hand a signal manager: it makes its own over the host's events.
        /// </summary>
        protected void CreateMasterSignalManager(Prism.Events.IEventAggregator eventAggregator)
        {
            this.SignalManager = new EventPubSubManager(eventAggregator);
        }

        protected virtual void SubscribeSignals()
        {
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
