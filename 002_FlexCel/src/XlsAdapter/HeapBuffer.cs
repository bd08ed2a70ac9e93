using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region System Independant
#if (WPF || MONOMAC)

	internal

		
#else
	 internal
#endif
	class HeapBuffer
: FieldSpec
	{
		private readonly FlexCel.Core.PaymentItem IsDecrement;

		internal HeapBuffer()
		{
			IsDecrement = new FlexCel.Core.PaymentItem(new FancyReader(), new WorkItem());
		}

		internal HeapBuffer(JsonConvert IsWindows)
		{
			IsDecrement = (FlexCel.Core.PaymentItem)IsWindows;
		}

		internal override FieldSpec MatchArguments(JsonConvert IsFaulted)
		{
			return new HeapBuffer((JsonConvert)(FlexCel.Core.PaymentItem)IsFaulted);
		}

		internal FlexCel.Core.PaymentItem AbsoluteUrls()
		{
			return IsDecrement;
		}

		internal override void MapToBsonValue(TheBuildMethod ReadBufferFull, int WasProcessed)
		{
			base.MapToBsonValue(ReadBufferFull, WasProcessed);
			
			MatchResult ffFormula = ReadBufferFull as MatchResult;
			if (ffFormula != null)
			{
				IsDecrement.ShuttingDown.NoQuery(ffFormula);
				return;
			}

			ArraySeq_int ffValue = ReadBufferFull as ArraySeq_int;
			if (ffValue != null)
			{
				IsDecrement.TooBig.IListIndexOf(ffValue);
				return;
			}
		}


		internal override void DisposeScript(TheBuildMethod FollowUpDays, int LastAccessDate)
		{
			base.DisposeScript(FollowUpDays, LastAccessDate);
			
			MatchResult Formula = FollowUpDays as MatchResult;
			if (Formula != null)
			{
				IsDecrement.ShuttingDown.TestDistinctB(Formula);
				return;
			}

			ArraySeq_int Value = FollowUpDays as ArraySeq_int;
			if (Value != null)
			{
				IsDecrement.TooBig.FormatList(Value);
			}

			SourceValue hxf = FollowUpDays as SourceValue;
			if (hxf!=null && hxf.ResourceId != null)
			{
				for (int i = 0; i < hxf.ResourceId.LoadedSchemas; i++)
				{
					hxf.ResourceId.DisposeScript(hxf.ResourceId[i], i);
				}
			}

		}


		internal void EmitOperator()
		{
			IsDecrement.GetFileSet();
		}

		internal void ShouldBeFalse(int MoveLayerDown, int CountryRegion, FakePolicy3 SafePaths)
		{
			IsDecrement.QuoteWraps(MoveLayerDown, CountryRegion, SafePaths);
		}

		internal void BinaryRead(TXlsCellRange DataTokens, int Statuses, int ImageId, FakePolicy3 OwnerName)
		{
			IsDecrement.DivisionByZero(DataTokens, Statuses, ImageId, OwnerName);
		}

		internal void ReadCol(TXlsCellRange AutoFlush, int InputDateTime, int SuperProp, FakePolicy3 Co2emission)
		{
			IsDecrement.GetBoolValue(AutoFlush, InputDateTime, SuperProp, Co2emission);
		}

		internal void OnFrameEnter(string CanShutdown, string ServiceUris)
		{
			IsDecrement.CalculateJDate(CanShutdown, ServiceUris);
		}


		internal void PostMessage(FakePolicy3 FontColor)
		{
			IsDecrement.AtomOctal(FontColor);
		}

		internal bool WithResolver()
		{
			return IsDecrement.DockTarget();
		}

		internal void SetStaticType(DynamicSchema XmlSerializer)
		{
			IsDecrement.MixinCallError(XmlSerializer);
		}

		protected override TheBuildMethod ZoomToSpan(TheBuildMethod CallbackUri, FakePolicy3 IsHoisted)
		{
			SourceValue ptgAll = CallbackUri as SourceValue;
			if (ptgAll != null) return ptgAll.ParsePaths(IsDecrement, IsHoisted);

			return TheBuildMethod.SearchWraps(CallbackUri, IsHoisted);
		}

		
	}
	#endregion
}
