/*
 * Base rules component; its opponents' time modifier defaults to zero.
 */
using UnityEngine;

public class ILevelDataRules : MonoBehaviour
{

    public virtual float OpponentsTimeModificator()
    {
        return 0;
    }
}
