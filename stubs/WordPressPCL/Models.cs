// Stand-in for the WordPressPCL models the app reads, JSON names as the WordPress site sends them.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using WordPressPCL.Utility;

namespace WordPressPCL.Models
{
    public enum AuthMethod
    {
        Basic,
        JWT
    }

    public class RenderedText
    {
        [JsonProperty("rendered")]
        public string Rendered { get; set; }
    }

    /// <summary>
    /// Post keeps only the fields the app reads; WordPressPCL's Post also has id, link, excerpt,
    /// author, categories and more.
    /// </summary>
    public class Post
    {
        [JsonProperty("date")]
        public DateTime Date { get; set; }

        [JsonProperty("title")]
        public RenderedText Title { get; set; }

        [JsonProperty("content")]
        public RenderedText Content { get; set; }

        [JsonProperty("_embedded")]
        public Embedded Embedded { get; set; }
    }

    /// <summary>
    /// Only featured media and terms are kept; WordPressPCL's Embedded also carries the author
    /// list.
    /// </summary>
    public class Embedded
    {
        [JsonProperty("wp:featuredmedia")]
        public List<MediaItem> WpFeaturedmedia { get; set; }

        [JsonProperty("wp:term")]
        public List<List<Term>> WpTerm { get; set; }
    }

    public class MediaItem
    {
        [JsonProperty("source_url")]
        public string SourceUrl { get; set; }
    }

    public class Term
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    /// <summary>The weekend report post type: a post from its own route.</summary>
    public class ZenlariaReport : Post
    {
    }

    public class ZenlariaReportsQueryBuilder : PostsQueryBuilder
    {
    }

    public class User
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("roles")]
        public List<string> Roles { get; set; }

        [JsonProperty("billing_phone")]
        public string BillingPhone { get; set; }
    }

    public class Event
    {
        public string Title { get; set; }

        public string Url { get; set; }

        public int StartDay { get; set; }

        /// <summary>Three-letter month, e.g. "Mar".</summary>
        public string StartMonth { get; set; }

        public int StartYear { get; set; }
    }

    public class AnthemSymbol
    {
        public List<AnthemContract> Contracts { get; set; }
    }

    /// <summary>A futures contract: root, month code and two-digit year, e.g. ZC H 27.</summary>
    public class AnthemContract
    {
        public string Symbol { get; set; }

        public string Month { get; set; }

        public string Year { get; set; }
    }

    public class STProduct
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    public class SalesTrackerResult
    {
        public List<STProduct> Products { get; set; }
    }

    public class SalesTrackerProductsResult
    {
        public List<STProductDetails> Details { get; set; }
    }

    public class STProductDetails
    {
        public string Title { get; set; }

        public List<STSale> Values { get; set; }

        public List<STSummary> Summary { get; set; }
    }

    public class STSale
    {
        public string Date { get; set; }

        public string Contract { get; set; }

        public double Sold { get; set; }

        public double Price { get; set; }
    }

    public class STSummary
    {
        public double Sold { get; set; }

        public double Avg { get; set; }
    }
}
