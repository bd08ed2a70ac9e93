/*
 * Holds three integers as one mutable value, with a test against three given integers, a check on
 * which of them are positive, field-by-field equality with a matching hash, and a reset to zeros.
 * Being a struct, a copy changed through the aliases leaves the original untouched.
 */
namespace FlexCel.Core;

internal struct WorkAddress
{
    internal int ForkedReader;
    internal int PostIncrement;
    internal int MdFamANDAssem;
    internal WorkAddress(int County, int AttributeType, int HasPInvokeInfo)
    {
        ForkedReader = County;
        PostIncrement = AttributeType;
        MdFamANDAssem = HasPInvokeInfo;
    }
    /// <summary>
    /// True only when each argument equals its field in order; fields (2, 5, 7) match (2, 5, 7) but
    /// not (2, 7, 5).
    /// </summary>
    internal bool InitKeyAsync(int Pencil, int InitCount, int JobRunTime)
    {
        if (ForkedReader == Pencil && PostIncrement == InitCount)
        {
            return MdFamANDAssem == JobRunTime;
        }
        return false;
    }
    #region The same parts under the names of the functions that derive from NotFound
    internal int FindArticles { get { return PostIncrement; } set { PostIncrement = value; } }
    internal int Login1 { get { return MdFamANDAssem; } set { MdFamANDAssem = value; } }
    internal bool IsRunningOnMac(int Pencil, int InitCount, int JobRunTime) { return InitKeyAsync(Pencil, InitCount, JobRunTime); }
    #endregion
    /// <summary>
    /// This is true when either of the first two values is zero or negative. When both are
    /// positive, it is true only if the third value is zero or negative.
    /// </summary>
    internal bool UpdateTag()
    {
        // For example, (3, 4, 0) gives true, (3, 4, 1) gives false and (0, 4, 1) gives true.
        if (ForkedReader > 0 && PostIncrement > 0)
        {
            return MdFamANDAssem <= 0;
        }
        return true;
    }
    /// <summary>
    /// Equality compares all three fields, which keeps it consistent with ==, != and GetHashCode.
    /// </summary>
    public override bool Equals(object Expiry)
    {
        // Null or a boxed value of another type gives false, since the type test runs before the
        // cast.
        return (Expiry is WorkAddress && (WorkAddress)Expiry == this) ? true : false;
    }
    public static bool operator ==(WorkAddress DBDatabase, WorkAddress StartMode)
    {
        if (DBDatabase.ForkedReader == StartMode.ForkedReader && DBDatabase.PostIncrement == StartMode.PostIncrement)
        {
            return DBDatabase.MdFamANDAssem == StartMode.MdFamANDAssem;
        }
        return false;
    }
    /// <summary>
    /// Written as the exact negation of ==, so the two never agree.
    /// </summary>
    public static bool operator !=(WorkAddress DBDatabase, WorkAddress StartMode)
    {
        if (DBDatabase.ForkedReader == StartMode.ForkedReader && DBDatabase.PostIncrement == StartMode.PostIncrement)
        {
            return DBDatabase.MdFamANDAssem != StartMode.MdFamANDAssem;
        }
        return true;
    }
    public override int GetHashCode()
    {
        return HashCombiner.ExtractIconEx(ForkedReader, PostIncrement, MdFamANDAssem);
    }
    public void StatusMessage4()
    {
        // Afterwards UpdateTag returns true, as the first value is no longer positive.
        ForkedReader = 0;
        PostIncrement = 0;
        MdFamANDAssem = 0;
    }
}
