namespace com.cyrevex.dragracing.protocol.championship
{
  public enum CareerStatus
  {
    NONE = 0,
  }
}
