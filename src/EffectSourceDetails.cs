/*
 * Defines the source-detail records an effect request can carry to say where it came from: a
 * donation, four kinds of TikTok event, and three internal sources with no data. Each class
 * exposes a constant type string under the JSON name "type". Each implements
 * IEffectSourceDetails.Clone by forwarding to its own public Clone, which returns a new instance
 * of the same concrete class. EffectRequest.GetFollowUp relies on that clone so a follow-up does
 * not share the parent's details.
 */
using Newtonsoft.Json;
using System;

namespace PriroTia.Common
{
    /// <summary>
    /// Every property here is a string, Cost included, so Clone copies each value; Type is computed
    /// and needs no copy.
    /// </summary>
    public class StreamLabsDonationSourceDetails : IEffectSourceDetails
    {
        [JsonProperty("type")]
        public string Type => "stream-labs-donation";

        [JsonProperty("donationID")]
        public string DonationID { get; set; }

        [JsonProperty("cost")]
        public string Cost { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        IEffectSourceDetails IEffectSourceDetails.Clone() => Clone();

        public StreamLabsDonationSourceDetails Clone() => new StreamLabsDonationSourceDetails
        {
            DonationID = DonationID,
            Cost = Cost,
            Currency = Currency,
            Name = Name,
            Message = Message,
        };
    }

    /// <summary>
    /// Holds the fields common to the TikTok events, but Clone is abstract, so each subclass's
    /// Clone must copy Cost, Name and UserID itself; a new base property would have to be added to
    /// all four.
    /// </summary>
    public abstract class TikTokSourceDetails : IEffectSourceDetails
    {
        [JsonProperty("type")]
        public abstract string Type { get; }

        public abstract TikTokSourceDetails Clone();

        [JsonProperty("cost")]
        public int Cost { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("userID")]
        public string UserID { get; set; }

        IEffectSourceDetails IEffectSourceDetails.Clone() => Clone();
    }

    public class TikTokGiftSourceDetails : TikTokSourceDetails
    {
        [JsonProperty("type")]
        public override string Type => "tiktok-gift";

        [JsonProperty("giftID")]
        public int GiftID { get; set; }

        [JsonProperty("giftName")]
        public string GiftName { get; set; }

        [JsonProperty("transactionID")]
        public string TransactionID { get; set; }

        /// <summary>
        /// The override returns the concrete type as a covariant return and also copies the three
        /// gift fields.
        /// </summary>
        public override TikTokGiftSourceDetails Clone() => new TikTokGiftSourceDetails
        {
            Cost = Cost,
            Name = Name,
            UserID = UserID,
            GiftID = GiftID,
            GiftName = GiftName,
            TransactionID = TransactionID,
        };
    }

    /// <summary>
    /// Likes, follows and shares add no fields, so their clones copy only the three base
    /// properties.
    /// </summary>
    public class TikTokLikeSourceDetails : TikTokSourceDetails
    {
        [JsonProperty("type")]
        public override string Type => "tiktok-like";

        public override TikTokLikeSourceDetails Clone() => new TikTokLikeSourceDetails
        {
            Cost = Cost,
            Name = Name,
            UserID = UserID,
        };
    }

    public class TikTokFollowSourceDetails : TikTokSourceDetails
    {
        [JsonProperty("type")]
        public override string Type => "tiktok-follow";

        public override TikTokFollowSourceDetails Clone() => new TikTokFollowSourceDetails
        {
            Cost = Cost,
            Name = Name,
            UserID = UserID,
        };
    }

    public class TikTokShareSourceDetails : TikTokSourceDetails
    {
        [JsonProperty("type")]
        public override string Type => "tiktok-share";

        public override TikTokShareSourceDetails Clone() => new TikTokShareSourceDetails
        {
            Cost = Cost,
            Name = Name,
            UserID = UserID,
        };
    }

    /// <summary>
    /// Holds no data, so cloning just creates a fresh instance; the chaos-mode and retry sources
    /// below follow the same pattern.
    /// </summary>
    public class PriroTiaTestSourceDetails : IEffectSourceDetails
    {
        [JsonProperty("type")]
        public string Type => "prirotia-test";

        IEffectSourceDetails IEffectSourceDetails.Clone() => Clone();

        public PriroTiaTestSourceDetails Clone() => new PriroTiaTestSourceDetails();
    }

    public class PriroTiaChaosModeSourceDetails : IEffectSourceDetails
    {
        [JsonProperty("type")]
        public string Type => "prirotia-chaos-mode";

        IEffectSourceDetails IEffectSourceDetails.Clone() => Clone();

        public PriroTiaChaosModeSourceDetails Clone() => new PriroTiaChaosModeSourceDetails();
    }

    public class PriroTiaRetrySourceDetails : IEffectSourceDetails
    {
        [JsonProperty("type")]
        public string Type => "prirotia-retry";

        IEffectSourceDetails IEffectSourceDetails.Clone() => Clone();

        public PriroTiaRetrySourceDetails Clone() => new PriroTiaRetrySourceDetails();
    }
}
