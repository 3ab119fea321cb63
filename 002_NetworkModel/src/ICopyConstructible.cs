/// <summary>
/// A car visual component that can take its set-up (meshes, shaders, shared settings) from the same
/// component of another car instance.
/// </summary>
public interface ICopyConstructible<T>
{
    void CopyFrom(T source);
}
