using AdventureCore;
using Xunit;

namespace AdventureCore.Tests
{
    public class ConversationDataTests
    {
        [Fact]
        public void F6_ParseRegularLineReadsSpeakerAndText()
        {
            ConversationLine line = ConversationLine.ParseRegularLine("JOEY: Where am I?", null);

            Assert.Equal(ConversationSpeaker.SpeakerIdTypes.JOEY, line.SpeakerId);
            Assert.Equal("Where am I?", line.LineText);
            Assert.Null(ConversationLine.ParseRegularLine("Somebody nobody knows: hi", null));
        }
    }
}
