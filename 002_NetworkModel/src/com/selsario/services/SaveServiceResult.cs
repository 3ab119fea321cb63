/*
 * Return codes of PushSaveData, carried on the wire as i32 values 0 to 2.
 */
namespace com.selsario.services
{
  public enum SaveServiceResult
  {
    Success = 0,
    Fail = 1,
    ConnectionError = 2,
  }
}
