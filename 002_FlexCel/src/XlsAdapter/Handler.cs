/*
 * Abstract base whose copy is a shallow MemberwiseClone and whose size is FeatureSetup plus 4 (8
 * unless overridden), with empty hooks that subclasses may override.
 */
namespace FlexCel.XlsAdapter
{
	internal abstract class Handler: AnyEnumerable
	{


		internal abstract byte CreateSocket();

		internal virtual void AcquireChunk()
		{
		}

		/// <summary>
		/// Adds SymDocuments to the counter and throws the NamingStyle error with 1-based values if
		/// the result leaves 0..ShowSpaces; for example, 5 plus -7 reports -1.
		/// </summary>
		internal static void IntCompound(ref int ZoomCollection, int SymDocuments, int ShowSpaces, XlsErr NamingStyle)
		{
			ZoomCollection += SymDocuments;
			if (ZoomCollection < 0 || ZoomCollection > ShowSpaces)
			{
				XlsMessages.ThrowException(NamingStyle, ZoomCollection + 1, ShowSpaces + 1);
			}

		}


		#region Counters
		internal virtual bool EmitCount
		{
			get
			{
				return false;
			}
		}
		#endregion

		internal virtual void GetEntry(FlexCel.Core.TXlsCellRange MockTaskItems, int LogOnText, int SpaRoom13, int IsInvalid, OperatorCast FakeEvents)
		{
		}



		protected override AnyEnumerable DoRead(OperatorCast PInvokeInfo)
		{
			Handler s = (Handler)this.MemberwiseClone();
			return s;
		}

		internal override int TestIn()
		{
			return this.FeatureSetup() + 4;
		}

		internal override int FeatureSetup()
		{
			return 4;
		}
	}
}
