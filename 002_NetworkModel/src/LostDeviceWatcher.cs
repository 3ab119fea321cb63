/*
 * Watches the atlas render texture each frame. When it is no longer created, Create is retried
 * every frame until it succeeds. The glyphs are then redrawn after the frame ends, because a
 * recreated texture's contents need drawing again.
 */
using System.Collections;
using UnityEngine;

// Lost device renderer texture.
public class LostDeviceWatcher : MonoBehaviour
{
    private bool _lost;
    public RenderTexture _renderTexture;
    public FontFilterAtlas FontFilterAtlas{get;set;}

    public void LateUpdate()
    {
        // Unity's bool conversion is false for a null or destroyed texture.
        if (!FontFilterAtlas.Atlas)
            return;

        if (!FontFilterAtlas.Atlas.IsCreated() && !_lost)
        {
            _lost = true;
        }

        if (_lost)
        {
            FontFilterAtlas.Atlas.Create();
        }

        if (_lost && FontFilterAtlas.Atlas.IsCreated())
        {
            _lost = false;
            StartCoroutine(RepackAtlas());
        }
    }

    private IEnumerator RepackAtlas()
    {
        yield return new WaitForEndOfFrame();
        this.FontFilterAtlas.RepackAtlas();
        // The public field holds the repacked atlas.
        this._renderTexture = this.FontFilterAtlas.Atlas;
    }
}
