/*
 * Outcome codes for logging a purchase, sent as 32-bit integers.
 */
namespace com.cyrevex.dragracing.protocol.store
{
  public enum LogPurchaseResult
  {
    SUCCESS = 0,
    ERROR = 1,
  }
}
