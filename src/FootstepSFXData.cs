/*
 * Plays a footstep clip chosen at random from the set for the floor material, using the inherited
 * PlaySound. The sound goes to leaderGroup when the stepping character is SceneManager's current
 * hero and to nonLeaderGroup otherwise. Nothing plays if there is no SceneManager instance or no
 * current hero.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace AdventureCore
{
public class FootstepSFXData : AudioSourceManager{

	public enum CharacterModifier { Generic, None };

	[SerializeField]
	private AudioClip[] genericFloorSFX;
	[SerializeField]
	private AudioClip[] grassFloorSFX;
	[SerializeField]
	private AudioClip[] woodFloorSFX;

    [SerializeField]
    private AudioMixerGroup leaderGroup, nonLeaderGroup;

    public void TriggerFootstep(Floor.Material _mat, CharacterModifier modifier, Character _hero)
    {
        if(SceneManager.instance == null)
        {
            return;
        }

        if(SceneManager.instance.CurrentHero == null)
        {
            return;
        }

        AudioMixerGroup mixer;

        if (SceneManager.instance.CurrentHero == _hero)
        {
            mixer = leaderGroup;
        }
        else
        {
            mixer = nonLeaderGroup;
        }

        PlaySound(GetSFX(_mat,modifier), false, mixer);

    }

	public AudioClip GetSFX(Floor.Material _mat, CharacterModifier modifier)
	{
		switch(_mat)
		{
			case(Floor.Material.Generic):
				return genericFloorSFX.RandomlySelect();
              
			case(Floor.Material.Grass):
				return grassFloorSFX.RandomlySelect();

			case(Floor.Material.Wood):
				return woodFloorSFX.RandomlySelect();

			default:
				break;
		}

		// A material with no case returns null, and TriggerFootstep hands that null clip to
		// PlaySound unchanged.
		return null;
	}
}
}
