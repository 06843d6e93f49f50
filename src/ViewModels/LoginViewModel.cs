/*
 * Signs a user in through a WordPress service, using either credentials typed into UserName and
 * Password or credentials saved in secure storage. When the service returns a user, an
 * expired-trial role blocks entry. Otherwise the result of registering the device's Firebase token
 * decides what happens next: the main menu, a retry message, or a device-limit page. A successful
 * manual login on a physical device saves the credentials for the automatic attempt. Logout and
 * any error during the automatic attempt clear them. Errors are shown through LoginFailedMessage,
 * whose setter also drives LoginFailed.
 */
using System;
using PriraZo.Common;
using PriraZo.Models;
using PriraZo.Pages;
using PriraZo.Services;
using System.Threading.Tasks;
using WordPressPCL.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Menu = PriraZo.Pages.Menu;

namespace PriraZo.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Supplied by the constructor and used for login, device registration and logout.
        /// </summary>
        private readonly WordpressService _wordPressService;
        private bool _isAuthenticated;

        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            set
            {
                _isAuthenticated = value;
                OnPropertyChanged(nameof(IsAuthenticated));
            }
        }

        private string _userName;

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        private string _password;


        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }


        private WordPressPCL.Models.User _currentUser;

        public WordPressPCL.Models.User CurrentUser
        {
            get { return _currentUser; }
            set
            {
                _currentUser = value;
                OnPropertyChanged(nameof(CurrentUser));
            }
        }




        public LoginViewModel(WordpressService wordPressService)
        {
            this._wordPressService = wordPressService;
        }

        //Command that will check for a Stored Username and Password and then if it finds them will attempt a login with those credentials
        private AsyncRelayCommand _tryAutoLoginCommand;

        /// <summary>
        /// Created on first access and reused afterwards, so bindings always get the same command
        /// instance.
        /// </summary>
        public AsyncRelayCommand TryAutoLoginCommand
        {
            get
            {
                return this._tryAutoLoginCommand ?? (this._tryAutoLoginCommand = new AsyncRelayCommand(this.TryAutoLogin));
            }
        }


        private Command _loginCommand;

        /// <summary>
        /// Created lazily and then reused, like the other commands.
        /// </summary>
        public Command LoginCommand
        {
            get
            {
                return this._loginCommand ??
                    (this._loginCommand = new Command(this.Login));
            }
        }



        private Command _logoutCommand;

        public Command LogoutCommand
        {
            get
            {
                return this._logoutCommand ??
                    (this._logoutCommand = new Command(this.Logout));
            }
        }


        private bool _LoginFailed = false;

        public bool LoginFailed
        {
            get { return this._LoginFailed; }
            set
            {
                this._LoginFailed = value;
                this.OnPropertyChanged(nameof(LoginFailed));
            }
        }

        private string _LoginFailedMessage;
        public string LoginFailedMessage
        {
            get { return this._LoginFailedMessage; }
            // A message sets LoginFailed to true; an empty one clears it.
            set
            {
                this._LoginFailedMessage = value;
                // For example, null or "" gives false, and any text gives true.
                LoginFailed = !string.IsNullOrEmpty(value);
                this.OnPropertyChanged(nameof(LoginFailedMessage));
            }
        }


        #region Methods
        public async Task TryAutoLogin()
        {
            IsBusy = true;

            try
            {
                // try to get a stored username and password
                UserName = await SecureStorage.GetAsync(@"username");
                Password = await SecureStorage.GetAsync(@"password");

                // If either key is missing, the method stops quietly without setting a message,
                // which leaves the login form for manual entry.
                if (UserName == null || Password == null)
                {
                    IsBusy = false;
                    return;
                }

                // A null user skips every branch below, which ends the attempt with no message.
                User user = await _wordPressService.LoginAsync(UserName, Password);
                if (user != null)
                {
                    // First make sure that the user is an active member
                    if (user.Roles.Contains("expired-trial"))
                    {
                        LoginFailedMessage = "Your Market Pack Trial has expired.";
                        return;
                    }

                    // CurrentUser is set before registration, so it stays set even when
                    // registration fails.
                    CurrentUser = user;

                    // Registration decides navigation: Registered replaces the main page with the
                    // menu, and LimitReached pushes a page onto the current navigation stack.
                    switch (await this._wordPressService.UpdateUsersFirebaseTokenAsync())
                    {
                        case AnthemDeviceStatus.Registered:
                            Application.Current.MainPage = new Menu();
                            break;
                        case AnthemDeviceStatus.NotRegistered:
                            LoginFailedMessage = "There was an issue registering your device. Please try again.";
                            break;
                        case AnthemDeviceStatus.LimitReached:
                            await Application.Current.MainPage.Navigation.PushAsync(new DeviceLimitPage());
                            break;
                    }







                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the storage reads or from registration, is
                // treated as bad credentials. The stored keys are removed, so the next automatic
                // attempt returns early at the null check.
                this._wordPressService.Logout();
                CurrentUser = null;
                SecureStorage.Remove(@"username");
                SecureStorage.Remove(@"password");
                UserName = string.Empty;
                Password = string.Empty;
                LoginFailedMessage = "There was an issue with your Username and Password combination.  Please log in again.";
                IsBusy = false;
            }
        }


        public async void Login()
        {
            LoginFailed = false;
            LoginFailedMessage = "";
            IsBusy = true;
            // Both fields must be non-empty before the service is called. Otherwise only the
            // prompt message is set.
            if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
            {
                try
                {
                    User user = await _wordPressService.LoginAsync(UserName, Password);
                    if (user != null)
                    {
                        // First make sure that the user is an active member
                        if (user.Roles.Contains("expired-trial"))
                        {
                            LoginFailedMessage = "Your Market Pack Trial has expired.";
                            return;
                        }

                        CurrentUser = user;

                        // Credentials are saved only on physical devices, so on an emulator
                        // TryAutoLogin finds nothing stored. They are saved before registration,
                        // so they persist even if registration fails.
                        if (DeviceInfo.DeviceType != DeviceType.Virtual)
                        {
                            await SecureStorage.SetAsync(@"username", UserName);
                            await SecureStorage.SetAsync(@"password", Password);
                        }
                        switch (await this._wordPressService.UpdateUsersFirebaseTokenAsync())
                        {
                            case AnthemDeviceStatus.Registered:
                                Application.Current.MainPage = new Menu();
                                break;
                            case AnthemDeviceStatus.NotRegistered:
                                LoginFailedMessage = "There was an issue registering your device. Please try again.";
                                break;
                            case AnthemDeviceStatus.LimitReached:
                                await Application.Current.MainPage.Navigation.PushAsync(new DeviceLimitPage());
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the login, the storage writes or registration leads to
                    // this message. IsBusy is still reset below.
                    LoginFailedMessage = "There was an error with your Username and Password combination. Please try again.";
                }
            }
            else
            {
                LoginFailedMessage = "Please provide a Username and Password.";
            }
            IsBusy = false;
        }

        /// <summary>
        /// Clears the service session, the stored credentials and the fields, and then replaces the
        /// whole page stack with a fresh login page.
        /// </summary>
        public void Logout()
        {
            _wordPressService.Logout();
            CurrentUser = null;
            SecureStorage.Remove(@"username");
            SecureStorage.Remove(@"password");
            UserName = string.Empty;
            Password = string.Empty;
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }
        #endregion
    }
}
