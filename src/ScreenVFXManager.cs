/*
 * Fires full-screen effect animations by setting the "Activate" trigger on one of six Animators.
 * TriggerLineVFX maps a conversation line's effect type to the matching trigger method, and the
 * trigger methods can also be called directly. Each Animator's controller needs a trigger named
 * "Activate".
 */
using UnityEngine;
using AdventureCore;

public class ScreenVFXManager : MonoBehaviour
{
    public Animator WhiteFlashVFX;
    public Animator MinorFlashVFX;
    public Animator LongFlashVFX;
    public Animator TakeThatVFX;
    public Animator ObjectionVFX;
    public Animator HoldItVFX;

    public void TriggerLineVFX(ConversationLine.LineVFXTypes lineVFX)
    {
        // Effect types without a case here do nothing.
        switch(lineVFX)
        {
            case ConversationLine.LineVFXTypes.Flash:
                TriggerWhiteFlashVFX();
                break;
            case ConversationLine.LineVFXTypes.Flash_Minor:
                TriggerMinorFlashVFX();
                break;
            case ConversationLine.LineVFXTypes.HoldIt:
                TriggerHoldItVFX();
                break;
            case ConversationLine.LineVFXTypes.Long_Flash:
                TriggerLongFlash();
                break;
            case ConversationLine.LineVFXTypes.Objection:
                TriggerObjectionVFX();
                break;
            case ConversationLine.LineVFXTypes.TakeThat:
                TriggerTakeThatVFX();
                break;
        }
    }

    public void TriggerWhiteFlashVFX()
    {
        WhiteFlashVFX.SetTrigger("Activate");
    }

    /// <summary>
    /// Sets the same trigger on the same WhiteFlashVFX animator as TriggerWhiteFlashVFX, so the two
    /// calls are interchangeable.
    /// </summary>
    public void TriggerMajorFlashVFX()
    {
        WhiteFlashVFX.SetTrigger("Activate");
    }

    public void TriggerMinorFlashVFX()
    {
        MinorFlashVFX.SetTrigger("Activate");
    }

    public void TriggerTakeThatVFX()
    {
        TakeThatVFX.SetTrigger("Activate");
    }

    public void TriggerObjectionVFX()
    {
        ObjectionVFX.SetTrigger("Activate");
    }

    public void TriggerHoldItVFX()
    {
        HoldItVFX.SetTrigger("Activate");
    }

    public void TriggerLongFlash()
    {
        LongFlashVFX.SetTrigger("Activate");
    }
}
