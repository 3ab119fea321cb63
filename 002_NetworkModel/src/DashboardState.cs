/*
 * On Start, shows or hides the Dashboard child of the screen controller according to
 * dashboardShow.
 */
using UnityEngine;

public class DashboardState : MonoBehaviour
{
    public bool dashboardShow = true;

    void Start()
    {
        GameObject go = ScreenController.instance.gameObject.GetFirstChildByName("Dashboard");

        if (go)
        {
            go.gameObject.SetActive(dashboardShow);
        }
    }
}
