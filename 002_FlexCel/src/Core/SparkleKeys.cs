/*
 * Sums values into StringField4 of the accumulator. ForKey adds only boxed doubles, so any other
 * value, such as a boxed int, is skipped. ReadProperty returns the running total, and
 * GetMethodSpec does nothing.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
    /// A service server that implements sum and returns a double.
	/// </summary>
	internal class SparkleKeys: SimpleServer
	{
		internal SparkleKeys(int TheItems, StubAdapter AsDateTime, PrepareInfo Resize): base(TheItems, AsDateTime, Resize)
		{
		}

		protected override void ForKey(object IsRootClass, ref JValue Finders)
		{
			if (IsRootClass is double) Finders.StringField4 += (double)IsRootClass;
		}

		protected override object ReadProperty(JValue InfoLink)
		{
			return InfoLink.StringField4;
		}

		protected override void GetMethodSpec(long RequestBody, long BreakAfter, ref JValue Flatten, CodeWriter SubProp)
		{
		}

	}
}
