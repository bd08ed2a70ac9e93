using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class Scopes:MyEnum
	{
		internal Scopes(int VideoScreen, SortHelpers GroundTruthId, ArrayWrapper Södra):base(VideoScreen, GroundTruthId, Södra) {}

		/// <summary>
		/// Keeps the last ExceptionText characters. Shorter text is returned unchanged.
		/// </summary>
		internal override object TestSerialize1(string DataPath, int ExceptionText)
		{
			if (DataPath.Length > ExceptionText) return DataPath.Substring(DataPath.Length - ExceptionText, ExceptionText);
			return DataPath;
		}
	}
}
