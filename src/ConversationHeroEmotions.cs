using UnityEngine;

/// <summary>
/// Unity serializes enums as their int values, so these numbers are what gets stored.
/// </summary>
[System.Serializable]
public class ConversationHeroEmotions
{
    // codes that can appear after the speaker- this is the emotion, or sometimes object that's being referenced
    public enum Emotions
    {
        /// <summary>
        /// Values are explicit so reordering members does not change the stored numbers. Don't
        /// renumber.
        /// </summary>
        Angry = 0,
        Annoyed = 1,
        Embarrassed = 2,
        Laugh = 3,
        Neutral = 4,
        Sad = 5,
        Happy = 6,
        Upset = 7,
        Confer = 8,             // also used for thinking
        Secret = 9,             // whispering (not town)
        SecretBack = 10,        // whispering back (not town)
        Tablet = 11,            // not town
        Evidence = 12,         // not town
        Objection = 13,
        Shocked = 14,           // SHOCK NOT TOWN
        Thinking = 15,           // NOT TOWN        
        Speaking = 16,
        Speaking2 = 17,
    }
}
