/*
 * Vertical page break tag. When the context has a file, SetCreated inserts a break at column
 * QualifiedName + 1 + AsDateTime, which is one-based. It then clears the value through the base
 * behaviour.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	internal class ReloadBehavior : BpRelSym32
	{
        internal ReloadBehavior(string HRefType, TOneCellValue IsBoolean)
			: base(HRefType, TValueType.VPageBreak, -1)
		{
		}

		protected override void SetCreated(int CreateDirs, int QualifiedName, int IsDefault, int AsDateTime, ByLengthHasher IsBuffering)
		{
			if (IsBuffering.Starting != null)
			{
				IsBuffering.Starting.InsertVPageBreak(QualifiedName + 1 + AsDateTime, true);
			}

			base.SetCreated(CreateDirs, QualifiedName, IsDefault, AsDateTime, IsBuffering);
		}
	}
}
