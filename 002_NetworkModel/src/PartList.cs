/*
 * Builds a row of UpgradePart views, one for each upgrade category and grade that has a positive
 * free-card count for the current car class. The serialized firstPart is both the first entry and
 * the template for clones. Repaint runs on every enable. It reuses entries by index and clones
 * firstPart for any extra slots. It then trims the leftover entries, hiding firstPart rather than
 * destroying it.
 */
using System.Collections.Generic;

using UnityEngine;

public class PartList : MonoBehaviour
{
    [SerializeField] UpgradePart firstPart;

    /// <summary>
    /// Horizontal spacing between entries in local units; for example, the entry at index 2 sits
    /// 620 to the right of firstPart.
    /// </summary>
    float offset = 310;

    public List<UpgradePart> partList { get; private set; }

    void OnEnable()
    {
        Repaint();
    }

    void Repaint()
    {
        firstPart.gameObject.SetActive(true);
        // When the list is empty, firstPart becomes slot 0, so it is filled before any clone is
        // made.
        if (partList == null || partList.Count == 0) {
            partList = new List<UpgradePart>() { firstPart };
        }
        var curClass = InfoCarData.CurrentCarClass();
        var freeCards = Settings.Instance.GetFreeUpgradeCardsByClass(curClass.ToString());
        var itemIdx = 0;
        // Both loop bounds are exclusive, so CarBody and MaxCorrectUpradeGrade are never shown
        // themselves.
        for (var category = UpgradeData2.UpgradeCategory.Engine; category < UpgradeData2.UpgradeCategory.CarBody; ++category) {
            var catList = freeCards[category];
            for (var grade = UpgradeData2.UpgradeGrade.Common; grade < UpgradeData2.UpgradeGrade.MaxCorrectUpradeGrade; ++grade) {
                int count;
                if (catList.TryGetValue(grade, out count) && count > 0) {
                    if (itemIdx >= partList.Count) {
                        var go = UnityEngine.Object.Instantiate(firstPart.gameObject);
                        go.transform.parent = firstPart.transform.parent;
                        go.transform.localScale = firstPart.transform.localScale;
                        go.transform.localPosition = firstPart.transform.localPosition + new Vector3(offset * itemIdx, 0, 0);
                        partList.Add(go.GetComponent<UpgradePart>());
                    }
                    partList[itemIdx].carClass = curClass;
                    partList[itemIdx].category = category;
                    partList[itemIdx].grade = grade;
                    partList[itemIdx].count = count;
                    partList[itemIdx].Repaint();
                    itemIdx += 1;
                }
            }
        }

        while (itemIdx < partList.Count) {
            // firstPart is only hidden, so it stays available as the template for the next
            // Repaint.
            if (partList[itemIdx] == firstPart) {
                partList[itemIdx].gameObject.SetActive(false);
            } else {
                Destroy(partList[itemIdx].gameObject);
            }
            // RemoveAt shifts the next entry into the same index, which is why itemIdx does not
            // advance in this loop.
            partList.RemoveAt(itemIdx);
        }
    }
}
