// Stand-in for the AVPro Video asset's DisplayUGUI (the asset is not available here): a UI graphic that would show a MediaPlayer's frames; draws nothing.
using UnityEngine.UI;

namespace RenderHeads.Media.AVProVideo
{
    public class DisplayUGUI : Graphic
    {
        public bool _noDefaultDisplay = true;

        public MediaPlayer CurrentMediaPlayer { get; set; }
    }
}
