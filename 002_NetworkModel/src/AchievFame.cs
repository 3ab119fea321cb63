/*
 * Progress compares the current fame level against the fameLevel target.
 */
using UnityEngine;
using NetworkModel;

public class AchievFame : Achiev
{
    public int fameLevel;

    public override float Progress()
    {
        return Fame.instance.level / fameLevel;
    }
}
