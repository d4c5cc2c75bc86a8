/*
 * Pairs message text with a link index and a link depth, each defaulting to -1.
 */
using System;

[Serializable]
public class ConversationLinkMapping
{
    public string MessageText;
    public int LinkIndex = -1;
    public int LinkDepth = -1;
}
