/// <summary>
/// Concrete subclass of ApplicationEventDispatcher.InternalDispatcherBehaviour that declares no
/// members of its own.
/// </summary>
internal class ApplicationEventDispatcherBehaviour : ApplicationEventDispatcher.InternalDispatcherBehaviour
{
}
