/*
 * An IScreen subclass that declares no members of its own.
 */
using UnityEngine;

public class UndergroundExit : IScreen
{
}
