/*
 * Saves images that the page's web view passes back as a string shaped "mimeType|dataURI". The
 * registered callback hands each string to saveFile, which decodes it and gives it to the platform
 * media service.
 */
using System;
using System.Text.RegularExpressions;
using PriraZo.Interfaces;
using PriraZo.ViewModels;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FridayHlcPage : ContentPage
    {
        public FridayHlcPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates FridayWebView.
            FridayWebView.RegisterAction(data => saveFile(data));
            BindingContext = new FridayHlcViewModel();
        }

        public void saveFile(string dataURI)
        {
            try
            {
                var mimeType = dataURI.Split('|')[0];

                var regex = "data:image/(?<type>.+?),(?<data>.+)";
                // Example: "image/png|data:image/png;base64,AAAA" gives data "AAAA". With no
                // match, Value is empty and decoding yields zero bytes.
                var base64Data = Regex.Match(dataURI.Split('|')[1], regex).Groups["data"].Value;
                var binData = System.Convert.FromBase64String(base64Data);

                DependencyService.Get<IMediaService>().SaveImageFromByte(binData, mimeType);
                DisplayAlert("Image Download", "Check your gallery for the downloaded image.", "Ok");
            }
            catch (Exception e)
            {
                DisplayAlert("Error", e.Message, "Ok");
            }
        }
    }
}
