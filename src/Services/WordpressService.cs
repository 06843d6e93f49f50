/*
 * Wraps a WordPressPCL client for the app's WordPress back end, covering posts, report posts,
 * events, JWT login and logout, profile updates, password reset, commodity symbols, sales tracker
 * data and push-device registration. All calls share one WordPressClient, so the token set by
 * LoginAsync lives there, and UpdateUserProfile reads it back with GetToken.
 * UpdateUsersFirebaseTokenAsync reads the current Firebase token and checks it against
 * GetRegisteredDevices. It calls RegisterFirebaseToken only while fewer than two devices are
 * listed. The posts, user, login, events and sales tracker calls let exceptions through; the
 * others log them with Crashes.TrackError and return a default value.
 */
using PriraZo.Models;
using PriraZo.Utils;
using Microsoft.AppCenter.Crashes;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using WordPressPCL;
using WordPressPCL.Models;
using WordPressPCL.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PriraZo.Services
{
    public class WordpressService
    {
        private readonly WordPressClient _wordPressClient;
        public WordpressService()
        {
            // "wp/v2/" is the REST path the client uses under Statics.WordpressUrl for the
            // standard endpoints.
            _wordPressClient = new WordPressClient(Statics.WordpressUrl, "wp/v2/");
        }

        public async Task<IEnumerable<Post>> GetLatestPostsAsync(int page = 0, int perPage = 10, int[] categories = null)
        {
            // Callers count pages from zero while WordPress counts from one, so page 0 requests
            // page 1.
            page = page + 1;
            var query = new PostsQueryBuilder
            {
                Page = page,
                PerPage = perPage,
                Embed = true
            };

            // Without categories, no category filter is sent.
            if (categories != null)
            {
                query.Categories = categories;
            }

            return await _wordPressClient.Posts.Query(query, true);
        }

        /// <summary>
        /// Same paging and category handling as GetLatestPostsAsync, but against the
        /// ZenlariaReports endpoint.
        /// </summary>
        public async Task<IEnumerable<ZenlariaReport>> GetWeekendReportPostsAsync(int page = 0, int perPage = 10, int[] categories = null)
        {
            page = page + 1;
            var query = new ZenlariaReportsQueryBuilder
            {
                Page = page,
                PerPage = perPage,
                Embed = true
            };

            if (categories != null)
            {
                query.Categories = categories;
            }

            return await _wordPressClient.ZenlariaReports.Query(query, true);
        }

        public async Task<User> GetUserAsync()
        {
            return await _wordPressClient.Users.GetCurrentUser();
        }

        /// <summary>
        /// Order matters: the auth method must be JWT and the token requested before the tracking
        /// call and GetCurrentUser, which both run with authentication. Nothing here is caught, so
        /// any exception from these calls reaches the caller.
        /// </summary>
        public async Task<User> LoginAsync(string username, string password)
        {
            _wordPressClient.AuthMethod = WordPressPCL.Models.AuthMethod.JWT;

            await _wordPressClient.RequestJWToken(username, password);

            Dictionary<string, string> analyticsData = new Dictionary<string, string>();

            // dev_type is set only on iOS or Android; on any other platform the tracking body is
            // an empty dictionary.
            if (Device.RuntimePlatform == Device.iOS)
            {
                analyticsData.Add("dev_type", "dev_ios");
            }
            if (Device.RuntimePlatform == Device.Android)
            {
                analyticsData.Add("dev_type", "dev_android");
            }

            await _wordPressClient.CustomRequest.Create<Dictionary<string, string>, Dictionary<string, bool>>("anthem/v1/trackinglogin", analyticsData, true);

            return await _wordPressClient.Users.GetCurrentUser();
        }

        /// <summary>
        /// Only "latest" and "archive" reach the server, as event/v1/latest or event/v1/archive.
        /// Any other value returns null, and a null EventType throws from Equals.
        /// </summary>
        public async Task<IEnumerable<Event>> GetEventsAsync(string EventType)
        {
            if (EventType.Equals("latest") || EventType.Equals("archive"))
            {
                return await _wordPressClient.CustomRequest.Get<IEnumerable<Event>>("event/v1/" + EventType, false, true);
            }

            return null;
        }

        public async Task<bool> UpdateUserProfile(Dictionary<string, string> UpdatedValues)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // The 2.5-second limit covers sending the form and waiting for the response.
            cancellationTokenSource.CancelAfter(2500);

            try
            {
                string authToken = _wordPressClient.GetToken();
                // A separate, short-lived HttpClient carries the shared client's JWT as a bearer
                // header and is disposed after the call.
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);

                    var formContent = new FormUrlEncodedContent(UpdatedValues);

                    // The URL is built by plain concatenation, so Statics.WordpressUrl must end
                    // with a slash for this to reach the users/me endpoint.
                    var response = await client.PostAsync(Statics.WordpressUrl + "wp/v2/users/me", formContent, cancellationTokenSource.Token);

                    // Only the status code decides the result; the response body is not read.
                    return response.IsSuccessStatusCode;
                }
            }
            catch (OperationCanceledException)
            {
                // A timeout counts as failure: the update may not have been applied.
                return false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }

        }

        /// <summary>
        /// Keys are device tokens, as UpdateUsersFirebaseTokenAsync looks the current token up
        /// among them. On failure an empty dictionary is returned, which that method treats as no
        /// devices registered and so goes on to try registration.
        /// </summary>
        public async Task<Dictionary<string, string>> GetRegisteredDevices()
        {

            try
            {
                return await _wordPressClient.GetRegisteredDevices();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return new Dictionary<string, string>();
            }
        }

        public async Task<AnthemDeviceStatus> UpdateUsersFirebaseTokenAsync()
        {
            try
            {
                string token = CrossFirebasePushNotification.Current.Token;

                // Without a Firebase token nothing is looked up and NotRegistered is returned.
                if (!string.IsNullOrEmpty(token))
                {
                    Dictionary<string, string> results = await GetRegisteredDevices();

                    bool registered = results.TryGetValue(token, out _);

                    // Two devices is the cap. A token already among two is let in; a new token at
                    // two is refused.
                    if (results.Count == 2)
                    {
                        return registered ? AnthemDeviceStatus.Registered : AnthemDeviceStatus.LimitReached;
                    }
                    else if (results.Count > 2)
                    {
                        return AnthemDeviceStatus.LimitReached;
                    }
                    else if (registered)
                    {
                        return AnthemDeviceStatus.Registered;
                    }
                    else
                    {
                        // Example: one device is listed under another token, so the count is 1 and
                        // registered is false, and registration is tried. A false reply from
                        // RegisterFirebaseToken then gives NotRegistered.
                        bool unique = await RegisterFirebaseToken(token);
                        if (unique)
                        {
                            return AnthemDeviceStatus.Registered;
                        }
                        else
                        {
                            return AnthemDeviceStatus.NotRegistered;
                        }
                    }
                }

                return AnthemDeviceStatus.NotRegistered;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return AnthemDeviceStatus.NotRegistered;
            }
        }

        /// <summary>
        /// Sends the token with the device name and, on iOS or Android only, a dev_type. Any error
        /// returns false, which the caller reports as NotRegistered.
        /// </summary>
        private async Task<bool> RegisterFirebaseToken(string token)
        {
            try
            {
                Dictionary<string, string> registrationData = new Dictionary<string, string>
                {
                    { "dev_token", token },
                    { "dev_name", DeviceInfo.Name }
                };

                if (Device.RuntimePlatform == Device.iOS)
                {
                    registrationData.Add("dev_type", "dev_ios");
                }
                if (Device.RuntimePlatform == Device.Android)
                {
                    registrationData.Add("dev_type", "dev_android");
                }

                return await _wordPressClient.RegisterFirebaseToken(registrationData);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        public async Task<bool> UnRegisterFirebaseToken(string token)
        {
            try
            {
                return await _wordPressClient.UnRegisterFirebaseToken(token);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        /// <summary>
        /// First step of a password reset: posts the email to forgotpassword with authentication
        /// off. On failure the blank PasswordResult created above is returned.
        /// </summary>
        public async Task<PasswordResult> RequestPasswordResetForEmailAsync(string email)
        {
            PasswordResult result = new PasswordResult();
            try
            {
                Dictionary<string, string> payload = new Dictionary<string, string>
                {
                    { "email", email }
                };

                result = await _wordPressClient.CustomRequest.Create<Dictionary<string, string>, PasswordResult>("anthem/v1/forgotpassword", payload, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return result;
        }

        /// <summary>
        /// Second step of the reset: sends the code, the email and the new password together to
        /// forgotpassword/reset, also without authentication.
        /// </summary>
        public async Task<PasswordResult> RequestPasswordResetWithCodeAsync(string email, string code, string password)
        {
            PasswordResult result = new PasswordResult();
            try
            {
                Dictionary<string, string> payload = new Dictionary<string, string>
                {
                    { "code", code },
                    { "email", email },
                    { "password", password }
                };

                result = await _wordPressClient.CustomRequest.Create<Dictionary<string, string>, PasswordResult>("anthem/v1/forgotpassword/reset", payload, false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return result;
        }

        /// <summary>
        /// Supplies QuotesService.GetQuotes with the contracts to quote, as an authenticated create
        /// request with an empty string body. On failure the blank AnthemSymbol is returned.
        /// </summary>
        public async Task<WordPressPCL.Models.AnthemSymbol> GetSymbols()
        {
            WordPressPCL.Models.AnthemSymbol result = new WordPressPCL.Models.AnthemSymbol();
            try
            {

                result = await _wordPressClient.CustomRequest.Create<string, WordPressPCL.Models.AnthemSymbol>("anthem-commodity/v1/symbols/get", "", true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return result;
        }

        /// <summary>
        /// async void, so callers cannot await it or see when it finishes. The Firebase token is
        /// unregistered first, then the client's Logout runs. UnRegisterFirebaseToken catches its
        /// own errors, so a failed unregistration does not stop the logout.
        /// </summary>
        public async void Logout()
        {
            var token = CrossFirebasePushNotification.Current.Token;
            await UnRegisterFirebaseToken(token);
            _wordPressClient.Logout();
        }

        /// <summary>
        /// Pass-throughs to the client with no error handling, so exceptions reach the caller.
        /// </summary>
        public async Task<SalesTrackerResult> GetSalesTracker()
        {
            return await _wordPressClient.GetSalesTracker();
        }

        public async Task<SalesTrackerProductsResult> GetSalesTrackerProduct(int Id)
        {
            return await _wordPressClient.GetSalesTrackerProduct(Id);
        }
    }
}
