/*
 * Base for view models: raises PropertyChanged by name through an overridable hook and offers an
 * empty Cleanup for subclasses.
 */
using System.ComponentModel;

namespace ActivatorViewer.ViewModels {
    internal class BaseViewModel : INotifyPropertyChanged {
        #region Events
        /// <summary>
        /// The empty default handler keeps PropertyChanged from being null, so no check is needed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        #endregion
        #region Methods
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
            PropertyChanged(this, e);
        }
        protected void RaisePropertyChanged(string propertyName) {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        public virtual void Cleanup() { }
        #endregion
    }
}
