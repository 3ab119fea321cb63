/*
 * Two-outcome status code; only SUCCESS (0) and ERROR (1) exist.
 */
namespace com.cyrevex.dragracing.protocol.store
{
  public enum StoreStatus
  {
    SUCCESS = 0,
    ERROR = 1,
  }
}
