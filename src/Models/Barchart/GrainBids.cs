using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace PriraZo.Models.Barchart
{
    /// <summary>
    /// getGrainBids.json answer: the elevators near a zip code, nearest first.
    /// </summary>
    public class GrainBidRootObject
    {
        public List<Elevator> results { get; set; }
    }

    public class Elevator
    {
        public int id { get; set; }
        public string company { get; set; }
        public string location { get; set; }
        public string address { get; set; }
        /// <summary>"City, ST zip" line.</summary>
        public string address2 { get; set; }
        public string phone { get; set; }
        public string url { get; set; }
        public double distance { get; set; }
        public DateTime basisTimestamp { get; set; }
        /// <summary>The bids as sent.</summary>
        public List<Bid> bids { get; set; }
        /// <summary>The bids grouped by commodity (GrainBidViewModel fills it).</summary>
        public List<SingleProductBids> Bids { get; set; }
    }

    public class SingleProductBids
    {
        public string name { get; set; }
        public List<Bid> bids { get; set; }
    }

    /// <summary>
    /// One cash bid: price and basis (dollars per bushel) for a delivery period.
    /// </summary>
    public class Bid
    {
        public string commodity_display_name { get; set; }
        public double cashprice { get; set; }
        public double basis { get; set; }
        public DateTime deliveryStart { get; set; }
        public DateTime deliveryEnd { get; set; }

        public string FullDate => deliveryStart.ToString("MMM yyyy", CultureInfo.InvariantCulture);

        public string FullPrice => basis.ToString("+0.00;-0.00;0.00", CultureInfo.InvariantCulture) + " basis";

        public Color Color => Result.ColorOf(basis);
    }
}
