using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace AdventureCore
{
    [Serializable]
    public class Episode1SaveData
    {
        public string Filename;
        public string SaveData;
    }

    public class Episode1SaveLoader
    {
        public List<Episode1SaveData> AvailableSaves = new List<Episode1SaveData>();

        private string _ep1FileLocations;
        private string _ep1CompletionCounter;

        public void LoadEpisode1Saves(string ep1SaveLocation)
        {
            _ep1FileLocations = ep1SaveLocation;
            // Clear first so a missing directory leaves no saves from an earlier load.
            AvailableSaves.Clear();

            if (!Directory.Exists(_ep1FileLocations))
            {
                return;
            }

            // Searches the top directory only.
            List<string> filesFound = new List<string>(Directory.GetFiles(_ep1FileLocations, "*.sav"));
            foreach (string savFile in filesFound)
            {
                string SaveGameString = GetEp1FileString(savFile);
                // Only saves whose decompressed text contains this marker are kept, and
                // AreAnyEp1SavesFinished depends on that filter.
                if (SaveGameString.Contains("218.5 XEF Backyard 2"))
                {
                    Episode1SaveData save = new Episode1SaveData();
                    save.Filename = savFile;
                    save.SaveData = SaveGameString;
                    AvailableSaves.Add(save);
                }
            }

        }

        public string GetEpisode1SaveData(string saveFilename)
        {
            foreach (Episode1SaveData data in AvailableSaves)
            {
                // Matches on the name without its extension, as returned by
                // GetEpisode1SaveListClean. The first match wins, and null means no loaded save
                // has that name.
                if(Path.GetFileNameWithoutExtension(data.Filename) == saveFilename)
                {
                    return data.SaveData;
                }
            }
            return null;
        }

        public string[] GetEpisode1SaveList()
        {
            List<string> saveList = new List<string>();
            foreach (Episode1SaveData data in AvailableSaves)
            {
                saveList.Add(data.Filename);
            }
            return saveList.ToArray();
        }

        public string[] GetEpisode1SaveListClean()
        {
            List<string> saveList = new List<string>();
            foreach (Episode1SaveData data in AvailableSaves)
            {
                saveList.Add(Path.GetFileNameWithoutExtension(data.Filename));
            }
            return saveList.ToArray();
        }

        public bool AreAnyEp1SavesFinished()
        {
            return AvailableSaves.Count > 0;
        }

        public string GetEp1FileString(string _fileName)
        {
            if (File.Exists(_fileName))
            {
                try
                {
                    using (FileStream fileStream = File.OpenRead(_fileName))
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress))
                            {
                                SaveManager.CopyTo(gzipStream, memoryStream);

                                // The whole file is inflated into memory before being decoded as
                                // UTF-8.
                                return Encoding.UTF8.GetString(memoryStream.ToArray());
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to read Save Game from " + _fileName + ": " + e);
                }
            }
            // Missing or unreadable files yield an empty string, so the marker check fails and the
            // file is skipped instead of throwing.
            return "";
        }
    }
}
