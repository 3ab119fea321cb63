/*
 * Lays pages out side by side in a horizontal strip and lets the user drag or swipe between them,
 * snapping to a page on release. The current page is not stored; it is found by scanning which
 * page sits near local x 0. A drag shifts every page by the same amount, at most once per frame,
 * with overscroll limits at both ends. Release picks a target page, and Update eases all pages so
 * the target reaches x 0 over animTime. OnMapStartChange fires when an animation starts, and
 * OnMapChaged fires when one stops on a different page than before.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class MultiPage : MonoBehaviour
{
    public event System.Action<int> OnMapStartChange;
    public event System.Action OnMapChaged;

    public List<UIWidget> pages = new List<UIWidget>();

    public List<UIWidget> indicators = new List<UIWidget>();

    public bool hideInvisiblePages = false;

    /// <summary>
    /// Index of the page being animated toward, or -1 when idle; Update animates only while this is
    /// non-negative.
    /// </summary>
    protected int goTo = -1;
    private float animTime = 0.5f;

    private Vector2 lastDrag;
    private AnimationCurve animCurve;
    private float animElapsed = 0;
    /// <summary>
    /// Page index when the last change began; StopAnim compares against it to decide whether
    /// OnMapChaged fires.
    /// </summary>
    private int _prevIndex = -1;

    private bool _isSwipeMap = false;
    private BoxCollider _collider;

    public float screenWidth { get { return GetComponent<UIWidget>().width; } }

    /// <summary>
    /// Overscroll allowed past the first or last page is a tenth of the widget width, e.g. 80 for
    /// 800.
    /// </summary>
    public float maxOffset { get { return screenWidth * 0.1f; } }

    public UIWidget currentPage
    {
        get
        {
            foreach (var page in pages)
            {
                // A page is current when its offset lies within half its width of zero; if two
                // pages split evenly (400 and -400 at width 800), the earlier one in the list
                // wins, and null results if none qualifies.
                if (Mathf.Abs(page.cachedTransform.localPosition.x) <= page.width / 2f)
                {
                    return page;
                }
            }
            return null;
        }
    }

    public int currentIdx
    {
        get { return pages.IndexOf(currentPage); }
        set { SetPage(value); }
    }

    public List<UIWidget> visiblePages
    {
        get
        {
            var visible = new List<UIWidget>();
            foreach (var page in pages)
            {
                // Visible means offset plus maxOffset is below the width; at width 800 with
                // maxOffset 80, offsets under 720 qualify.
                if (Mathf.Abs(page.cachedTransform.localPosition.x) + maxOffset < page.width)
                {
                    visible.Add(page);
                }
            }
            return visible;
        }
    }

    /// <summary>
    /// Subclasses can narrow the set of pages that a release may snap to.
    /// </summary>
    public virtual List<UIWidget> availablePages { get { return visiblePages; } }

    public bool isAnimated { get { return goTo != -1; } }

    public bool isEnabled
    {
        get
        {
            if (_collider == null)
                return true;
            // Without a collider, input is always accepted; otherwise the screen input decides per
            // collider.
            return ScreenController.ScreenInput.GetColliderInput(_collider);
        }
    }

    virtual protected void Awake()
    {
        // Makes this object receive NGUI events that hit no other collider, so drags anywhere on
        // screen reach OnDrag.
        UICamera.fallThrough = gameObject;
        for (var i = 0; i < pages.Count; ++i)
        {
            // Page i starts at i times its width, so page 0 begins as the current page.
            var x = i * pages[i].width;
            pages[i].cachedTransform.localPosition = new Vector3(x, 0, 0);
        }
        _collider = GetComponent<BoxCollider>();
    }

    virtual protected void OnEnable()
    {
        UICamera.fallThrough = gameObject;
        _prevIndex = currentIdx;
    }

    protected virtual void OnDisable()
    {
        _isSwipeMap = false;
    }

    public void OnDrag(Vector2 delta)
    {
        if (!Settings.TvVersion)
        {
            DisableUnvisiblePages(-1);
            OnDrag_impl(delta);
        }
    }

    private bool isDragged = false;
    void OnDrag_impl(Vector2 delta)
    {
        // Only the first drag per frame is applied; Update clears the flag, and it is set even
        // when input is disabled.
        if (isDragged)
        {
            return;
        }
        isDragged = true;
        if (!isEnabled)
            return;
        var dx = delta.x;
        var cpx = currentPage.transform.localPosition.x;
        // At the first page, a rightward drag stops at maxOffset, e.g. cpx 50, maxOffset 80, dx
        // 100 becomes 30; the last page mirrors this to the left.
        if (dx > 0 && currentIdx == 0 && cpx >= 0)
        {
            //grow only to maxOffset
            dx = Mathf.Min(dx, maxOffset - cpx);
        }
        else if (dx < 0 && currentIdx == pages.Count - 1 && cpx <= 0)
        {
            dx = Mathf.Max(dx, -maxOffset - cpx);
        }
        foreach (var page in pages)
        {
            var pos = page.cachedTransform.localPosition;
            pos.x += dx;
            page.cachedTransform.localPosition = pos;
        }
        // Kept so the release can tell which way the user was dragging.
        lastDrag = delta;
    }

    public void OnPress(bool isDown)
    {
        if (!isEnabled)
            return;
        if (isDown)
        {
            StopAnim();
        }
        else
        {
            StartAnimMap();
        }
    }

    void StartAnimMap()
    {
        _prevIndex = currentIdx;
        if (availablePages.Count > 1)
        {
            // A rightward drag picks the earlier of the visible pages, which is the one being
            // revealed; otherwise the later one is picked.
            var mod = lastDrag.x > 0 ? 0 : 1;
            goTo = pages.IndexOf(availablePages[mod]);
        }
        else
        {
            // With no page on screen, stops without animating.
            if (availablePages.Count == 0)
            {
                StopAnim();
                return;
            }
            goTo = pages.IndexOf(availablePages[0]);
        }

        // The curve runs from the target page's current x to 0.
        float xFrom = pages[goTo].cachedTransform.localPosition.x;
        animTime = 0.5f;
        StartAnim(xFrom, 0, animTime);
    }

    public void GotoPage(int idx, float time = 1f)
    {
        // Already on this page: only the page hiding is applied, and no events fire.
        if (currentIdx == idx)
        {
            DisableUnvisiblePages(idx);
            return;
        }

        goTo = idx;
        float xFrom = pages[idx].cachedTransform.localPosition.x;
        animTime = time;
        StartAnim(xFrom, 0, animTime);
    }

    public void SetPage(int idx)
    {
        for (var i = 0; i < pages.Count; ++i)
        {
            // Places page idx at x 0 at once, with no animation or events.
            var x = (i - idx) * pages[i].width;
            pages[i].cachedTransform.localPosition = new Vector3(x, 0, 0);
        }
        DisableUnvisiblePages(idx);
    }

    protected virtual void StartAnim(float xFrom, float xTo, float time)
    {
        // Every page stays active while pages are moving.
        DisableUnvisiblePages(-1);
        animCurve = new AnimationCurve();
        animCurve.AddKey(0, xFrom);
        // A zero time uses one frame's deltaTime so the two curve keys keep distinct times.
        var d = time == 0 ? Time.deltaTime : time;
        animCurve.AddKey(d, xTo);
        animElapsed = 0;
        if (OnMapStartChange != null)
        {
            OnMapStartChange(goTo);
        }
    }

    void StopAnim()
    {
        goTo = -1;
		// Fires OnMapChaged only when the resting page differs from the one recorded when the
		// change began.
		DisableUnvisiblePages(currentIdx);
        if (_prevIndex != currentIdx)
        {
            if (OnMapChaged != null)
            {
                OnMapChaged();
            }
            _prevIndex = currentIdx;
        }
    }

    void DisableUnvisiblePages(int currentPage)
    {
        if (!hideInvisiblePages)
            return;
        for (var i = 0; i < pages.Count; ++i)
        {
            // Passing -1 shows every page.
            pages[i].cachedGameObject.SetActive(currentPage == -1 || i == currentPage);
        }
    }

    protected virtual void Update()
    {
        isDragged = false;
        if (goTo >= 0)
        {
            // Unscaled time lets pages animate even when the time scale is zero.
            animElapsed += Time.unscaledDeltaTime;
            var pos = pages[goTo].cachedTransform.localPosition;
            // All pages move by the gap between the curve value and the target's x, so their
            // spacing stays fixed.
            var dx = animCurve.Evaluate(animElapsed) - pos.x;
            foreach (var page in pages)
            {
                page.cachedTransform.localPosition += new Vector3(dx, 0, 0);
            }
            if (animElapsed >= animTime)
                StopAnim();
        }
        for (var i = 0; i < indicators.Count; ++i)
        {
            indicators[i].cachedGameObject.SetActive(i == currentIdx);
        }
    }

    virtual public void SwipeLeft()
    {
        var idx = currentIdx - 1;
        // With no page on that side, the same 300-unit push is split over three frames instead of
        // one.
        var frames = idx >= 0 ? 1 : 3;
        SwipeMap(frames, true);
    }

    virtual public void SwipeRight()
    {
        var idx = currentIdx + 1;
        var frames = idx < pages.Count ? 1 : 3;
        SwipeMap(frames, false);
    }


    public void SwipeMap(int frames, bool isLeft)
    {
        StartCoroutine(SwipeMap_couroutine(frames, isLeft));
    }

    IEnumerator SwipeMap_couroutine(int frames, bool isLeft)
    {
        // New swipes are ignored until the previous swipe and its snap animation finish.
        if (_isSwipeMap == true)
            yield break;

        _isSwipeMap = true;
        // Integer division gives 300 for one frame or 100 for three; a positive value moves pages
        // right for a left swipe.
        var deltaX = (300 / frames);
        if (!isLeft)
            deltaX *= -1;
        for (var i = 0; i < frames; ++i)
        {
            OnDrag_impl(new Vector2(deltaX, 0));
            yield return null;
        }
        // A simulated release starts the snap, then the coroutine waits animTime before accepting
        // another swipe.
        OnPress(false);
        yield return new WaitForSeconds(animTime);
        _isSwipeMap = false;
    }
}
