/*
 * Static coroutines that start a game action (a conversation, a message, a cutscene or a scene
 * change) and then wait until it completes, so a caller can yield on them one after another. Each
 * method starts its action through the GameManager, SceneManager or SceneWrangler singleton and
 * then polls that system's state with WaitUntil. The methods must be run with StartCoroutine or
 * yielded from another coroutine.
 */
using AdventureCore;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionMacro : MonoBehaviour
{

    /// <summary>
    /// When C is null, both flags are checked on their own, so one call can start the party
    /// conversation and also end the active one.
    /// </summary>
    public static IEnumerator Conversation(AdventureCore.Conversation C, bool triggerPartyConversation = false, bool endActiveConversation = false)
    {
        // Play Conversation
        if (C != null)
        {
            GameManager.instance.Hud.ShowConversation(C);
        }
        else
        {
            if (triggerPartyConversation)
            {
                SceneManager.instance.TriggerHeroConversation();
            }

            if (endActiveConversation)
            {
                GameManager.instance.Hud.GetActiveConversationUI().EndConversationOnNexLine();
            }

        }
        // Waits one frame before polling, so the wait does not test the HUD in the same frame the
        // conversation was started.
        yield return null;

        // Wait for the conversation to finish
        yield return new WaitUntil(() => !GameManager.instance.Hud.IsConversationActive());
    }

    public static IEnumerator Message(InteractionMessageData M, bool useAnyHero = false)
    {
        // Get the current hero
        AdventureCore.HeroNum currentHero = useAnyHero ? AdventureCore.HeroNum.None : AdventureCore.Hero.ActiveHero;

        GameManager.instance.QueueMessages(M.GetText(currentHero), null);

        // Wait for it to end
        yield return new WaitUntil(() => GameManager.instance.Hud.State != HudState.Message);
    }

    public static IEnumerator Cutscene(string cutsceneName)
    {
        // If the movie player is missing, this logs an error and the coroutine ends at once
        // without waiting.
        if (SceneManager.instance != null && SceneManager.instance.SceneMoviePlayer != null)
        {
            SceneManager.instance.SceneMoviePlayer.SetVideoClipPath(cutsceneName);
            SceneManager.instance.SceneMoviePlayer.Play();
            yield return null;

            yield return new WaitUntil(() => !SceneManager.instance.SceneMoviePlayer.IsPlaying);
        } else {
            Debug.LogError("No movie player attached to SceneManager!  Playing move " + cutsceneName + " failed!");
        }
    }

    public static IEnumerator ChangeScene(string newSceneName, bool useFade = true)
    {
        if (string.IsNullOrEmpty(newSceneName))
        {
            Debug.LogWarning("ChangeScene: No scene name given!");
            yield break;
        }

        if (useFade)
        {
            // The pause menu is turned off for the fade, and nothing here turns it back on.
            GameManager.instance.Hud.disablePauseMenu = true;
            AdventureCore.SceneWrangler.instance.Fade(AdventureCore.FadeType.FadeOut, null);
            yield return null;

            yield return new WaitUntil(() => !AdventureCore.SceneWrangler.instance.isTransitioning);
        }

        // With useFade false, the scene change happens on the coroutine's first step with no wait.
        AdventureCore.GameManager.instance.ChangeScene(newSceneName, false);
    }
}
