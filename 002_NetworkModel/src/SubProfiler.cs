/*
 * Disposable marker whose constructor and Dispose are empty, so it does nothing.
 */
using System;
using UnityEngine;

public class SubProfiler : IDisposable {
    public SubProfiler (string name) {
    }

    public void Dispose () {
    }
}
