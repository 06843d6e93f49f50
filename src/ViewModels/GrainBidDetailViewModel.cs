/*
 * Holds one elevator for a detail page and titles the page after its company, or uses a general
 * title when built without one.
 */
using PriraZo.Models.Barchart;

namespace PriraZo.ViewModels
{
    public class GrainBidDetailViewModel : BaseViewModel
    {
        public Elevator Elevator { get; set; }
        public GrainBidDetailViewModel(Elevator item = null)
        {
            Title = item.company + " Bids";
            Elevator = item;
        }

        public GrainBidDetailViewModel()
        {
            Title = "Elevator Bids";
        }
    }
}
