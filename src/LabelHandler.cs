/*
 * Fills the attached Text with a localized string once, at Start. A non-empty stringID takes
 * priority; otherwise the localisation entry's name is used as the id and also stored back into
 * stringID.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LabelHandler : MonoBehaviour
{
    [SerializeField]
    private Text textField;

    [SerializeField]
    private LocalisationEntry localisationText;

    [Tooltip("stringID has higher priority than localisationText. It is a uniqueID of string table")]
    [SerializeField]
    private string stringID;

    // Use this for initialization
    private void Start()
    {
        if (this.textField != null)
        {
            string outputText = null;

            if (!string.IsNullOrEmpty(this.stringID))
            {
                outputText = StringUtility.GetLocalizedString(this.stringID);
            }
            else if (this.localisationText != null)
            {
                outputText = StringUtility.GetLocalizedString(this.localisationText.name);
                this.stringID = this.localisationText.name;
            }

            // An empty or null lookup leaves the text set in the editor unchanged.
            if (!string.IsNullOrEmpty(outputText))
            {
                this.textField.text = outputText;
            }
        }
    }
}
