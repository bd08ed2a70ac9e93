/*
 * Holds a name and an index as a value pair whose equality and hash code both depend on the two
 * fields together, so equal pairs hash alike.
 */
namespace FlexCel.XlsAdapter
{
    internal struct ParentDto
	{
        public string ConstantType;
        public int Ignored;

        public ParentDto(string name, int index)
    {
		ConstantType = name;
        Ignored = index;
	}

        public override bool Equals(object obj)
	{
		if (!FlexCel.Core.FlxUtils.IsValType(obj, out ParentDto dto)) return false;
		return this == dto;
	}

	public static bool operator ==(ParentDto a, ParentDto b)
	{
		return a.ConstantType == b.ConstantType &&
				a.Ignored == b.Ignored;
	}

	public static bool operator !=(ParentDto a, ParentDto b)
	{
		// Written out directly rather than negating ==, but gives the opposite result for every
		// pair.
		return a.ConstantType != b.ConstantType ||
				a.Ignored != b.Ignored;
	}

    public override int GetHashCode()
	{
		return FlexCel.Core.Executor.TestMapField(ConstantType, Ignored);
	}
	}
}
