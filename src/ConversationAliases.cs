/*
 * Declares the speaker codes as a serializable enum nested in a class, with None as zero and each
 * speaker given a fixed integer.
 */
using UnityEngine;

/// <summary>
/// These correspond directly to the human readable abbreviations of the speaker
/// </summary>
[System.Serializable]
public class ConversationAliases
{
    // abbreviations of the speakers
    public enum SpeakerAbbreviations
    {
        /// <summary>
        /// Zero is the default for an unset enum field, so an unset field means no speaker.
        /// </summary>
        None = 0,
        JC = 1,
        XT = 2,
        CK = 3,
        ZT = 4,
        MH = 5,
        SK = 6,
        DX = 7,
        KM = 8,
        FD = 9,
        CH = 10,
        PG = 11,
        BL = 12,
        AK = 13,
        KO = 14,
        DJ = 15,
        LB = 16,
        LS = 17,
        BU = 18,
        WA = 19,
        MX = 20,
        TK = 21,
        TI = 22,
        TG = 23,
        SS = 24,
        TE = 25,
        RN = 26,
        KE = 27,
        MA = 28,
        AC = 29,
        ZC = 30,
        NM = 31,
        AE = 32,
        GX = 33,
        FV = 34,
        CR = 35,
        IC = 36,
        DG = 37,
        LG = 38,
        VR = 39,
        FA = 40,
        CJ = 41,
        BM = 42,
        BI = 43,
        CM = 44,
        KP = 45,
        /// <summary>
        /// The enum is not a flags type, so this entry is a value of its own and is not computed
        /// from BM and BI.
        /// </summary>
        BM_BI = 46,
        BYERS = 47,
        /// <summary>
        /// Unity stores enum fields by number, so renumbering or reordering existing entries
        /// changes what saved data refers to.
        /// </summary>
        TRIZZA = 48,
    }
}
