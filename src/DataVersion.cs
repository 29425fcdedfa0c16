/*
 * Holds a single integer data version number and has a parameterless constructor.
 */
using UnityEngine;
using SimpleJson;

public class DataVersion {

    public DataVersion() { }
    public int version { get; set; }
}
