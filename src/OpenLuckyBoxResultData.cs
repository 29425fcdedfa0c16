/*
 * Server result of opening a lucky box; GetLuckyBoxInfo turns it into a luckyBoxInfo for display.
 */
using System.Collections.Generic;

public class OpenLuckyBoxResultData
{
    public OpenLuckyBoxResultData () {}
    public string boxID { get; set; }
    public string name { get; set; }
    public int sc { get; set; }
    public int hc { get; set; }
    public Dictionary<string, List<luckyBoxCardInfo>> cardDrops { get; set; }
    public string newCommander { get; set; }
    public float bonusRate { get; set; }

    /// <summary>
    /// Copies the currencies, name, bonus and commander. The ID comes from the boxID argument, not
    /// from resultData.boxID. The card lists from all cardDrops entries are joined into one array
    /// in dictionary enumeration order. When cardDrops is null, box.cards is not assigned. A null
    /// list value makes AddRange throw ArgumentNullException.
    /// </summary>
    public static luckyBoxInfo GetLuckyBoxInfo (OpenLuckyBoxResultData resultData, string boxID)
    {
        var box = new luckyBoxInfo();
        box.hc = resultData.hc;
        box.sc = resultData.sc;
        box.luckyBoxName = resultData.name;
        box.bonusRate = resultData.bonusRate;
        box.luckyBoxID = boxID;
        box.newCommander = resultData.newCommander;

        var cards = new List<luckyBoxCardInfo>();

        if (resultData.cardDrops != null)
        {
            foreach (var kvp in resultData.cardDrops)
            {
                List<luckyBoxCardInfo> generalCards = kvp.Value;
                cards.AddRange(generalCards);
            }

            box.cards = new luckyBoxCardInfo[cards.Count];
            var counter = 0;
            foreach (var card in cards)
            {
                box.cards[counter] = card;
                counter++;
            }
        }
        return box;
    }
}
