/// <summary>
/// Pairs one request's response payload with its error message.
/// </summary>
public class LogStoreResult<T>
{
    public string message;
    public T data;
}
