/*
 * Serializable pairing of an alternative event with its replacement prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class PrefabLinkByAlternativeEvent
{
    public AlternativeEvent AlternativeEvent;
    public GameObject PrefabLink;
}
