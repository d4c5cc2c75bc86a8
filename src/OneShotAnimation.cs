/*
 * Maps one-shot animation ids to animator trigger names and back. Each Id's numeric value is its
 * position in Trigger, so the enum and the array must stay in the same order. GetTrigger indexes
 * directly and GetId scans linearly.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections.Generic; // Need this to use List<>

namespace AdventureCore {
    public class OneShotAnimation {

        public enum Id {
            None = 0,
            Abjure = 1,
            Aggress1 = 2,
            Aggress2 = 3,
            BusyHands = 4,
            DanceBallet = 5,
            DanceTap = 6,
            Flail = 7,
            ReachHigh=8,
            ReachLow=9,
            ReachMid=10,
            Selfie = 11,
            Sing = 12,
            SlumpDoor = 13,
            Throw = 14,
            ThrowPigeon = 15,
            UsePowers = 16,
            WasHit = 17,
            IdleInterrupt = 18,

            BalletPirouette = 19,
            BalletReverse = 20,
            NervousInterrupt = 21,
            Defeat = 22,
            Door = 23,
            Abscond = 24,
            Tablet = 25,
            TicketMachine = 26,
        }

        /// <summary>
        /// Entry 0 is null so that Id.None maps to no trigger; the entries after 18 continue in
        /// enum order, from BalletPirouette at 19 to TicketMachine at 26.
        /// </summary>
        public static string[] Trigger = new string[] {
            null, // 0
            "OneShot/Abjure", // 1
            "OneShot/Aggress01", // 2
            "OneShot/Aggress02", // 3
            "OneShot/BusyHands", // 4
            "OneShot/Dance/Ballet", // 5
            "OneShot/Dance/Tap", // 6
            "OneShot/Flail", // 7
            "Reach/High", // 8
            "Reach/Low", // 9
            "Reach/Mid", // 10
            "OneShot/Selfie", // 11
            "OneShot/Sing", // 12
            "OneShot/SlumpDoor", // 13
            "OneShot/Throw", // 14
            "OneShot/ThrowPigeon", // 15
            "OneShot/UsePowers", // 16
            "OneShot/Hit", // 17,  
            "IdleInterrupt",     // 18,
            "OneShot/Dance/BalletPirouette",
            "OneShot/Dance/BalletReverse",
            "NervousInterrupt",
            "OneShot/Defeat",
            "OneShot/Door",
            "OneShot/Abscond",
            "OneShot/Tablet",
            "OneShot/TicketMachine",
        };

        public static string GetTrigger(Id id) {
            // The cast value is used as the index, so an Id outside 0 to 26 throws
            // IndexOutOfRangeException.
            return Trigger[(int)id];
        }

        /// <summary>
        /// Returns the first Id whose trigger string equals searchTrigger, using exact,
        /// case-sensitive comparison. An unknown string gives None, and so does null, because it
        /// matches entry 0.
        /// </summary>
        public static Id GetId(string searchTrigger) {
            int index = 0;

            foreach (string it in Trigger) {
                if (it == searchTrigger) {
                    return (Id)index;
                }

                index++;
            }

            return Id.None;
        }
    }
}
