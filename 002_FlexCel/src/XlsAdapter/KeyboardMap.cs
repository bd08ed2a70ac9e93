namespace FlexCel.XlsAdapter
{
	using FlexCel.Core;


	/// <summary>
	/// A drawing record that holds a list of child records.
	/// </summary>
	/// <remarks>
	/// Most of the calls made on this record are passed to its children.
	/// </remarks>
	internal class KeyboardMap: CsrfFixture
	{
		internal SourceValue Conventional;


		internal KeyboardMap(AtomicLong Advanced, Attendee CreatesType, TgaHeader DeletedCount, KeyboardMap MessageFactory)
			: base(Advanced, CreatesType, DeletedCount, MessageFactory)
		{
			GetExtent1();
		}

		/// <summary>
		/// Clears the data in the record.
		/// </summary>
		private void GetExtent1()
		{
			// Starts an empty child list; a copy calls this before filling its own children.
			Conventional = new SourceValue();
		}

		/// <summary>
		/// Called before Writing the record.
		/// </summary>
		internal override void WrapNode()
		{
			base.WrapNode();
			Conventional.ExtractIconEx();
		}

		/// <summary>
		///  Returns a copy of this record.
		/// </summary>
		/// <param name="BaseIdentifier">What type of copy is being made.</param>
		/// <returns>A copy of this record.</returns>
		protected override CsrfFixture AdjustTag(int MainBundlePath, int FirstRecord, TgaHeader ScrollViewer, Attendee ActiveEvals, ParseMode BaseIdentifier)
		{
			KeyboardMap Ext = (KeyboardMap)base.AdjustTag(MainBundlePath, FirstRecord, ScrollViewer, ActiveEvals, BaseIdentifier);
			// The base copy would otherwise share the source's child list; a fresh list is filled
			// with copies instead.
			Ext.GetExtent1();
			Ext.Conventional.ScanProperties(MainBundlePath, FirstRecord, Conventional, ScrollViewer, ActiveEvals, BaseIdentifier);

			return Ext;
		}

		internal SourceValue TheBool2
		{
			get { return Conventional; }
		}

		/// <summary>
		/// Called Before writing the record.
		/// </summary>
		internal override void SplitAfter(WithClause CanceledText, OAuthHybrid TimeMillis, KeyUtil OptAttributes)
		{
			base.SplitAfter(CanceledText, TimeMillis, OptAttributes);
			Conventional.WriteEnd(CanceledText, TimeMillis, OptAttributes);
		}

		/// <summary>
		/// The size this record is taking or will take when written to the BIFF stream.
		/// This size won´t be equal to length if record continues. 
		/// </summary>
		internal override long GetSentences4()
		{
			// Written size is this record plus all children.
			return base.GetSentences4() + Conventional.WriteBySize();
		}
		
		/// <summary>
		/// Returns the top most article that has no children.
		/// </summary>
		/// <param name="MoveLayerUp">The topmost article that has no children.</param>
		/// <returns>True if there are articles in this record.</returns>
		internal override  bool RaiseEventPair(ref PinnedType MoveLayerUp)
		{
			// With no children there is nothing to return.
			if (Conventional.Param1 == 0) return false;

			return MojePrezime.RaiseEventPair(ref MoveLayerUp);
		}


		internal override void TrimGenId(Action2 BackContent, bool NullableEnum)
		{
			MojePrezime.TrimGenId(BackContent, NullableEnum);
		}

		/// <summary>
		/// True if any of the children returns true.
		/// </summary>
		internal override bool DefaultFor()
		{
			for (int i = 0; i < Conventional.Param1; i++)
            {
                if (Conventional[i].DefaultFor()) return true;
            }
			return false;
		}

		internal override void EndWrite(byte[] IsSetter)
		{
			//not supported
		}

		internal CsrfFixture MojePrezime
		{
			get
			{
				// An empty group raises a loading error, as it has no last child to return.
				if (Conventional.Param1 == 0)
					SparkleGitBin.EnumSamples(XlsErr.ErrLoadingEscher);

				//This is not perfect as a shape might have related shapes, but the official excel way. 
				return Conventional[Conventional.Param1 - 1];
			}
		}

		/// <summary>
		/// Searches for the specified shape.
		/// </summary>
		internal override void WithinCircle(ExcelFile DateTime2, ref int NavigatePage, ref int EraseSelection, ref int ErrorSubcode, KeyUtil Abstract, int OutlineWidth, int BoolValue)
		{

			base.WithinCircle(DateTime2, ref NavigatePage, ref EraseSelection, ref ErrorSubcode, Abstract, OutlineWidth, BoolValue);
			for (int i = 0; i < Conventional.Param1; i++)
			{
				Conventional[i].WithinCircle(DateTime2, ref NavigatePage, ref EraseSelection, ref ErrorSubcode, Abstract, OutlineWidth, BoolValue);
			}

		}

		internal override void Comments(TXlsCellRange ExternAlias, int PrimalityTest, int SelectedFolder, ParseMode IgnoreIfNull, bool HasOverrides)
		{
			base.Comments(ExternAlias, PrimalityTest, SelectedFolder, IgnoreIfNull, HasOverrides);
			for (int i = 0; i < Conventional.Param1; i++)
			{
				Conventional[i].Comments(ExternAlias, PrimalityTest, SelectedFolder, IgnoreIfNull, HasOverrides);
			}
		}

        internal override void Report2(TXlsCellRange UrlPathSegment, int Mscorlib, int TypeProperty, ParseMode MemberCache)
		{
			base.Report2(UrlPathSegment, Mscorlib, TypeProperty, MemberCache);
			for (int i = 0; i < Conventional.Param1; i++)
			{
				Conventional[i].Report2(UrlPathSegment, Mscorlib, TypeProperty, MemberCache);
			}
		}

		/// <summary>
		/// Returns the first child of type T, or null if there is none.
		/// </summary>
        internal override T GenNonProto<T>()
		{
			for (int i = 0; i < Conventional.Param1; i++)
			{
				// Children are checked in order, so the first match wins.
				T SubformIncrement = Conventional[i] as T;
				if (SubformIncrement != null) return SubformIncrement;
			}

			return null;
		}

		internal override bool Negations()
		{
			return true;
		}
    }
}
