using UnityEngine;

// ReSharper disable once CheckNamespace
public class GSVPScreen : IScreen { }
