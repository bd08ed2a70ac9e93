/*
 * Record wrapper over ComboBoxWidget that reads fields at fixed offsets from the TeamWrite
 * position set in the constructor.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	using Gui;
	internal class SurfaceDiff : ComboBoxWidget
	{
		internal int WithHeader
		{
			get
			{
				// Shifts out the lowest bit and keeps the next 19 bits.
				return (RenderZoomIn(checked(TeamWrite + 2)) >> 1) & 524287;
			}
		}

		internal GoogleConsumer ResolveView()
		{
			GoogleConsumer a = new GoogleConsumer(513, true, true, false, true);
			a.ExecuteScalar(this, checked(TeamWrite + 12));
			return a;
		}

		internal SurfaceDiff(int Relation, byte[] NSDiag, int CustomerId, OptionValue QnAServices) : base(Relation, NSDiag, QnAServices)
		{
			TeamWrite = CustomerId;
		}

		private readonly int TeamWrite;
	}
}
