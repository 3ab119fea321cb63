/*
 * Outcome codes sent as 32-bit integers inside PasswordRestoreResponse.
 */
namespace com.cyrevex.dragracing.protocol.championship
{
  public enum PasswordRestoreResult
  {
    SUCCESS = 0,
    ERROR = 1,
    USER_IS_NOT_EXISTS = 2,
  }
}
