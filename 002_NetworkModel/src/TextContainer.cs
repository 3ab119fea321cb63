/*
 * On `Awake`, which also runs in the editor, each entry of `strings` is moved into `addTexts` with
 * the `HandelGothicBT` font.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TextContainer : MonoBehaviour {

    [System.Serializable]
    public class AdditionalText {
        public string text;
        public LocaleContainer.Font font;
    }

    public List< AdditionalText > addTexts = new List< AdditionalText >();
    public List< string > strings = new List< string >();
    
    void Awake() {
        foreach (var str in strings) {
            addTexts.Add(new AdditionalText{ font = LocaleContainer.Font.HandelGothicBT, text = str });
        }
        // Clearing the list means a later `Awake` does not add the same strings again.
        strings.Clear();
    }
}
