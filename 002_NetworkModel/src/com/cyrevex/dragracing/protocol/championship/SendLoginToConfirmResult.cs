/*
 * Login confirmation outcomes numbered 0 to 3, decoded from field 1 of SendLoginToConfirmResponse.
 */
namespace com.cyrevex.dragracing.protocol.championship
{
  public enum SendLoginToConfirmResult
  {
    SUCCESS = 0,
    ERROR = 1,
    ALREADY_REGISTERED = 2,
    WAIT_CONFIRM = 3,
  }
}
