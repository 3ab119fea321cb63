/*
 * Two resource kinds, SOFT and HARD, numbered 0 and 1.
 */
namespace com.cyrevex.dragracing.protocol.championship
{
  public enum ResourceType
  {
    SOFT = 0,
    HARD = 1,
  }
}
