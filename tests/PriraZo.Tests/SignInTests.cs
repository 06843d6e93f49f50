/*
 * Checks sign-in and account flows against the test site: the first start and the log-in
 * remembered across a restart, each refused log-in, the two-device limit page, log-out from the
 * menu, viewing and updating the account, and a password reset with a mailed code. A test that
 * needs a restart builds a second TestApp with the first one's data folder and server, so it
 * starts on the same device state. Calls to WordpressService go through Wait. That way their
 * continuations do not depend on the main-thread queue that RunUntil drives. The service is also
 * used directly to read the site's side, such as the registered devices or the stored phone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommonServiceLocator;
using PriraZo.Pages;
using PriraZo.Services;
using PriraZo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Menu = PriraZo.Pages.Menu;

namespace PriraZo.Tests
{
    /// <summary>Start, log-in, device limit, menu, log-out, My Account and password reset.</summary>
    public class SignInTests
    {
        // Runs an app call off the main thread, so its continuations do not wait for the queue the test is blocking.
        static T Wait<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();

        static void LogIn(TestApp t, string user, string password)
        {
            // Tells the username and password fields apart by IsPassword. The top page must be a
            // LoginPage.
            var page = (LoginPage)t.Top;
            TestApp.Find<Entry>(page, e => !e.IsPassword).Text = user;
            TestApp.Find<Entry>(page, e => e.IsPassword).Text = password;
            TestApp.Find<Button>(page, b => b.Text == "Log In").SendClicked();
        }

        /// <summary>
        /// Only a visible label counts, so a hidden message with the same text does not match.
        /// </summary>
        static bool Shows(Page page, string text) => TestApp.Find<Label>(page, l => l.IsVisible && l.Text == text) != null;

        static Dictionary<string, string> DevicesOf(string user, string password)
        {
            // Uses a service of its own, logged in as the given user, and returns that user's
            // registered devices. The later checks read the keys as push tokens.
            var site = new WordpressService();
            Wait(() => site.LoginAsync(user, password));
            return Wait(site.GetRegisteredDevices);
        }

        static string CrossToken() => Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.Token;

        static Page OpenFromMenu(TestApp t, string entry)
        {
            // Reads the top page right after the click, so the menu entry must show its page
            // before the click returns.
            TestApp.Find<Button>(((FlyoutPage)t.App.MainPage).Flyout, b => b.Text == entry).SendClicked();
            return t.Top;
        }

        [Fact]
        public void Start_ShowsLoginPage_AndAfterALogInTheNextStartOpensTheMenu()
        {
            using var t = new TestApp();
            // A fresh start shows the login page and stays there for the short limit.
            Assert.False(t.RunUntil(() => !(t.Top is LoginPage), 1), t.Output);

            LogIn(t, TestApp.User, TestApp.Password);
            Assert.True(t.RunUntil(() => t.App.MainPage is Menu), t.Output);
            Assert.IsType<HomeTabs>(t.Top);

            // A second app on the same data folder and server signs in by itself. The site still
            // lists a single device, so the restart reused this device's registration.
            using var again = new TestApp(device: Environment.GetEnvironmentVariable("XDG_DATA_HOME"), server: t.Server);
            Assert.True(again.RunUntil(() => again.App.MainPage is Menu), again.Output);
            Assert.Single(DevicesOf(TestApp.User, TestApp.Password));
        }

        [Theory]
        [InlineData("farmer", "", false, "Please provide a Username and Password.")]
        [InlineData("farmer", "wrong", false, "There was an error with your Username and Password combination. Please try again.")]
        [InlineData("trial", "trial2024", false, "Your Market Pack Trial has expired.")]
        [InlineData("farmer", "harvest2024", true, "There was an issue registering your device. Please try again.")]
        public void LogIn_Refused_ShowsItsMessage(string user, string password, bool noPushToken, string message)
        {
            using var t = new TestApp();
            if (noPushToken)
            {
                // The push plugin has not got a token for this device yet.
                File.WriteAllText(Path.Combine(FileSystem.AppDataDirectory, "firebase-token"), "");
            }
            LogIn(t, user, password);
            // Each refusal shows its message, and the login page stays on top.
            Assert.True(t.RunUntil(() => Shows(t.Top, message)), t.Output);
            Assert.IsType<LoginPage>(t.Top);
        }

        [Fact]
        public void LogIn_OnAThirdDevice_ShowsDeviceLimit_ThenLoggingOneOutLetsItIn()
        {
            using var t = new TestApp();
            LogIn(t, "grower", "fields2024");
            // This user already has two other devices registered, so the log-in stops at the
            // device limit page.
            Assert.True(t.RunUntil(() => t.Top is DeviceLimitPage), t.Output);
            var page = (DeviceLimitPage)t.Top;
            var model = (DeviceLimitViewModel)page.BindingContext;
            // The devices load after the page shows.
            Assert.True(t.RunUntil(() => model.Devices.Count == 2));
            Assert.Equal(new[] { "Kitchen Tablet", "Shop Phone" }, model.Devices.Select(d => d.Name).OrderBy(n => n));

            var list = TestApp.Find<ListView>(page);
            var shop = model.Devices.Single(d => d.Name == "Shop Phone");
            list.SelectedItem = shop;
            Assert.Same(shop, model.SelectedDevice);
            // Selecting a row records it in the view model and gives it the highlight colour.
            Assert.Equal("#96d1ff", shop.SelectedColor);

            page.FindByName<Button>("CancelButton").SendClicked();
            // Cancel leaves a selection with an empty Id rather than null, and it resets every
            // row's colour.
            Assert.True(string.IsNullOrEmpty(model.SelectedDevice.Id));
            Assert.All(model.Devices, d => Assert.Equal("#FFF", d.SelectedColor));
            // Remove with nothing selected does nothing, and the page stays on top.
            page.FindByName<Button>("RemoveButton").SendClicked();
            Assert.Same(page, t.Top);

            list.SelectedItem = shop;
            // Removing the selected device takes it off the site and brings back a new LoginPage.
            page.FindByName<Button>("RemoveButton").SendClicked();
            Assert.True(t.RunUntil(() => t.Output.Contains("PAGE: LoginPage")), t.Output);
            // The log-in stored the pair, so the new LoginPage logs in by itself, now within the limit.
            Assert.True(t.RunUntil(() => t.App.MainPage is Menu), t.Output);
            var devices = DevicesOf("grower", "fields2024");
            // The site now lists the remaining other device and this one, two in all.
            Assert.Equal(2, devices.Count);
            Assert.Contains("device-token-kitchen-tablet", devices.Keys);
            Assert.Contains(CrossToken(), devices.Keys);

            // At two devices, one of them this one, the next start lets it in again.
            using var again = new TestApp(device: Environment.GetEnvironmentVariable("XDG_DATA_HOME"), server: t.Server);
            Assert.True(again.RunUntil(() => again.App.MainPage is Menu), again.Output);
        }

        [Fact]
        public void LogOut_FromTheMenu_ForgetsTheUserAndTheDevice()
        {
            using var t = new TestApp(signedIn: true);
            // The signed-in start registered this device's push token with the site.
            Assert.Contains(CrossToken(), DevicesOf(TestApp.User, TestApp.Password).Keys);

            OpenFromMenu(t, "Log Out");
            Assert.True(t.RunUntil(() => t.App.MainPage is NavigationPage && t.Top is LoginPage), t.Output);
            // Log-out deletes the stored username and password from secure storage.
            Assert.Null(Wait(() => SecureStorage.GetAsync("username")));
            Assert.Null(Wait(() => SecureStorage.GetAsync("password")));
            // The site may drop the device after the page has changed, so the device list is
            // polled.
            Assert.True(t.RunUntil(() => DevicesOf(TestApp.User, TestApp.Password).Count == 0), t.Output);
            // With nothing stored, the login page does not log in again by itself.
            Assert.False(t.RunUntil(() => !(t.Top is LoginPage), 1), t.Output);
        }

        /// <summary>
        /// Fields on the account page are told apart by their placeholder text.
        /// </summary>
        static Entry Field(Page page, string placeholder) => TestApp.Find<Entry>(page, e => e.Placeholder == placeholder);

        static Page OpenMyAccount(TestApp t)
        {
            var page = OpenFromMenu(t, "My Account");
            Assert.IsType<MyAccountPage>(page);
            // The profile loads in the background, and the stored phone arriving in its field
            // marks the page as filled.
            Assert.True(t.RunUntil(() => Field(page, "Phone").Text == "515-555-0142"), t.Output);
            return page;
        }

        static void Update(TestApp t, Page page, string message)
        {
            TestApp.Find<Button>(page, b => b.Text == "Update").SendClicked();
            Assert.True(t.RunUntil(() => Shows(page, message)), t.Output);
        }

        [Fact]
        public void MyAccount_ShowsTheProfile_AndSavesAChangedPhone()
        {
            using var t = new TestApp(signedIn: true);
            var page = OpenMyAccount(t);
            Assert.Equal("Dale", Field(page, "First Name").Text);
            Assert.Equal("dale.jensen@example.com", Field(page, "Email").Text);

            Field(page, "Phone").Text = "515-555-0199";
            // The changed phone is sent to the site, and reading the user back through a separate
            // service shows it stored there.
            Update(t, page, "Your information has been updated.");
            var site = new WordpressService();
            Wait(() => site.LoginAsync(TestApp.User, TestApp.Password));
            Assert.Equal("515-555-0199", Wait(site.GetUserAsync).BillingPhone);

            // Changing it back is a change too.
            Field(page, "Phone").Text = "515-555-0142";
            // No message is awaited this time; the site is polled until the old number is back.
            TestApp.Find<Button>(page, b => b.Text == "Update").SendClicked();
            Assert.True(t.RunUntil(() => Wait(site.GetUserAsync).BillingPhone == "515-555-0142"), t.Output);
        }

        [Fact]
        public void MyAccount_WhenTheSiteDoesNotAnswer_TellsOfTheError()
        {
            using var t = new TestApp(signedIn: true);
            var page = OpenMyAccount(t);
            // A site that takes the request and never answers.
            var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            silent.Start();
            Environment.SetEnvironmentVariable("PRIRAZO_SERVER_URL", "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + "/");
            Field(page, "Phone").Text = "515-555-0199";
            Update(t, page, "There was an error updating your information.");
            silent.Stop();

            // With the site down, the page opens empty and an update is refused.
            Wait(async () => { await t.Server.StopAsync(); return true; });
            page = OpenFromMenu(t, "My Account");
            Field(page, "Phone").Text = "515-555-0199";
            Update(t, page, "There was an error updating your information.");
        }

        [Theory]
        [InlineData("harvest2024", "", "", "Please fill out each Password box to change your password")]
        [InlineData("harvest2023", "newcrop", "newcrop", "Your Current Password is not correct.")]
        [InlineData("harvest2024", "harvest2024", "harvest2024", "You cannot use your Current Password as a New Password.")]
        [InlineData("harvest2024", "newcrop", "newcorp", "The New Password does not match the Repeated Password.")]
        [InlineData("", "", "", "No changes have been made.")]
        public void MyAccount_RefusesTheUpdate_WithItsMessage(string current, string next, string repeat, string message)
        {
            using var t = new TestApp(signedIn: true);
            var page = OpenMyAccount(t);
            Field(page, "Current Password").Text = current;
            Field(page, "New Password").Text = next;
            Field(page, "Repeat New Password").Text = repeat;
            Update(t, page, message);
            // A refused update leaves the password in secure storage unchanged.
            Assert.Equal(TestApp.Password, Wait(() => SecureStorage.GetAsync("password")));
        }

        [Fact]
        public void MyAccount_NewPassword_IsNeededAtTheNextLogIn()
        {
            using var t = new TestApp(signedIn: true);
            var page = OpenMyAccount(t);
            Field(page, "Current Password").Text = TestApp.Password;
            Field(page, "New Password").Text = "newcrop2025";
            Field(page, "Repeat New Password").Text = "newcrop2025";
            Update(t, page, "Your information has been updated.");
            // A successful change also replaces the password held in secure storage.
            Assert.Equal("newcrop2025", Wait(() => SecureStorage.GetAsync("password")));

            // The site now refuses the old password.
            Assert.ThrowsAny<Exception>(() => Wait(() => new WordpressService().LoginAsync(TestApp.User, TestApp.Password)));
            using var again = new TestApp(device: Environment.GetEnvironmentVariable("XDG_DATA_HOME"), server: t.Server);
            // The next start signs in with the new password taken from secure storage.
            Assert.True(again.RunUntil(() => again.App.MainPage is Menu), again.Output);
        }

        [Fact]
        public void PasswordReset_WithTheMailedCode_SetsTheNewPassword()
        {
            using var t = new TestApp();
            var site = ServiceLocator.Current.GetInstance<WordpressService>();
            const string email = "dale.jensen@example.com";
            Assert.False(Wait(() => site.RequestPasswordResetForEmailAsync("nobody@example.com")).success);
            // A reset request for an unknown email fails, while one for the account's email
            // succeeds.
            Assert.True(Wait(() => site.RequestPasswordResetForEmailAsync(email)).success);
            // The test server writes the mailed code to Output, where the test reads it.
            string code = Regex.Match(t.Output, @"reset code is (\d+)").Groups[1].Value;
            Assert.NotEmpty(code);

            // The wrong code is chosen so that it can never equal the real one, and the site
            // refuses it.
            Assert.False(Wait(() => site.RequestPasswordResetWithCodeAsync(email, code == "123456" ? "654321" : "123456", "springrain")).success);
            Assert.True(Wait(() => site.RequestPasswordResetWithCodeAsync(email, code, "springrain")).success);

            LogIn(t, TestApp.User, TestApp.Password);
            // After the reset the old password is refused, and the new one signs in.
            Assert.True(t.RunUntil(() => Shows(t.Top, "There was an error with your Username and Password combination. Please try again.")), t.Output);
            LogIn(t, TestApp.User, "springrain");
            Assert.True(t.RunUntil(() => t.App.MainPage is Menu), t.Output);
        }
    }
}
