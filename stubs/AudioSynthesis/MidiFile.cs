// Stand-in for the AudioSynthesis library's MIDI reader (not available here): the file is read by the NAudio.Midi package.
using System.Linq;
using AudioSynthesis.Midi.Event;

namespace AudioSynthesis.Midi
{
    public class MidiFile
    {
        public MidiFile(string path)
        {
            NAudio.Midi.MidiFile file = new NAudio.Midi.MidiFile(path, false);
            Division = file.DeltaTicksPerQuarterNote;
            Tracks = Enumerable.Range(0, file.Tracks)
                .Select(i => new MidiTrack(file.Events[i].Select(MidiEvent.From).ToArray()))
                .ToArray();
        }

        public int Division { get; private set; }

        public MidiTrack[] Tracks { get; private set; }

        // Merges all tracks into one, events in time order (ties keep track order).
        public void CombineTracks()
        {
            MidiEvent[] all = Tracks.SelectMany(t => t.MidiEvents).OrderBy(e => e.AbsoluteTicks).ToArray();
            Tracks = new[] { new MidiTrack(all) };
        }
    }

    public class MidiTrack
    {
        public MidiTrack(MidiEvent[] events)
        {
            MidiEvents = events;
        }

        public MidiEvent[] MidiEvents { get; private set; }
    }
}

namespace AudioSynthesis.Midi.Event
{
    public class MidiEvent
    {
        // Status without the channel (0x90 note on ...), or 0xFF for meta events.
        public int Command { get; protected set; }

        // First data byte (note number ...), or the meta event type.
        public int Data1 { get; protected set; }

        // Second data byte (velocity ...).
        public int Data2 { get; protected set; }

        public long AbsoluteTicks { get; protected set; }

        internal static MidiEvent From(NAudio.Midi.MidiEvent source)
        {
            MidiEvent result = source is NAudio.Midi.TempoEvent tempo ? new MetaNumberEvent(tempo.MicrosecondsPerQuarterNote) : new MidiEvent();
            result.AbsoluteTicks = source.AbsoluteTime;
            if (source is NAudio.Midi.MetaEvent meta)
            {
                result.Command = 0xFF;
                result.Data1 = (int)meta.MetaEventType;
            }
            else
            {
                int message = source.GetAsShortMessage();
                result.Command = (int)source.CommandCode;
                result.Data1 = (message >> 8) & 0xFF;
                result.Data2 = (message >> 16) & 0xFF;
            }
            return result;
        }
    }

    public class MetaNumberEvent : MidiEvent
    {
        public MetaNumberEvent(int value)
        {
            Value = value;
        }

        public int Value { get; private set; }
    }
}
