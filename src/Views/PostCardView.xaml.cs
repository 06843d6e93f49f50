/*
 * Shows one post as a card and, on tap, passes the post to the shared news view model that the
 * detail page binds to.
 */
using System;
using CommonServiceLocator;
using PriraZo.Pages;
using PriraZo.ViewModels;
using WordPressPCL.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Views
{
    /// <summary>
    /// One post (its BindingContext) as a card; a tap opens it in WordpressNewsDetailPage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostCardView : ContentView
    {
        public PostCardView()
        {
            InitializeComponent();
        }

        async void Post_Tapped(object sender, EventArgs e)
        {
            var news = ServiceLocator.Current.GetInstance<WordpressNewsViewModel>();
            // The detail page's context is the view model, not the post, so the post has to be
            // stored as SelectedPost before the page is pushed.
            news.SelectedPost = (Post)BindingContext;
            await Navigation.PushAsync(new WordpressNewsDetailPage { BindingContext = news });
        }
    }
}
