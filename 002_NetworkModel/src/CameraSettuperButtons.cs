/*
 * Holds seven public boolean flags on a MonoBehaviour; nothing shown here reads or acts on them.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

public class CameraSettuperButtons : MonoBehaviour
{
  public bool Finish;
  public bool BurnValues;
  public bool RemoveKey;
  public bool MoveToNext;
  public bool MoveToPrev;
  public bool Restore;
  public bool CopyFromAlternative;
}
