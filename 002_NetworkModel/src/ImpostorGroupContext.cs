/*
 * Holds one impostor group's state for one camera context: a tint whose alpha fades toward 255 or
 * 0 over half a second, and an active flag. Show and Hide start fades, and Update advances them.
 * Activate passes false, and Deactivate passes true, with this context index to the owner's
 * SetSceneGameObjectsVisibility.
 */
using UnityEngine;

public class ImpostorGroupContext
{
    public ImpostorGroupContext(ImpostorGroup group, int cameraContextIndex)
    {
        _owner = group;
        CameraContextIndex = cameraContextIndex;
    }
    
    public ImpostorGroup owner
    {
        get
        {
            return _owner;
        }
    }
    
    public Color32 color
    {
        get
        {
            return _color;
        }
    }
    
    public bool isVisible
    {
        get
        {
            // Any nonzero alpha counts as visible, so a group in the middle of a fade-out is still
            // rendered.
            return _color.a > 0;
        }
    }

    public int CameraContextIndex { get; private set; }
    
    public void Update(float dt)
    {
        if(_fadeEnabled)
        {
            _fadeTime -= Time.deltaTime;
            if(_fadeTime < 0)
            {
                _fadeEnabled = false;
                _fadeTime = 0;
            }
            // The fade is linear. Showing from 0 gives a delta of 510 per second, so after 0.25 s
            // alpha is 127. Clamping the timer to 0 makes the last step land exactly on the
            // target.
            _color.a = (byte)(_fadeFrom + (TimeToFade - _fadeTime) * _fadeDelta);
        }
    }
    
    public void ShowImpostors(bool fadeIn = true)
    {
        if(!fadeIn)
        {
            _color.a = 255;
        }
        else
        {
            _fadeEnabled = true;
            _fadeTime = TimeToFade;
            _fadeFrom = _color.a;
            _fadeDelta = (255 - _color.a) / TimeToFade;
        }
    }
    
    public void HideImpostors(bool fadeOut = true)
    {
        if(!fadeOut)
        {
            _color.a = 0;
        }
        else
        {
            _fadeEnabled = true;
            _fadeTime = TimeToFade;
            _fadeFrom = _color.a;
            _fadeDelta = (0 - _color.a) / TimeToFade;
        }
    }
    
    public void Activate(bool fade = true)
    {
        active = true;
        ShowImpostors(fade);
        owner.SetSceneGameObjectsVisibility(CameraContextIndex, false);
    }
    
    public void Deactivate(bool fade = true)
    {
        active = false;
        HideImpostors(fade);
        owner.SetSceneGameObjectsVisibility(CameraContextIndex, true);
    }

    private const float TimeToFade = 0.5f;
    private bool _fadeEnabled;
    private float _fadeTime, _fadeFrom;
    /// <summary>
    /// Starts fully transparent, so a new context stays hidden until it is shown.
    /// </summary>
    private Color32 _color = new Color32(255,255,255,0);
    private ImpostorGroup _owner;
    private float _fadeDelta = 1.0f;
    public bool active;

}
