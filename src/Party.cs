/*
 * Holds the leader and the other heroes and steers the followers after the leader. Whether a
 * member counts as leader is decided by comparing its hero with the dynamic data's current party
 * leader, not with the Leader field. LockFollowerMovement pins a destination that followers switch
 * to once they engage it. UpdateMovement re-issues walk targets each time it is called, and
 * UnlockFollowerMovement, also run by WalkToPointer, returns the followers to normal following.
 */
using PathologicalGames;
using UnityEngine;

namespace AdventureCore {
    public class Party {

        /// <summary>
        /// Locked means a fixed follower goal is set; engaged means followers have switched to that
        /// goal and stay on it until unlocked.
        /// </summary>
        private bool _followerDestLocked = false;
        private bool _followerDestEngaged = false;

        public Hero[] PartyMembers = new Hero[0];
        public Hero Leader;

        /// <summary>
        /// Vector3.zero means no goal; UpdateMovement ignores a locked goal of zero.
        /// </summary>
        private Vector3 _followDestGoalPos = Vector3.zero;




        public bool IsFollowerDestLocked() {
            return _followerDestLocked;
        }



        /// <summary> Returns any Follower that happens to be next in line to be leader. </summary>
        public Hero GetAnyFollower() {
            // Returns the first member whose hero differs from the current party leader; returns
            // null if every member is the leader or the array is empty.
            for (int i = 0; i < PartyMembers.Length; i++) {
                if (PartyMembers[i].hero != GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Hero) {
                    return PartyMembers[i];
                }
            }

            return null;
        }

        /// <summary> Returns the Hero prefab if it is in the Party. Returns null otherwise. </summary>
        public Hero GetHero(HeroNum heroId) {
            for (int i = 0; i < PartyMembers.Length; i++) {
                if (PartyMembers[i].hero == heroId) {
                    return PartyMembers[i];
                }
            }

            return null;
        }

        /// <summary> Switch Party Leader </summary>
        public void SwitchLeader() {
            // Swaps the member that is now the recorded party leader with the Leader field, so
            // Leader follows the dynamic data. Does nothing if no member matches.
            for (int i = 0; i < PartyMembers.Length; i++) {
                if (PartyMembers[i].hero == GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Hero) {
                    Hero temp = PartyMembers[i];
                    PartyMembers[i] = Leader;
                    Leader = temp;
                    break;
                }
            }
        }

        public void SetTint(Color _tint) {
            Leader.SetTint(_tint);

            for (int i = 0; i < PartyMembers.Length; i++) {
                PartyMembers[i].SetTint(_tint);
            }
        }

        public void WalkToPointer() {
            UnlockFollowerMovement();
            Leader.WalkToPointer();
        }

        public void WalkToPosition(Vector2 pos) {
            Leader.WalkToPosition(pos);
        }

        public void LockFollowerMovement(Vector3 followerMoveTarget) {
            _followerDestLocked = true;
            _followerDestEngaged = false;
            _followDestGoalPos = followerMoveTarget;
        }

        public void UnlockFollowerMovement() {
            _followerDestLocked = false;
            _followerDestEngaged = false;
            _followDestGoalPos = Vector3.zero;
        }

        /// <summary>
        /// Needed for followers to work with swapping positions and blocking.
        /// </summary>
        public void UpdateMovement() {
            for (int i = 0; i < PartyMembers.Length; i++) {

                if (PartyMembers[i].hero != GameManager.instance._dynamicDataManager.CurrentParty.PartyLeader.Hero) {
                    // Followers move when unlocked, or when locked with a nonzero goal; when
                    // locked with no goal, they stand still.
                    if (_followerDestLocked == false || _followDestGoalPos != Vector3.zero) {

                        //walk to the facing of the leader
                        Vector3 followPos = Vector3.zero;
                        // In a player-only conversation, followers go to the mirrored side:
                        // FollowerPos as is when the leader faces Left, flipped when the leader
                        // faces Right. Normal following is the reverse. followPos stays zero
                        // outside such conversations, which selects the normal branch below.
                        Conversation currConvo = GameManager.instance.Hud.GetActiveConversation();
                        if (GameManager.instance.Hud.IsConversationActive() && currConvo != null && currConvo.IsPlayerOnly) {
                            if (Leader.GetFacing() == Facing.Left) {
                                followPos = Leader.FollowerPos.position;
                            }
                            else {
                                followPos = Leader.FollowerPos.localPosition;
                                followPos.x = -followPos.x;

                                followPos = Leader.transform.TransformPoint(followPos);
                            }
                        }

                        if (followPos == Vector3.zero) {
                            if (Leader.GetFacing() == Facing.Right) {
                                followPos = Leader.FollowerPos.position;
                            }
                            else {
                                // Flips FollowerPos across the leader's local x axis and converts
                                // it to world space; for example, local (-1, 0, 0) becomes (1, 0,
                                // 0) in the leader's space.
                                followPos = Leader.FollowerPos.localPosition;
                                followPos.x = -followPos.x;

                                followPos = Leader.transform.TransformPoint(followPos);
                            }
                        }


                        // A locked goal is engaged when the usual follow point is within 0.3
                        // squared units (about 0.55 units) of it, when the leader has no path and
                        // none pending, or when a moving follower is farther from the goal than
                        // the follow point is. Once engaged, followers keep heading to the goal.
                        if (_followDestGoalPos != Vector3.zero && _followerDestLocked) {
                            if (_followerDestEngaged) {
                                followPos = _followDestGoalPos;
                            }
                            else {

                                float DistToFollowGoal = Vector3.SqrMagnitude(followPos - _followDestGoalPos);

                                if (DistToFollowGoal < .3f || (Leader.PolyNavAgent.pathPending == false && Leader.PolyNavAgent.hasPath == false)) {
                                    followPos = _followDestGoalPos;
                                    _followerDestEngaged = true;
                                }
                                else if (PartyMembers[i].IsMoving()) {
                                    float DistToLeaderGoal = Vector3.SqrMagnitude(PartyMembers[i].gameObject.transform.position - _followDestGoalPos);

                                    if (DistToFollowGoal < DistToLeaderGoal) {
                                        followPos = _followDestGoalPos;
                                        _followerDestEngaged = true;
                                    }
                                }
                            }

                        }

                        PartyMembers[i].WalkToPosition(followPos);
                    }
                }
            }
        }
    }
}
