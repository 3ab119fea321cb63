/*
 * Serializable pairing of a GameObject with an atlas-rendering flag; ImpostorManager reads
 * GameObject to collect renderers and skips entries where it is null.
 */
using System;
using UnityEngine;

[Serializable]
public class ImpostorTarget
{
    public GameObject _gameObject;
    public GameObject GameObject
    {
        get
        {
            return _gameObject;
        }
        set
        {
            _gameObject = value;
        }
    }

    public bool _renderToAtlas = true;
    public bool RenderToAtlas
    {
        get
        {
            return _renderToAtlas;
        }
        set
        {
            _renderToAtlas = value;
        }
    }
}
