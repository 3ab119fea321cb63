/*
 * Result codes a login call can report, sent on the wire as 32-bit integers.
 */
namespace com.selsario.services
{
  public enum LoginServiceResult
  {
    Success = 0,
    Fail = 1,
    ConnectionError = 2,
    NotCorrectUserNameOrPassword = 3,
    UseConfirmedLogin = 4,
    BANNED = 5,
    VersionExpired = 6,
    DublicateUserName = 7,
  }
}
