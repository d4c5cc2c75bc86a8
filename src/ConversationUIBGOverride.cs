/*
 * Stores a list of mappings from a speaker's blood-type text colour to a replacement background
 * sprite and an optional new text colour. GetTextMapping returns the first mapping whose blood
 * colour equals the given colour, or null when none does.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Convo UI Override", menuName = "Adventure/Conversation UI Override")]
public class ConversationUIBGOverride : ScriptableObject
{
    [System.Serializable]
    public class TextColorMapping
    {
        public ConversationSpeaker.BloodTypeTextColor StartingTextColor;
        public Sprite BGOverride;
        public bool OverrideTextColor = false;
        public Color NewTextColor = Color.white;
    }

    public List<TextColorMapping> TextMappings = new List<TextColorMapping>();

    public TextColorMapping GetTextMapping(Color startingColor)
    {
        foreach(TextColorMapping mapping in TextMappings)
        {
            // Earlier entries win when two mappings resolve to the same colour.
            if (startingColor == ConversationSpeaker.GetBloodColor(mapping.StartingTextColor))
                return mapping;
        }

        return null;
    }
}
