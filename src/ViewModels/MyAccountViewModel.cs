/*
 * Lets the signed-in user edit profile fields and optionally change their password through a
 * WordPress service resolved from the service locator. On construction, the view model loads the
 * user and copies the user's fields into bindable properties, turning nulls into empty strings.
 * UpdateUserCommand runs UpdateUser. UpdateUser first checks any password change against the
 * password in secure storage, then sends only the fields that differ from the loaded user. Each
 * outcome is reported through Message, whose setter also turns on ShowMessage. After a successful
 * save, the loaded user and the stored password are updated, so later comparisons and automatic
 * logins use the new values.
 */
using CommonServiceLocator;
using Microsoft.AppCenter.Crashes;
using PriraZo.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WordPressPCL.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriraZo.ViewModels
{
    public class MyAccountViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved once in the constructor and used for both the load and the update.
        /// </summary>
        WordpressService _wordpressService;
        public ICommand UpdateUserCommand { get; set; }

        private string _firstName;
        public string FirstName
        {
            get
            {
                return this._firstName;
            }
            set
            {
                this._firstName = value;
                this.OnPropertyChanged("FirstName");
            }
        }

        private string _lastName;
        public string LastName
        {
            get
            {
                return this._lastName;
            }
            set
            {
                this._lastName = value;
                this.OnPropertyChanged("LastName");
            }
        }

        private string _displayName;
        public string DisplayName
        {
            get
            {
                return this._displayName;
            }
            set
            {
                this._displayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }

        private string _email;
        public string Email
        {
            get
            {
                return this._email;
            }
            set
            {
                this._email = value;
                this.OnPropertyChanged("Email");
            }
        }

        private string _phone;
        public string Phone
        {
            get
            {
                return this._phone;
            }
            set
            {
                this._phone = value;
                this.OnPropertyChanged("Phone");
            }
        }

        private string _newPassword;
        public string NewPassword
        {
            get
            {
                return this._newPassword;
            }
            set
            {
                this._newPassword = value;
                this.OnPropertyChanged("NewPassword");
            }
        }

        private string _CurrentPassword;
        public string CurrentPassword
        {
            get
            {
                return this._CurrentPassword;
            }
            set
            {
                this._CurrentPassword = value;
                this.OnPropertyChanged("CurrentPassword");
            }
        }

        private string _repeatPassword;
        public string RepeatPassword
        {
            get
            {
                return this._repeatPassword;
            }
            set
            {
                this._repeatPassword = value;
                this.OnPropertyChanged("RepeatPassword");
            }
        }

        private string _Message;
        public string Message
        {
            get
            {
                return this._Message;
            }
            // Any assignment, even an empty one, turns ShowMessage on.
            set
            {
                this._Message = value;
                this.ShowMessage = true;
                this.OnPropertyChanged("Message");
            }
        }

        private bool _ShowMessage;
        public bool ShowMessage
        {
            get
            {
                return this._ShowMessage;
            }
            set
            {
                this._ShowMessage = value;
                this.OnPropertyChanged("ShowMessage");
            }
        }

        /// <summary>
        /// Holds the values as last loaded or saved. UpdateUser compares the edited fields against
        /// it to find changes.
        /// </summary>
        private User CurrentUser { get; set; }

        public MyAccountViewModel()
        {
            this.Title = "My Account";
            this._wordpressService = ServiceLocator.Current.GetInstance<WordpressService>();

            // The bool returned by UpdateUser is discarded here. The outcome reaches the view only
            // through Message.
            this.UpdateUserCommand = new Command(
               execute: async (value) => await this.UpdateUser());

            // Fire-and-forget load; CurrentUser is null until it finishes, and UpdateUser before
            // then reports an error.
            LoadUserDetailsAsync();
        }

        private async void LoadUserDetailsAsync()
        {
            try
            {
                this.CurrentUser = await this._wordpressService.GetUserAsync();

                // Nulls become empty strings, so a blank field the user never touched compares
                // equal in UpdateUser, which coalesces the same way.
                this.FirstName = this.CurrentUser.FirstName ?? string.Empty;
                this.LastName = this.CurrentUser.LastName ?? string.Empty;
                this.DisplayName = this.CurrentUser.Name ?? string.Empty;
                this.Email = this.CurrentUser.Email ?? string.Empty;
                this.Phone = this.CurrentUser.BillingPhone ?? string.Empty;
            }
            catch (Exception ex)
            {
                // A failed or empty fetch leaves CurrentUser null, and UpdateUser then refuses.
                Crashes.TrackError(ex);
            }
        }


        private async Task<bool> UpdateUser()
        {
            bool IsPasswordChanging = false;
            Dictionary<string, string> newUserFields = new Dictionary<string, string>();

            // The three password boxes decide whether a password change is being attempted at all.
            var passwords = new List<string>()
            {
                this.CurrentPassword,
                this.NewPassword,
                this.RepeatPassword
            };

            // If all three boxes are empty, the password checks are skipped. For example, filling
            // only NewPassword fails with the fill-out message.
            if (passwords.Any(s => !string.IsNullOrEmpty(s)))
            {
                //Need all 3 values to make sure they are changing their password
                if (passwords.All(s => !string.IsNullOrEmpty(s)))
                {
                    // .Result blocks until storage answers. The stored password is written only by
                    // a login on a physical device, so on an emulator it is null and this check
                    // fails.
                    if (this.CurrentPassword == SecureStorage.GetAsync("password").Result)
                    {
                        //These should all be different. Even if they dont want to rotate passwords, they shouldnt keep the same one.
                        if (this.CurrentPassword != this.NewPassword && this.CurrentPassword != this.RepeatPassword)
                        {
                            if (this.NewPassword == this.RepeatPassword)
                            {
                                IsPasswordChanging = true;
                                newUserFields.Add("password", this.NewPassword);
                            }
                            else
                            {
                                this.Message = "The New Password does not match the Repeated Password.";
                            }
                        }
                        else
                        {
                            this.Message = "You cannot use your Current Password as a New Password.";
                        }
                    }
                    else
                    {
                        this.Message = "Your Current Password is not correct.";
                    }
                }
                else
                {
                    this.Message = "Please fill out each Password box to change your password";
                }

                // Any failed password check returns before the profile fields are compared, so
                // valid profile edits made alongside it are not saved.
                if(!IsPasswordChanging)
                {
                    return false;
                }
            }

            if (this.CurrentUser == null)
            {
                this.Message = "There was an error updating your information.";
                return false;
            }

            // Each field is added only if it differs from the loaded value, with null treated as
            // empty. For example, a loaded "Ann" edited to "Anne" adds first_name.
            if (!(this.CurrentUser.FirstName ?? string.Empty).Equals(this.FirstName))
            {
                newUserFields.Add("first_name", this.FirstName);
            }
            if (!(this.CurrentUser.LastName ?? string.Empty).Equals(this.LastName))
            {
                newUserFields.Add("last_name", this.LastName);
            }
            if (!(this.CurrentUser.Email ?? string.Empty).Equals(this.Email))
            {
                newUserFields.Add("email", this.Email);
            }
            if (!(this.CurrentUser.Name ?? string.Empty).Equals(this.DisplayName))
            {
                newUserFields.Add("name", this.DisplayName);
            }
            if (!(this.CurrentUser.BillingPhone ?? string.Empty).Equals(this.Phone))
            {
                newUserFields.Add("billing_phone", this.Phone);
            }

            // A password change alone counts as a change, so it is sent even when the profile
            // fields are unchanged.
            if (newUserFields.Count > 0)
            {
                var UpdateSuccessful = await this._wordpressService.UpdateUserProfile(newUserFields);

                if (UpdateSuccessful)
                {
                    // The saved values stand in for the loaded ones now, so the next save compares
                    // with them.
                    this.CurrentUser.FirstName = this.FirstName;
                    this.CurrentUser.LastName = this.LastName;
                    this.CurrentUser.Email = this.Email;
                    this.CurrentUser.Name = this.DisplayName;
                    this.CurrentUser.BillingPhone = this.Phone;
                    this.Message = "Your information has been updated.";
                    if (IsPasswordChanging)
                    {
                        // The stored password is replaced so the next automatic login uses the new
                        // one. The boxes are then cleared, so a repeated save skips the password
                        // checks.
                        SecureStorage.Remove("password");
                        await SecureStorage.SetAsync(@"password", this.NewPassword);
                        CurrentPassword = string.Empty;
                        NewPassword = string.Empty;
                        RepeatPassword = string.Empty;
                    }
                    return UpdateSuccessful;
                }
                else
                {
                    // On failure, CurrentUser and the stored password keep their old values, so
                    // the same edits can be retried.
                    this.Message = "There was an error updating your information.";
                }
            }
            else
            {
                // Reached only when no password change was requested and no field differs from the
                // loaded user.
                this.Message = "No changes have been made.";
            }

            return false;
        }
    }
}
