using CommonServiceLocator;
using PriraZo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriraZo.Views
{
    /// <summary>
    /// The posts of one list of the news view model, each as a PostCardView.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostListView : ContentView
    {
        public PostListView(string listName)
        {
            InitializeComponent();
            BindingContext = ServiceLocator.Current.GetInstance<WordpressNewsViewModel>();
            Posts.SetBinding(BindableLayout.ItemsSourceProperty, listName);
        }
    }
}
