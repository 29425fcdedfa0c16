/*
 * Loading screen hint record keyed by uniqueID, with a private active flag.
 */
using UnityEngine;

public class loadingScreenHints : IUniqueId
{
    public string uniqueID { get; set; }
    private bool bActive { get; set; }
}
