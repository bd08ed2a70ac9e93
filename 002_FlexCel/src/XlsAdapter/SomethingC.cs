/*
 * Copies a SomethingC: RunActions fills the inherited part, AbnormalExit, Parrot and the doubles
 * are assigned directly, PrivateString goes through DrawImageTop, and each WrapperLogger entry is
 * cloned into the copy's own list.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SomethingC : FileScanJob
	{
		internal double Antelope = 1.5;
		internal OtherSource AbnormalExit;
		internal double WordCollection = 0.75;
		internal ArrayHelper Parrot;
		internal readonly System.Collections.Generic.List<TObjectProperties> WrapperLogger = new System.Collections.Generic.List<TObjectProperties>();
		internal double SomeField;
		internal long[] PrivateString;

		public SomethingC TestNotEqual()
		{
			var Narrator = new SomethingC();
			this.RunActions(Narrator);
			Narrator.AbnormalExit = AbnormalExit;
			Narrator.Antelope = Antelope;
			Narrator.Parrot = Parrot;
			Narrator.SomeField = SomeField;
			Narrator.PrivateString = DrawImageTop(PrivateString);
			Narrator.WordCollection = WordCollection;
			if (WrapperLogger != null)
				for (int Neighbor = 0; Neighbor < WrapperLogger.Count; Neighbor++) Narrator.WrapperLogger.Add((TObjectProperties)WrapperLogger[Neighbor].Clone());
			return Narrator;
		}

		public override DebugType Whitespace2()
		{
			return this.TestNotEqual();
		}
	}
}
