// Job F6: the conversation data calls (line, option, footnote and speaker parsers, conversation ids, per-hero message data, speakers in the scene) on good and bad input.
using System.Collections.Generic;
using AdventureCore;
using UnityEngine;
using Xunit;

namespace AdventureCore.Tests
{
    /// <summary>
    /// Calls the parsers and data types directly; only the last test makes scene objects, and it
    /// runs Engine.Reset before and after them.
    /// </summary>
    public class ConversationDataTests
    {
        [Fact]
        public void F6_ParseRegularLineReadsSpeakerAndText()
        {
            // Text before the first colon names the speaker, and the rest, without the space that
            // follows the colon, becomes LineText.
            ConversationLine line = ConversationLine.ParseRegularLine("JOEY: Where am I?", null);

            Assert.Equal(ConversationSpeaker.SpeakerIdTypes.JOEY, line.SpeakerId);
            Assert.Equal("Where am I?", line.LineText);
            // An unknown name makes the whole line null rather than a line with a None speaker.
            Assert.Null(ConversationLine.ParseRegularLine("Somebody nobody knows: hi", null));
        }

        [Fact]
        public void F6_ParseRegularLineRefusesBadNamesAndReadsPausesTagsAndColons()
        {
            // An eleven-letter name, a name with an inner space and an unknown abbreviation each
            // give null, yet the pair form below is read despite its spaces.
            Assert.Null(ConversationLine.ParseRegularLine("ABCDEFGHIJK: too long a name", null));
            Assert.Null(ConversationLine.ParseRegularLine("JO EY: two words", null));
            Assert.Null(ConversationLine.ParseRegularLine("ZZ: nobody", null));
            Assert.Equal(ConversationSpeaker.SpeakerIdTypes.BARZUM_AND_BAIZLI, ConversationLine.ParseRegularLine("BM AND BI: Hey.", null).SpeakerId);

            // Only the first colon splits, so "Time: noon" keeps its colon and an inner [[FLASH]]
            // tag stays in LineText; a plain line keeps EmotionIndex -1 and TextSpeed.None, while
            // a leading [[MUSIC 3]] tag and its space are taken out.
            ConversationLine plain = ConversationLine.ParseRegularLine("XT: Time: noon [[FLASH]]sharp", null);
            Assert.Equal(ConversationSpeaker.SpeakerIdTypes.XEFROS, plain.SpeakerId);
            Assert.Equal("Time: noon [[FLASH]]sharp", plain.LineText);
            Assert.Equal(-1, plain.EmotionIndex);
            Assert.Equal(ConversationLine.TextSpeed.None, plain.DisplaySpeed);
            Assert.Equal("Hello", ConversationLine.ParseRegularLine("JC: [[MUSIC 3]] Hello", null).LineText);

            // Spaced dots, an ellipsis character and [[BLANK]] each mark a pause with EmotionIndex
            // -5 and Normal speed; the ellipsis becomes "..." and [[BLANK]] becomes an empty text.
            foreach (string pause in new[] { "JC: . . .", "JC: …", "JC: [[BLANK]]" })
            {
                ConversationLine line = ConversationLine.ParseRegularLine(pause, null);
                Assert.Equal(-5, line.EmotionIndex);
                Assert.Equal(ConversationLine.TextSpeed.Normal, line.DisplaySpeed);
            }
            Assert.Equal("...", ConversationLine.ParseRegularLine("JC: …", null).LineText);
            Assert.Equal("", ConversationLine.ParseRegularLine("JC: [[BLANK]]", null).LineText);
        }

        [Fact]
        public void F6_ParseOptionLineNeedsAColon()
        {
            // Only the text after the colon is kept, and the line is marked as a player option;
            // with no colon the result is null.
            ConversationLine option = ConversationLine.ParseOptionLine("Choice 2: Can I wind one?");

            Assert.True(option.IsPlayerOption);
            Assert.Equal("Can I wind one?", option.LineText);
            Assert.Null(ConversationLine.ParseOptionLine("Can I wind one?"));
        }

        [Fact]
        public void F6_ParseFootnoteLinksLinksSingleDigitMarksOnly()
        {
            // The character before the mark and one following space go inside a link, with the
            // digit as a white superscript: "clocks^1^ here" links "s " and leaves "clock" and
            // "here" outside, and "end.^2^" links ".". Two-digit and non-digit marks stay as
            // written, and outer spaces are trimmed.
            Assert.Equal("the clock<link=\"1\">s<sup><color=#FFFFFF>1</color></sup> </link>here", ConversationLine.ParseFootnoteLinks("the clocks^1^ here"));
            Assert.Equal("end<link=\"2\">.<sup><color=#FFFFFF>2</color></sup></link>", ConversationLine.ParseFootnoteLinks("end.^2^"));
            Assert.Equal("no ^12^ or ^x^ marks", ConversationLine.ParseFootnoteLinks(" no ^12^ or ^x^ marks "));
        }

        [Fact]
        public void F6_ParseSpeakerIdReadsNamesAbbreviationsAndThePair()
        {
            // Case is ignored, abbreviations such as "PG" are read, the pair is read in either
            // order, and an unknown name gives None rather than null.
            Assert.Equal(ConversationSpeaker.SpeakerIdTypes.JOEY, ConversationLine.ParseSpeakerId("joey"));
            Assert.Equal(ConversationSpeaker.SpeakerIdTypes.POLYPA, ConversationLine.ParseSpeakerId("PG"));
            Assert.Equal(ConversationSpeaker.SpeakerIdTypes.BARZUM_AND_BAIZLI, ConversationLine.ParseSpeakerId("bi and bm"));
            Assert.Equal(ConversationSpeaker.SpeakerIdTypes.None, ConversationLine.ParseSpeakerId("Nobody"));
        }

        [Fact]
        public void F6_ParseConversationIdReadsItsPartsAndBranchesAndRefusesBadIds()
        {
            // The id is upper-cased and its first five dot parts fill Area through Conversation;
            // "2a" becomes branch 2, letter "A" and OptionNumber 1, while a bare "B" has BranchNum
            // and OptionNumber -1.
            ConversationId id = ConversationId.ParseConversationID("ep02.hive.dusk.polypa.clocks.2a.B");

            Assert.Equal("EP02.HIVE.DUSK.POLYPA.CLOCKS.2A.B", id.IdString);
            Assert.Equal(new[] { "EP02", "HIVE", "DUSK", "POLYPA", "CLOCKS" }, new[] { id.Area, id.MajorPlot, id.MinorPlot, id.Character, id.Conversation });
            Assert.Equal(2, id.Branches.Count);
            Assert.Equal((2, "A", 1), (id.Branches[0].BranchNum, id.Branches[0].OptionLetter, id.Branches[0].OptionNumber));
            Assert.Equal((-1, "B", -1, "B"), (id.Branches[1].BranchNum, id.Branches[1].OptionLetter, id.Branches[1].OptionNumber, id.Branches[1].BranchString));
            // Fewer than five parts, "EP2" and "EVENING" as the minor plot all give null.
            Assert.Null(ConversationId.ParseConversationID("EP02.HIVE.DUSK"));
            Assert.Null(ConversationId.ParseConversationID("EP02.HIVE.DUSK.POLYPA"));
            Assert.Null(ConversationId.ParseConversationID("EP2.HIVE.DUSK.POLYPA.CLOCKS"));
            Assert.Null(ConversationId.ParseConversationID("EP02.HIVE.EVENING.POLYPA.CLOCKS"));
        }

        [Fact]
        public void F6_ConversationIdsCompareByFamilyExactBranchesAndChildOption()
        {
            ConversationId parent = ConversationId.ParseConversationID("EP02.HIVE.DUSK.POLYPA.CLOCKS.1.2");
            ConversationId child = ConversationId.ParseConversationID("EP02.HIVE.DUSK.POLYPA.CLOCKS.1.2B");

            // Family needs the same five leading parts; a child must also have the same branch
            // numbers plus a letter, so "1.3B" and "4.2B" fail, and the relation does not hold the
            // other way round.
            Assert.True(parent.IsInConvoFamily(child));
            Assert.True(parent.IsChildConvo(child));
            Assert.False(child.IsChildConvo(parent));
            Assert.False(parent.IsChildConvo(ConversationId.ParseConversationID("EP02.HIVE.DUSK.POLYPA.CLOCKS.1.3B")));
            Assert.False(parent.IsChildConvo(ConversationId.ParseConversationID("EP02.HIVE.DUSK.POLYPA.CLOCKS.4.2B")));
            // Case in the source text does not matter, but an extra letter or a missing branch
            // does.
            Assert.True(parent.IsExactSame(ConversationId.ParseConversationID("ep02.hive.dusk.polypa.clocks.1.2")));
            Assert.False(parent.IsExactSame(child));
            Assert.False(parent.IsExactSame(ConversationId.ParseConversationID("EP02.HIVE.DUSK.POLYPA.CLOCKS.1")));
            Assert.False(parent.IsInConvoFamily(ConversationId.ParseConversationID("EP02.HIVE.DUSK.JOEY.CLOCKS.1.2")));
        }

        [Fact]
        public void F6_InteractionMessageDataKeepsEachHerosOwnMessages()
        {
            // A fresh instance gives empty lists, not null; messages are then kept per hero in the
            // order added.
            InteractionMessageData data = ScriptableObject.CreateInstance<InteractionMessageData>();

            Assert.Empty(data.GetMessages(HeroNum.Joey).messages);
            Assert.Empty(data.GetText(HeroNum.Joey));
            data.Add(HeroNum.Joey, "A notice.");
            data.Add(HeroNum.Joey, "Sign up?");
            data.Add(HeroNum.Xefros, "Too many clocks.");

            Assert.Equal(new[] { "A notice.", "Sign up?" }, data.GetText(HeroNum.Joey));
            Assert.Equal(new[] { "Too many clocks." }, data.GetText(HeroNum.Xefros));
            Assert.Empty(data.GetText(HeroNum.Jude));
            // PrepareList empties only the named hero's list.
            data.PrepareList(HeroNum.Joey);
            Assert.Empty(data.GetText(HeroNum.Joey));
            Assert.Single(data.GetText(HeroNum.Xefros));
        }

        [Fact]
        public void F6_SpeakersAreFoundInTheSceneAndInTheConversationsLines()
        {
            Engine.Reset();
            GameObject polypa = new GameObject("Polypa");
            polypa.AddComponent<ConversationSpeaker>().SpeakerId = ConversationSpeaker.SpeakerIdTypes.POLYPA;
            GameObject joey = new GameObject("Joey");
            // The speaker is set up while its object is inactive; the colour check below shows
            // that the TextColor set then survives activation.
            joey.SetActive(false);
            ConversationSpeaker custom = joey.AddComponent<ConversationSpeaker>();
            custom.SpeakerId = ConversationSpeaker.SpeakerIdTypes.JOEY;
            custom.TextColor = new Color32(10, 20, 30, 255);
            joey.SetActive(true);
            Conversation convo = ScriptableObject.CreateInstance<Conversation>();
            // The option line does not make JOEY count as a speaker.
            convo.Lines = new List<ConversationLine> { ConversationLine.ParseRegularLine("PG: Hi.", null), ConversationLine.ParseOptionLine("Choice 1: Bye.") };

            Assert.Same(polypa.GetComponent<ConversationSpeaker>(), Conversation.FindSpeakerInScene(ConversationSpeaker.SpeakerIdTypes.POLYPA));
            // KUPRUM has no object in the scene, so the search gives null.
            Assert.Null(Conversation.FindSpeakerInScene(ConversationSpeaker.SpeakerIdTypes.KUPRUM));
            Assert.Equal((Color)new Color32(10, 20, 30, 255), (Color)custom.TextColor);
            Assert.True(convo.IsSpeakerInConvo(ConversationSpeaker.SpeakerIdTypes.POLYPA));
            Assert.False(convo.IsSpeakerInConvo(ConversationSpeaker.SpeakerIdTypes.JOEY));
            Engine.Reset();
        }
    }
}
