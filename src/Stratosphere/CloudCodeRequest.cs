using System.Collections.Generic;

namespace Stratosphere
{
    /// <summary>
    /// Runs the backend script scriptName; every parameter is sent as text.
    /// </summary>
    public class CloudCodeRequest : AlmeliaRequest
    {
        public string scriptName { get; set; }
        public Dictionary<string, string> param { get; set; }
    }
}
