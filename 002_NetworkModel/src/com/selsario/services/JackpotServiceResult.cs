/*
 * Outcome codes carried as an i32 in a jackpot info response.
 */
namespace com.selsario.services
{
  public enum JackpotServiceResult
  {
    Success = 0,
    Fail = 1,
    ConnectionError = 2,
  }
}
