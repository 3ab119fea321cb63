/*
 * Declares LadderStatus as an enum type in the ladder protocol namespace.
 */
namespace com.cyrevex.dragracing.protocol.ladder
{
  public enum LadderStatus
  {
  }
}
