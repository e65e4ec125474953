/*
 * Provides the common base for view models: property change notification, a busy flag and a title,
 * an Id for the record a screen works on, and access to shared UI helpers. The helper properties
 * fetch from ServiceLocator on every access rather than caching the instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GarteVel.Interfaces;

namespace GarteVel.ViewModels
{
    public class BaseViewModel : IDisposable, INotifyPropertyChanged
    {
        string title = string.Empty;
        bool isBusy;

        public ILoadingIndicator LoadingIndicator
        {
            get { return ServiceLocator.Instance.Get<ILoadingIndicator>(); }
        }
        public INotifierHelper NotifierHelper
        {
            get { return ServiceLocator.Instance.Get<INotifierHelper>(); }
        }
        public IConnectivityHelper ConnectivityHelper
        {
            get { return ServiceLocator.Instance.Get<IConnectivityHelper>(); }
        }

        /// <summary>
        /// Derived view models such as ContactDetailViewModel use this Id to look up their record
        /// in the local store.
        /// </summary>
        public int RefId { get; set; }
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        /// <summary>
        /// Returns false and raises nothing when the values are equal under
        /// EqualityComparer&lt;T&gt;.Default. Otherwise it stores the value, runs onChanged, then
        /// raises PropertyChanged with the caller's property name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
				=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion

        /// <summary>
        /// Dispose does no work here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
