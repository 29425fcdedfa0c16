/*
 * News entry keyed by uniqueID, with header and body text, a picture URL and a link URL.
 */
using UnityEngine;

public class globalNews : IUniqueId{
    public string uniqueID { get; set; }
    public string header { get; set; }
    public string body { get; set; }
    public string pictureURL { get; set; }
    public string linkURL { get; set; }
}
