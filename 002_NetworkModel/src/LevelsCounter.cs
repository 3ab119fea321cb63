/*
 * Shows completed levels as a strip of repeated texture tiles, one per completed level. Setting
 * maxLevels or completeLevels repaints at once, and Start and OnEnable repaint too.
 */
using UnityEngine;

public class LevelsCounter : MonoBehaviour
{
    public UITexture texture;

    private int _maxLevels;
    public int maxLevels
    {
        get { return _maxLevels;}
        set
        {
            _maxLevels = value;
            Repaint();
        }
    }

    private int _completeLevels;
    public int completeLevels
    {
        get { return _completeLevels;}
        set
        {
            _completeLevels = value;
            Repaint();
        }
    }

    public float width { get { return texture.mainTexture.width; }}

    public float progress
    {
        get
        {
            return (float) (_completeLevels)/ (float)(_maxLevels);
        }
    }

    void Start()
    {
        Repaint();
    }

    void OnEnable()
    {
        Repaint();
    }

    public void Repaint()
    {
        // progress * _maxLevels reduces to completeLevels, so with 3 completed levels and a
        // 32-pixel texture the widget becomes 96 pixels wide.
        texture.width = Mathf.RoundToInt(progress * _maxLevels * texture.mainTexture.width);

        // A scale of (completeLevels, 1) repeats the texture once per completed level across that
        // width. It is set on the draw call's dynamic material when one exists and on the widget's
        // material, and MarkAsChanged then makes the widget rebuild.
        var offset = new Vector2(completeLevels, 1);

        if (texture.drawCall != null && texture.drawCall.dynamicMaterial != null)
        {   
            texture.drawCall.dynamicMaterial.mainTextureScale = offset;
        }
        
        texture.material.mainTextureScale = offset;

        texture.MarkAsChanged();
    }
}
