/*
 * Outcome codes for store replies, sent as 32-bit integers.
 */
namespace com.cyrevex.dragracing.protocol.store
{
  public enum WebGlStoreStatus
  {
    SUCCESS = 0,
    ERROR = 1,
  }
}
