/*
 * Value key made of two ints and a token kind, used to look up cached function tokens; Equals and
 * GetHashCode both use all three fields, so keys that are equal also hash alike.
 */
namespace FlexCel.Core
{
    internal struct EvalReader
    {
        public int ConfigsJson;
        public TParsedTokenKind CommitIdIndex;
        public int CommitsRate;

        public EvalReader(int configsJson, TParsedTokenKind commitIdIndex, int commitsRate)
        {
            ConfigsJson = configsJson;
            CommitIdIndex = commitIdIndex;
            CommitsRate = commitsRate;
        }

        public override bool Equals(object obj)
        {
            // Null or any other type returns false before the unboxing cast below runs.
            if (!(obj is EvalReader)) return false;

            EvalReader other = (EvalReader)obj;
            return ConfigsJson == other.ConfigsJson && CommitIdIndex == other.CommitIdIndex && CommitsRate == other.CommitsRate;
        }

        public override int GetHashCode()
        {
            return HashCombiner.ExtractIconEx(ConfigsJson, (int) CommitIdIndex, CommitsRate);
        }
    }
}
