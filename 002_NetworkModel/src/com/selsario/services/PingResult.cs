/*
 * Outcomes of a ping, carried as the integer result of PingResponse.
 */
namespace com.selsario.services
{
  public enum PingResult
  {
    SUCCESS = 0,
    USE_CONFIRM_LOGIN = 1,
    BANNED = 2,
  }
}
