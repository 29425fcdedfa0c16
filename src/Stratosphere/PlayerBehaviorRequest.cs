using System.Collections.Generic;

namespace Stratosphere
{
    /// <summary>
    /// Analytics of the player's progress: new user flow step, matches played and money spent.
    /// </summary>
    public class PlayerBehaviorRequest : AlmeliaRequest
    {
        public int nufMatch { get; set; }
        public int nufProgressStep { get; set; }
        public float combinedNufStep { get; set; }
        public int matchResult { get; set; }
        public int matchesPlayedSP { get; set; }
        public int matchesPlayedMP { get; set; }
        public int stagesClicked { get; set; }
        public float realMoneySpendInEuros { get; set; }
        public string abTestGroup { get; set; }
        public List<string> firstButtonsClicked { get; set; }
    }
}
