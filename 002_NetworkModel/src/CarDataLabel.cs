/*
 * Shows the player car's gear, speed or RPM one digit per label, with speed in km/h or mph
 * according to the metric setting.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarDataLabel : MonoBehaviour {
    public enum CarDataType {
        GEAR,
        SPEED,
        RPM
    }

    private CarDragRace playerCar;

    public CarDataType dataType;
    public UILabel comment;
    public List<UILabel> labels = new List<UILabel>();
    public string playerName = "player";

    private string format;

    void OnEnable() {
        // The player is resolved again on each enable; if none is found, Update does nothing.
        playerCar = CarDragRace.holder.Resolve(playerName);
        // Zero-pads to one digit per label: three labels give "D3", so 57 becomes "057".
        format = "D" + labels.Count.ToString();
    }

    void Update() {
        if (playerCar) {
            switch (dataType) {
            case CarDataType.GEAR:
                SetText(Mathf.FloorToInt(playerCar.carX.gear).ToString(format));
                break;
            case CarDataType.SPEED:
                if (Settings.Instance != null && Settings.Instance.metric) {
                    SetText(Mathf.FloorToInt(playerCar.carX.speedKMH).ToString(format));
                } else {
                    SetText(Mathf.FloorToInt(playerCar.carX.speedMPH).ToString(format));
                }
                if (comment) {
                    // Like the check above, this falls back to MPH when Settings.Instance is absent.
                    comment.text = (Settings.Instance != null && Settings.Instance.metric) ? "KMH" : "MPH";
                }
                break;
            case CarDataType.RPM:
                SetText(Mathf.FloorToInt(playerCar.rpm).ToString(format));
                break;
            }
        }
    }

    /// <summary>
    /// Fills labels from the left. A longer number shows only its leading digits (1234 on three
    /// labels reads 123), and any leftover labels are blanked.
    /// </summary>
    private void SetText(string text) {
        for (int i = 0; i < labels.Count; ++i) {
            if (i < text.Length) {
                labels[i].text = text[i].ToString();
            } else
                labels[i].text = string.Empty;
        }
    }
}
