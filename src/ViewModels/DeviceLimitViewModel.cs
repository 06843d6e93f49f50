/*
 * Lists the account's registered devices from WordpressService and removes one by its id. The
 * constructor starts loading without waiting, so Devices fills in after the page binds and updates
 * it through ObservableCollection notifications. Each RegisteredDevice carries the device's key as
 * Id, its value as Name, and a bindable SelectedColor for marking a device on screen.
 */
using CommonServiceLocator;
using PriraZo.Services;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace PriraZo.ViewModels
{
    /// <summary>
    /// The user's registered devices, one of which can be logged out to make room for this one.
    /// </summary>
    public class DeviceLimitViewModel : BaseViewModel
    {
        private readonly WordpressService _wordpressService;

        public ObservableCollection<RegisteredDevice> Devices { get; } = new ObservableCollection<RegisteredDevice>();

        public RegisteredDevice SelectedDevice { get; set; }

        public DeviceLimitViewModel()
        {
            _wordpressService = ServiceLocator.Current.GetInstance<WordpressService>();
            LoadDevicesAsync();
        }

        private async void LoadDevicesAsync()
        {
            foreach (var device in await _wordpressService.GetRegisteredDevices())
            {
                // In each dictionary entry, the key becomes the id used for removal and the value
                // becomes the display name.
                Devices.Add(new RegisteredDevice { Id = device.Key, Name = device.Value });
            }
        }

        public Task<bool> RemoveDeviceAsync(string id)
        {
            // Only the service's answer is returned. The device stays in Devices, so the caller
            // has to update the list.
            return _wordpressService.UnRegisterFirebaseToken(id);
        }
    }

    public class RegisteredDevice : BaseViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        private string _selectedColor = "#FFF";
        public string SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                _selectedColor = value;
                OnPropertyChanged(nameof(SelectedColor));
            }
        }
    }
}
