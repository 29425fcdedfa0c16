/*
 * A serializable pair that ties a string key to one GameObject.
 */
using System;
using UnityEngine;

namespace Utils
{
    [Serializable]
    public class StringToGameObjectMapping
    {
        public string Key;
        public GameObject GameObject;
    }
}
