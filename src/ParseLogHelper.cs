/*
 * Static helper with a set of logging entry points for verb, interaction and asset-lookup events.
 * It holds a log folder under Unity's persistent data path and a private method that appends text
 * to a file.
 */
using AdventureCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

namespace AdventureCore {
    public static class ParseLogHelper {
        /// <summary>
        /// Set once, when the class is first used. The trailing slash lets a file name be appended
        /// directly.
        /// </summary>
        private static string _logPath = Application.persistentDataPath + "/Log/";

        public static void LogTargetInteractionAdditionToVerb(string interactableName, string verbName, string targetName, string[] message) {
            
        }

        public static void LogItemInteractionAdditionToVerb(string interactableName, string verbName, string targetName, string[] message) {
            
        }
        
        public static void LogVerbAdditionToInteractable(string interactableName, string verbName, string[] message) {
            
        }
        
        public static void LogItemOrAbilityMissing(string targetName, string verb) {
            
        }
        
        public static void LogTargetMissing(string targetName, string verb) {
            
        }

        public static void LogMultipleAssetFind(string search, int matches, string result) {
            
        }

        /// <summary>
        /// Creates the log folder if it is missing, then the file if it is absent, then appends the
        /// message as written, with no newline added. Only the _logPath folder is created, so a
        /// path outside it needs its own folder to exist already.
        /// </summary>
        private static void WriteToFile(string path, string message) {
            if (!Directory.Exists(_logPath))
                Directory.CreateDirectory(_logPath);

            if (!File.Exists(path)) {
                StreamWriter writer = File.CreateText(path);
                writer.Close();
            }

            using (StreamWriter writer = File.AppendText(path)) {
                writer.Write(message);
                writer.Close();
            }
        }
    }
}
