/*
 * Base class for screens run by ScreenController, which identifies each screen by its GameObject
 * name. Subclasses override the empty lifecycle hooks they need. PopMe pops the screen if it is
 * current and otherwise removes it from the stack. The input property returns the ScreenInput on
 * the same object, looking it up once and then caching it.
 */
using UnityEngine;


  public class IScreen : MonoBehaviour
  {
    ScreenController.ScreenInput _cachedInput;

    public virtual bool Optimize {
      get {
        return false;
      }
    }

    public virtual void Activate()
    {
    }

    public virtual void Deactivate()
    {
    }

    public virtual void Preload()
    {
    }

    public virtual void OnPush()
    {
    }

    public virtual void OnPop()
    {
    }
    public virtual void OnDeactivate()
    {
    }

    public virtual void OnLoseFocus()
    {
    }

    public virtual void PopMe()
    {
      if (ScreenController.instance.currentScreen == name)
      {
        ScreenController.instance.PopScreen(1u);
      }
      else
      {
        ScreenController.instance.RemoveScreenFromStack(name);
      }
    }

    public bool isCurrent
    {
      get 
      {
        return ScreenController.instance.currentScreen == name;  
      }
    }

    public ScreenController.ScreenInput input
    {
      get {
        if (_cachedInput == null) {
          _cachedInput = GetComponent<ScreenController.ScreenInput>();
        }
        return _cachedInput;
      }
    }
  }
