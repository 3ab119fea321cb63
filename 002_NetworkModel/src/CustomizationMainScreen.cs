/*
 * Screen holding references to the rims, custom, stock and decal buttons.
 */
using UnityEngine;

public class CustomizationMainScreen : IScreen {

    public GameObject rimsButton;
    public GameObject customButton;
    public GameObject stockButton;
    public GameObject decalButton;
}
