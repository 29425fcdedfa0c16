using System.Collections.Generic;

namespace Stratosphere
{
    /// <summary>
    /// A script's answer: response is all of its script data, result its "result" object and
    /// rawResult that object's JSON. result and rawResult stay null without a "result" object.
    /// </summary>
    public class CloudCodeResult : AlmeliaResult
    {
        public IDictionary<string, object> response { get; set; }
        public IDictionary<string, object> result { get; set; }
        public string rawResult { get; set; }
    }
}
