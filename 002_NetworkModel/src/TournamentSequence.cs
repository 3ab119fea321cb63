/*
 * Holds an ordered list of TournamentData objects set in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentSequence : MonoBehaviour
{
    [SerializeField] public List<TournamentData> sequence;
    
}
