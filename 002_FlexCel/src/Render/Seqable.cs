using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds two inclusive ranges, ExitLabel..PromptTags and Command3..Checked, and counts how many
	/// of their indexes fit below a given total.
	/// </summary>
	internal class Seqable
	{
		internal int ExitLabel;
		internal int PromptTags;
		internal int Command3;
		internal int Checked;

		internal Seqable(int LeaseStatus, int QualifiedName, int NameSuffix, int DocComment)
		{
			ExitLabel = LeaseStatus;
			PromptTags = QualifiedName;
			Command3 = NameSuffix;
			Checked = DocComment;
		}

		internal int LoadFunctions(int Escaped)
		{
			return Math.Min(PromptTags, Escaped - 1);
		}

		internal int TestRemove(int OnFound)
		{
			return Math.Min(Checked, OnFound - 1);
		}

		/// <summary>
		/// Example: ExitLabel 2, PromptTags 10, ExtentWidth 6 gives Last = 5 and a count of 4. If
		/// the range starts at or past the total, the count is 0.
		/// </summary>
		internal int AsXmlDocument(int ExtentWidth)
		{
			int Last = LoadFunctions(ExtentWidth);
			if (Last >= ExitLabel) return Last - ExitLabel + 1;
			return 0;
		}

		internal int AddEdgeToSEL(int SourceCount)
		{
			int Last = TestRemove(SourceCount);
			if (Last >= Command3) return Last - Command3 + 1;
			return 0;
		}
	}
}
