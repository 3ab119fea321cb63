/*
 * Client platform codes; 0 is the only value defined.
 */
namespace com.selsario.services
{
  public enum Platform
  {
    Android = 0,
  }
}
