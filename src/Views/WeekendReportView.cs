/*
 * Binds the card to the first WeekendReports item at construction, or to null if there is none;
 * later reloads don't update it.
 */
using System.Linq;
using CommonServiceLocator;
using PriraZo.ViewModels;

namespace PriraZo.Views
{
    /// <summary>
    /// The newest weekend report.
    /// </summary>
    public class WeekendReportView : PostCardView
    {
        public WeekendReportView()
        {
            BindingContext = ServiceLocator.Current.GetInstance<WordpressNewsViewModel>().WeekendReports?.FirstOrDefault();
        }
    }
}
