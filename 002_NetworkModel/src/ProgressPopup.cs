using UnityEngine;

/// <summary>Popup with a busy indicator while a car's rating is recalculated or a network sign-in runs.</summary>
public class ProgressPopup : IScreen
{
    public enum Type
    {
        RatingUpdating,
        Connecting,
    }

    public UILabel label;
    public string ratingUpdatingText = "Updating rating...";
    public string connectingText = "Connecting...";

    public static void Show(Type type)
    {
        var controller = ScreenController.instance;
        if (controller == null)
            return;
        var popup = controller.GetScreen<ProgressPopup>(true);
        if (popup == null)
            return;
        if (popup.label != null)
            popup.label.text = LocaleContainer.Process(type == Type.Connecting ? popup.connectingText : popup.ratingUpdatingText);
        if (!controller.IsTop<ProgressPopup>())
            controller.PushScreen<ProgressPopup>(false, true);
    }

    /// <summary>Closes the popup if it is the top screen.</summary>
    public static void Hide()
    {
        var controller = ScreenController.instance;
        if (controller != null && controller.IsTop<ProgressPopup>())
            controller.PopScreen();
    }
}
