using UnityEngine;

namespace AdventureCore {
    //just a simple helper class for elevator doors: most simply, it just moves the player & follower
    // up & down when the elevator doors open and close
    public class ElevatorMoveHelper : MonoBehaviour {
        /// <summary>
        /// Shifts only y, by yAmount, for the leader and one follower; x and z stay put, and
        /// negative values move down.
        /// </summary>
        public void MoveHeroes(float yAmount) {
            Transform leaderT = SceneManager.instance.CurrentParty.Leader.transform;
            leaderT.position = new Vector3(leaderT.position.x, leaderT.position.y + yAmount,
                leaderT.position.z);

            // Without a follower, only the leader moves.
            Hero follower = SceneManager.instance.CurrentParty.GetAnyFollower();
            if (follower)
            {
                Transform followerT = follower.transform;
                followerT.position = new Vector3(followerT.position.x, followerT.position.y + yAmount,
                    followerT.position.z);
            }
        }
    }
}
