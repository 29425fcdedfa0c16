using System;

public class specialOfferData : IUniqueId
{
    //Example:
    //SpecialOffer_Card_CA0003
    //SpecialOffer_GoldPack_1
    public specialOfferData() { }

    public string uniqueID { get; set; }

    //i.e. SoftCurrency,HardCurrency,Units
    public string type { get; set; }

    //Example: TO2002,CA0003,S0003
    public string id { get; set; }

    //Visibility Low Bound
    public int minArena { get; set; }

    //Visibility High Bound
    public int maxArena { get; set; }

    //Offer price or 0 if free
    public int priceSC { get; set; }

    //Offer price or 0 if free
    public int priceHC { get; set; }

    //In app store identifier or empty if no real valued product
    public string pricePack { get; set; }

    //amount of spoils or card level or HC
    public int amount { get; set; }

    // Time of first nessecery refresh
    public string startDate { get; set; }

    // Time of last nessecarry refresh
    public string endDate { get; set; }

    // Name of locaID for the header of the offer
    public string locaHeaderID { get; set; }

    //Additional information for the offer. Depending on the type of the offer this can mean different things.
    public float extraValue { get; set; }

    public string imageURL { get; set; }

    public DateTime getStartDate()
    {
        return TimeHelper.ParseStringToTime(startDate, true);
    }

    public DateTime getEndDate()
    {
        return TimeHelper.ParseStringToTime(endDate, true);
    }
}
