/*
 * Result codes a mail call can report, sent as 32-bit integers.
 */
namespace com.selsario.services
{
  public enum MailServiceResult
  {
    Success = 0,
    Fail = 1,
    ConnectionError = 2,
  }
}
