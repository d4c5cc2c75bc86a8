/*
 * Holds a chart of note times and target indices, loaded from comma-separated text in which each
 * row gives a time in seconds and a target index. Text set through SetOverrideChartData takes
 * precedence over the BeatChartSource asset.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[Serializable]
public class RhythmNoteSheet
{
    public List<NoteEntry> NoteEntries = new List<NoteEntry>();
    public TextAsset BeatChartSource;

    private string _overrideChartData = null;

    public void SetOverrideChartData(string data)
    {
        _overrideChartData = data;
    }

    public void LoadBeatChart()
    {
        string[] rows;
        if(_overrideChartData == null)
        {
            // With neither an override nor an asset, the method returns before clearing, so the
            // existing NoteEntries stay.
            if(BeatChartSource == null)
            {
                return;
            }

            rows = BeatChartSource.text.Split('\n');
        }else
        {
            rows = _overrideChartData.Split('\n');
        }
        
        NoteEntries.Clear();

        int index = 0;
        foreach (string row in rows)
        {
            ++index;
            string[] cols = row.Split(',');
            // Rows with fewer than two fields, such as blank lines, are skipped silently and extra
            // fields are ignored; a row that fails to parse is logged with its 1-based line number
            // and skipped.
            if (cols.Length > 1)
            {
                NoteEntry entry = new NoteEntry();
                // Invariant culture keeps a '.' decimal point valid whatever the device locale is.
                if (!float.TryParse(cols[0], NumberStyles.Float, CultureInfo.InvariantCulture, out entry.NoteTime))
                {
                    Debug.LogWarning("Failed to parse note time on line " + index);
                    continue;
                }

                if (!int.TryParse(cols[1], out entry.NoteTargetIndex))
                {
                    Debug.LogWarning("Failed to parse note target on line " + index);
                    continue;
                }

                NoteEntries.Add(entry);
            }
        }
    }

    [Serializable]
    public class NoteEntry
    {
        public float NoteTime;
        public int NoteTargetIndex = -1;
    }
}
