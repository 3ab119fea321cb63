/*
 * Holds a list of rewards, hidden from the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class CareerProfReward : MonoBehaviour
{
    [HideInInspector] public List<Reward> rewards = new List<Reward>();
}
