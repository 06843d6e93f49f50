/*
 * Base for view models that holds busy and title state and raises PropertyChanged for them.
 * Setters notify every time, even when the value has not changed. Subclasses call
 * OnPropertyChanged with an explicit name, or with none to get the calling member's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PriraZo.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        private string _title = string.Empty;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
