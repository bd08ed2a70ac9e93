/*
 * Joins the text of several formula arguments with separators. With NestedClass false, two leading
 * arguments are consumed first and joining starts at the third: one goes through GetScore, which
 * can supply a bool or an array, and one through GetStackValue, which supplies the separators as
 * an array or a cell range. With NestedClass true, every argument is joined using the separators
 * from RealTimer.TestUpload. An array from GetScore yields an array of joined strings, one per
 * element.
 */
namespace FlexCel.Core
{
	internal sealed class LessEngine: TFunctionToken
	{
		/// <summary>
		/// Set once by the constructor. It decides whether Evaluate reads the two leading arguments
		/// and whether SetElement starts at argument 0 or argument 2.
		/// </summary>
		private readonly bool NestedClass;

		internal LessEngine(int Configurates, TParsedTokenKind LifetimeEvent, TFunctionAndCache AddedItems, bool JobFiles): base(Configurates, LifetimeEvent, AddedItems)
		{
			NestedClass = JobFiles;
		}

		internal override object Evaluate(TParsedTokenList BadExtension, TFormulaCellContext ConversationId, TRangeAggregator EncodeMessage, TEvalState NodeData, TEvaluationId AdjustTime)
		{
			string[] TransportName = RealTimer.TestUpload<string>();
			bool Http20 = true;
			object[,] OptionPreserveFullEmptyTags = null;

			// AddBookmark returns the entries passed to FillProperties before an argument is
			// evaluated; entry FArgCount-1-i belongs to argument i. A failure returns #N/A.
			int[] CreateNodeList3 = AddBookmark(BadExtension, out bool Hangs4);
			if (Hangs4)
				return TFlxFormulaErrorValue.ErrNA;

			// The value from AssignTest is handed back to FillProperties when SetElement finishes.
			int InProcessKeepaliveTimeout = BadExtension.AssignTest();
			if (!NestedClass)
			{
				if (CreateNodeList3.Length < 3)
					return TFlxFormulaErrorValue.ErrNA;

				// Entry Length-2 is used before GetScore. A non-null result from GetScore is
				// returned as is, and its array output, if any, turns the result into an array.
				BadExtension.FillProperties(CreateNodeList3[CreateNodeList3.Length - 2]);
				Http20 = true;
				object DependChangeY9 = TParsedToken.GetScore(BadExtension, ConversationId, NodeData, AdjustTime, ref Http20, out OptionPreserveFullEmptyTags);
				if (DependChangeY9 != null) return DependChangeY9;

				TCellRef EventLogRoutines0 = null;
				TCellRef UserSuppliedFormatter = null;
				object[,] TraceWithMessage = null;

				TFlxFormulaErrorValue PickupDirectorySwitchingProtocols = TParsedToken.GetStackValue(BadExtension, ConversationId, NodeData,
					AdjustTime, out EventLogRoutines0, out UserSuppliedFormatter, out TraceWithMessage,
					TFlxFormulaErrorValue.ErrValue, true, true, false);
				// ErrUnknown is the no-error result here; any other value is returned.
				if (PickupDirectorySwitchingProtocols != TFlxFormulaErrorValue.ErrUnknown) return PickupDirectorySwitchingProtocols;
				if (TraceWithMessage != null)
					TransportName = RunStep1(TraceWithMessage);
				else
				{
					if (EventLogRoutines0 == null || UserSuppliedFormatter == null)
						return TFlxFormulaErrorValue.ErrNA;

					// The two corner references must share the same Defaulto, else the result is
					// #REF!.
					if (EventLogRoutines0.Defaulto != UserSuppliedFormatter.Defaulto)
						return TFlxFormulaErrorValue.ErrRef;

					TransportName = FinalizeType(EventLogRoutines0, UserSuppliedFormatter, NodeData, AdjustTime);
				}
			}

			if (OptionPreserveFullEmptyTags == null)
				return SetElement(BadExtension, ConversationId, NodeData, AdjustTime, TransportName, Http20, CreateNodeList3, InProcessKeepaliveTimeout);
			// Each element of the GetScore array gets its own joined string. Errors are copied,
			// values UpdateSeats cannot turn into a bool become #VALUE!, and the rest call
			// SetElement with that bool, which evaluates the joined arguments again.
			object[,] InvalidMemberException5 = new object[OptionPreserveFullEmptyTags.GetLength(0), OptionPreserveFullEmptyTags.GetLength(1)];
			for (int DriversPath = 0; DriversPath < OptionPreserveFullEmptyTags.GetLength(0); DriversPath++)
				for (int Description = 0; Description < OptionPreserveFullEmptyTags.GetLength(1); Description++)
				{
					if (OptionPreserveFullEmptyTags[DriversPath, Description] is TFlxFormulaErrorValue)
						InvalidMemberException5[DriversPath, Description] = OptionPreserveFullEmptyTags[DriversPath, Description];
					else if (!TParsedToken.UpdateSeats(OptionPreserveFullEmptyTags[DriversPath, Description], out bool RecvThread))
						InvalidMemberException5[DriversPath, Description] = TFlxFormulaErrorValue.ErrValue;
					else
						InvalidMemberException5[DriversPath, Description] = SetElement(BadExtension, ConversationId, NodeData, AdjustTime, TransportName, RecvThread, CreateNodeList3, InProcessKeepaliveTimeout);
				}
			return InvalidMemberException5;
		}

		/// <summary>
		/// Evaluates each joined argument in turn and concatenates their text. DefTypeParser
		/// supplies the separators, and ComputeAlign is asked for a new one only after the text has
		/// grown since the last request, so a run of empty pieces does not use up separators.
		/// </summary>
		private object SetElement(TParsedTokenList DefaultOffset, TFormulaCellContext AdjustDuration, TEvalState AsBsonArray, TEvaluationId ResolvedLinkTo,
			string[] Supported, bool TestValue, int[] FaultedReason, int PropertyType)
		{
			 DefTypeParser Exceptional7 = new(Supported, TestValue);
			int Feedback = NestedClass ? 0 : 2;

			var FieldDefinition0 = new System.Text.StringBuilder();
			string ArrayItems = string.Empty;
			int Interim5_2 = 0;

			for (int RanToCompletion = Feedback; RanToCompletion < FArgCount; RanToCompletion++)
			{
				if (FieldDefinition0.Length > Interim5_2)
				{
					ArrayItems = Exceptional7.ComputeAlign();
					Interim5_2 = FieldDefinition0.Length;
				}

				DefaultOffset.FillProperties(FaultedReason[FArgCount - 1 - RanToCompletion]);

				object SpinAsync = DefaultOffset.EvaluateNextWith(AdjustDuration, Exceptional7, AsBsonArray, ResolvedLinkTo);
				// An array result is reduced through Test1747Case2 before the error check.
				if (SpinAsync is object[,] Param4) SpinAsync = Exceptional7.Test1747Case2(Param4);
				if (SpinAsync is TFlxFormulaErrorValue) return SpinAsync;
				string EventHandle = ReactiveList.ValueToText(SpinAsync);

				// && binds before ||. With TestValue true, a separator goes only between two
				// non-empty pieces; with TestValue false, one is added before every piece after
				// argument 0, even an empty one.
				if (FieldDefinition0.Length > 0 && EventHandle.Length > 0 || !TestValue)
					if (RanToCompletion > 0)
						FieldDefinition0.Append(ArrayItems);

				FieldDefinition0.Append(EventHandle);
				// The 32767-character limit is checked after every append, so an overlong result
				// stops early with #VALUE!.
				if (FieldDefinition0.Length > 32767)
					return TFlxFormulaErrorValue.ErrValue;
			}

			// Hands FillProperties the value Evaluate took from AssignTest.
			DefaultOffset.FillProperties(PropertyType);

			if (FieldDefinition0.Length > 32767)
				return TFlxFormulaErrorValue.ErrValue;

			return FieldDefinition0.ToString();
		}

		/// <summary>
		/// Lists the text at every position between two corner references, one entry per
		/// combination of the FireMethod, GetterRole and Scrollable ranges, with Scrollable varying
		/// fastest. For example, Scrollable 1..2 and GetterRole 3..4 with one FireMethod give 4
		/// entries, ordered (3,1), (3,2), (4,1), (4,2).
		/// </summary>
		private string[] FinalizeType(TCellRef AccessorSecond, TCellRef CamelCased, TEvalState Candidates, TEvaluationId HtmlAttributes)
		{
			string[] InvalidPaths = new string[(CamelCased.Scrollable - AccessorSecond.Scrollable + 1)*(CamelCased.GetterRole - AccessorSecond.GetterRole + 1) * (CamelCased.FireMethod - AccessorSecond.FireMethod + 1)];
			int Backend = 0;

			for (int FullMultimethodName = AccessorSecond.FireMethod; FullMultimethodName <= CamelCased.FireMethod; FullMultimethodName++)
				for (int SubscriptionId = AccessorSecond.GetterRole; SubscriptionId <= CamelCased.GetterRole; SubscriptionId++)
					for (int FrameType = AccessorSecond.Scrollable; FrameType <= CamelCased.Scrollable; FrameType++)
					{
						InvalidPaths[Backend] = ReactiveList.ValueToText(
							AccessorSecond.Defaulto.Adjust(FullMultimethodName, SubscriptionId, FrameType, -1, Candidates, HtmlAttributes));
						Backend++;
					}

			return InvalidPaths;
		}

		/// <summary>
		/// Flattens the array row by row into text, so {a,b;c,d} becomes a, b, c, d.
		/// </summary>
		private string[] RunStep1(object[,] NotAvailable)
		{
			string[] NotFound = new string[NotAvailable.GetLength(0) * NotAvailable.GetLength(1)];
			int DocumentOrderShifted2 = 0;
			for (int SourceCode = 0; SourceCode < NotAvailable.GetLength(0); SourceCode++)
				for (int CompilerPath = 0; CompilerPath < NotAvailable.GetLength(1); CompilerPath++)
				{
					NotFound[DocumentOrderShifted2] = ReactiveList.ValueToText(NotAvailable[SourceCode, CompilerPath]);
					DocumentOrderShifted2++;
				}
			return NotFound;
		}
	}
}
