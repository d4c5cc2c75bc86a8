/*
 * Serializable placement for an NPC: scene, a named start object or a flag to use the scene
 * position, an explicit position, facing, and an active goal sequence. The copy constructor is
 * shallow, so Id and ActiveSequence still refer to the same assets.
 */
using AdvancedInspector;
using System;
using UnityEngine;


namespace AdventureCore {
	[Serializable]
	public class NPCStateData {
		public NPCId Id;

		public string Scene;
		public string StartPosObject;
		public bool UseScenePosition;
		public Vector3 Position;
		public Facing FacingDir;

		public NPCGoalSequence ActiveSequence;

		public NPCStateData() {}

		public NPCStateData(NPCStateData other) {
			Id = other.Id;
			Scene = other.Scene;
			StartPosObject = other.StartPosObject;
			UseScenePosition = other.UseScenePosition;
			Position = other.Position;
			FacingDir = other.FacingDir;
			ActiveSequence = other.ActiveSequence;
		}
	}
}
