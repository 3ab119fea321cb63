/*
 * An HSB colour picker made of three NGUI sliders, where the slider values are the hue, saturation
 * and brightness. The hsbColor and color properties read and write those slider values. Each
 * frame, Update tints the saturation and brightness slider backgrounds to preview their ranges. It
 * also paints the slider thumbs and the result sprite with the current colour.
 */
using UnityEngine;

public class ColorPickerNgui : MonoBehaviour
{
    public UISlider     hueSlider;
    public UISlider     saturationSlider;
    public UISlider     brightnessSlider;
    public UISprite     resultColor;

    public HSBColor hsbColor
    {
        get { return new HSBColor(hueSlider.value, saturationSlider.value, brightnessSlider.value); }
        set
        {
            hueSlider.value         = value.h;
            saturationSlider.value  = value.s;
            brightnessSlider.value  = value.b;
        }
    }

    public Color color
    {
        get { return hsbColor.ToColor(); }
        // Only moves the sliders; the thumbs and preview pick up the new colour on the next
        // Update.
        set { hsbColor = HSBColor.FromColor(value); }
    }

    void Update()
    {
        // The saturation track shows the current hue at full saturation and brightness, and the
        // brightness track shows the current hue and saturation at full brightness.
        saturationSlider.backgroundWidget.drawCall.dynamicMaterial.SetColor("_Color", new HSBColor(hueSlider.value, 1f, 1f).ToColor());
        brightnessSlider.backgroundWidget.drawCall.dynamicMaterial.SetColor("_Color", new HSBColor(hueSlider.value, saturationSlider.value, 1f).ToColor());

        Color c = color;
        hueSlider.thumb.GetComponent<UISprite>().color          = c;
        saturationSlider.thumb.GetComponent<UISprite>().color   = c;
        brightnessSlider.thumb.GetComponent<UISprite>().color   = c;
        resultColor.GetComponent<AnimatedColor>().color         = c;
    }
}
