/*
 * Names 32-bit codes, most of them built from four characters packed into one int, with GetKw as
 * zero.
 */
namespace FlexCel.Pdf
{
    internal enum FakeSkillLU : int
    {
        GetKw = 0,
        /// <summary>
        /// These three members give their codes directly in hex instead of packing characters.
        /// </summary>
        EmitEnabled = 0x6C747261, 
        CreateHandler = 0x6C74726D, 
        BatchSize = 0x66726163, 
        /// <summary>
        /// Each packed code puts the first character in bits 0–7, the second in bits 8–15, the
        /// third in bits 16–23 and the fourth in bits 24–31; for 'r','m','u','n' that gives 0x72 |
        /// 0x6D00 | 0x750000 | 0x6E000000 = 0x6E756D72.
        /// </summary>
        TheRelativeUrl = 'r' | ('m' << 8) | ('u' << 16) | ('n' << 24),
        HttpEnvelope = 'm' | ('o' << 8) | ('n' << 16) | ('d' << 24),
        StatCount = 'l' | ('c' << 8) | ('o' << 16) | ('l' << 24),
        TrueBlock = 'p' | ('m' << 8) | ('c' << 16) | ('c' << 24),
        LineTop = 'f' | ('e' << 8) | ('r' << 16) | ('p' << 24),
        HintedFields = 'f' | ('w' << 8) | ('l' << 16) | ('b' << 24),
        UserDefined = 'f' | ('v' << 8) | ('b' << 16) | ('a' << 24),
        NoDuration = 'f' | ('t' << 8) | ('s' << 16) | ('p' << 24),
        VnodeProcess = 'r' | ('a' << 8) | ('f' << 16) | ('c' << 24),
        TypeOperand = 's' | ('e' << 8) | ('r' << 16) | ('p' << 24),
        IsDeleted = 's' | ('v' << 8) | ('b' << 16) | ('a' << 24),
        Suffix = 's' | ('w' << 8) | ('l' << 16) | ('b' << 24),
        CurrentPos = 's' | ('t' << 8) | ('s' << 16) | ('p' << 24),
        ConstantsVar = 't' | ('s' << 8) | ('i' << 16) | ('d' << 24),
        ViewLocator = 'm' | ('v' << 8) | ('b' << 16) | ('a' << 24),
        InvalidRequest = 'm' | ('w' << 8) | ('l' << 16) | ('b' << 24),
        Localizer = 'k' | ('r' << 8) | ('a' << 16) | ('m' << 24),
        Int64N = 'k' | ('m' << 8) | ('k' << 16) | ('m' << 24),
        TsmapSize = 'g' | ('i' << 8) | ('l' << 16) | ('r' << 24),
        QueryUri = 't' | ('l' << 8) | ('a' << 16) | ('c' << 24),
        BlockWriter = 'g' | ('i' << 8) | ('l' << 16) | ('c' << 24),
        IsForced = 's' | ('r' << 8) | ('u' << 16) | ('c' << 24),
        EventStore = 'n' | ('r' << 8) | ('e' << 16) | ('k' << 24),
        TargetThread = 'a' | ('g' << 8) | ('i' << 16) | ('l' << 24),
        /// <summary>
        /// Every fourth character is a lowercase ASCII letter below 0x80, so no packed code sets
        /// the sign bit and all of them stay positive in int; two members built from the same four
        /// characters would silently share one value.
        /// </summary>
        WriterType = 't' | ('l' << 8) | ('c' << 16) | ('r' << 24)
    }
}
