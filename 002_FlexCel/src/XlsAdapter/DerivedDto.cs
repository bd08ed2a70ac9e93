/*
 * Abstract chart-series base that stores error bars as ArgbFunction entries plus an optional
 * JsonLists. VerifyBsonType turns up to two TChartErrorBars into entries through HttpUrl4 and the
 * enum helpers. GetFile turns the entries back into a ChartSeries' horizontal or vertical error
 * bars through the reverse helpers, InitConnect and ParseProperty. Unnormalize duplicates both
 * fields into another DerivedDto. The overrides from ItemEqual1 to CtorBadUri each run the base
 * version first, then forward the same arguments to every non-null entry, and finally to
 * LessEqual.NEButton.VOLATILE when that whole chain is non-null.
 */
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Report;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
internal abstract class DerivedDto: TgaExporter
{

	/// <summary>
	/// Null after VerifyBsonType when neither error-bar object is given; otherwise there is one
	/// slot per non-null object, with SaveOrder's first.
	/// </summary>
	internal ArgbFunction[] ComparisonFunc; 
	internal JsonLists LessEqual;
	
	public override void Unnormalize(FieldFill CalendarStatus)
	{
		base.Unnormalize(CalendarStatus);

		// The target gets an array of the same length; null slots stay null, and each other slot
		// receives that entry's CreateChildEnv result.
		if (this.ComparisonFunc != null) 
		{ 
			((DerivedDto)CalendarStatus).ComparisonFunc = new ArgbFunction[this.ComparisonFunc.Length]; 
			for (int i = 0; i < this.ComparisonFunc.Length; i++) 
			{ 
				if (this.ComparisonFunc[i] != null) 
				{ 
					((DerivedDto)CalendarStatus).ComparisonFunc[i] = this.ComparisonFunc[i].CreateChildEnv(); 
				} 
			} 
		} 

		if (this.LessEqual != null)
		{
			((DerivedDto)CalendarStatus).LessEqual = this.LessEqual.CloseMethod();
		}
	} 	
	
	protected override void GetFile(ChartSeries ds, ExcelFile xls, int row, ObjectName Allf, LateBoundCtor StrMsg)
	{
		base.GetFile(ds, xls, row, Allf, StrMsg);
	
		// There is nothing to add when there are no entries; the base work above is already done.
		if (this.ComparisonFunc == null || this.ComparisonFunc.Length == 0) return;
			
		foreach (ArgbFunction ebs in this.ComparisonFunc) 
		{
			if (ebs == null) continue;
			// Line options are only built when both NumLdloc and its ShapeBorder exist; otherwise
			// the error bars get null.
			ChartLineOptions ChartLineOptions = ebs.NumLdloc == null || ebs.NumLdloc.ShapeBorder == null? null: new ChartLineOptions(ebs.NumLdloc.ShapeBorder.Clone());
			// Only DoneEvent, which InitFromBundle returns for Horizontal, selects horizontal
			// bars, and any other value is treated as vertical. If two entries share a direction,
			// the later one overwrites the earlier property.
			if ((int)ebs.RenamedField == (int)DbiHeader.DoneEvent)
			{
				// The arguments reverse HttpUrl4: ApplyAndSwap and SetSummary undo AsCombination
				// and GetXmlWrite, the flag is negated back to IsTShaped, and each source yields a
				// definition string followed by its values.
				ds.HorizontalErrorBars = new TChartErrorBars(TChartErrorBarDirection.Horizontal, ApplyAndSwap(ebs.InMeasure), SetSummary(ebs.PollRate), !ebs.ShowScheduled, ebs.ConsumerKey, ChartLineOptions, 
					InitConnect(ebs.AsyncWaitEvent, Allf, StrMsg), ParseProperty(ebs.AsyncWaitEvent, xls, row), 
					InitConnect(ebs.IsParams, Allf, StrMsg), ParseProperty(ebs.IsParams, xls, row));
			}
			else
			{
				ds.VerticalErrorBars = new TChartErrorBars(TChartErrorBarDirection.Vertical, ApplyAndSwap(ebs.InMeasure), SetSummary(ebs.PollRate), !ebs.ShowScheduled, ebs.ConsumerKey, ChartLineOptions, 
					InitConnect(ebs.AsyncWaitEvent, Allf, StrMsg), ParseProperty(ebs.AsyncWaitEvent, xls, row), 
					InitConnect(ebs.IsParams, Allf, StrMsg), ParseProperty(ebs.IsParams, xls, row));
			}
		}
	}

	protected override void VerifyBsonType(ExcelFile OriginDate, int PublishedVideo, TChartErrorBars SaveOrder, TChartErrorBars AdminSchema)
	{
		base.VerifyBsonType(OriginDate, PublishedVideo, SaveOrder, AdminSchema);

		// Cleared first so that a call with no error bars leaves no entries from an earlier call.
		ComparisonFunc = null;
		if (SaveOrder == null && AdminSchema == null) return;
		int num = 0;
			
		// Example: if only AdminSchema is given, num is 1, so its entry goes to index 0 through n.
		if (SaveOrder != null) num++;
		if (AdminSchema != null) num++;
		
		ComparisonFunc = new ArgbFunction[num];
		
		int n = 0;
		if (SaveOrder != null) 
		{
			ComparisonFunc[n] = HttpUrl4(OriginDate, PublishedVideo, SaveOrder);
			n++;
		}

		if (AdminSchema != null)
		{
			ComparisonFunc[n] = HttpUrl4(OriginDate, PublishedVideo, AdminSchema);
			n++;
		}
		
	}
	
	/// <summary>
	/// Builds one entry from a TChartErrorBars through the forward helpers. The T-shape flag is
	/// stored negated, and each side's custom source is only created when it has a definition or
	/// values.
	/// </summary>
	private ArgbFunction HttpUrl4(ExcelFile ParentOrgUnit, int Channel, TChartErrorBars ServerSecret)
	{
		ArgbFunction res = new ArgbFunction();
		res.RenamedField = InitFromBundle(ServerSecret.Direction);
		res.InMeasure = AsCombination(ServerSecret.BarType);
		res.PollRate = GetXmlWrite(ServerSecret.ErrorType);
		res.ShowScheduled = !ServerSecret.IsTShaped;
		res.ConsumerKey = ServerSecret.NumValue;
		
		if (ServerSecret.LineOptions != null && ServerSecret.LineOptions.Line != null) 
		{ 
			// The next line dereferences res.NumLdloc, so this call has to leave it non-null
			// before ShapeBorder is set.
			SwitchOverBool(ref res.NumLdloc); 
			res.NumLdloc.ShapeBorder = ServerSecret.LineOptions.Line.Clone(); 
		} 
		
		res.AsyncWaitEvent = OptionalQuery(ParentOrgUnit, Channel, ServerSecret.CustomDefPlus, ServerSecret.CustomValuesPlus);
		res.IsParams = OptionalQuery(ParentOrgUnit, Channel, ServerSecret.CustomDefMinus, ServerSecret.CustomValuesMinus);

		return res;
	}


	private ImageMetadata OptionalQuery(ExcelFile base_, int _uint, string origEditPath, object[] Wcf)
	{
		// Returns null only when the definition is null or empty and the values array is null; an
		// empty definition with values still goes to PrepareMessage.
		if ((origEditPath == null || origEditPath.Length == 0) && Wcf == null) return null;

		return PrepareMessage(base_, _uint, origEditPath, Wcf, null);
	}
	

	/// <summary>
	/// Maps the error type to its stored code; any type not listed, such as None, falls to Fwdref,
	/// which SetSummary reads back as Custom.
	/// </summary>
	private BsonException GetXmlWrite(TChartErrorBarErrorType SSRs)
	{
		switch (SSRs)
		{
			case TChartErrorBarErrorType.Percentage:
				return BsonException.LogPos;

			case TChartErrorBarErrorType.FixedValue:
				return BsonException.Isrestrict;

			case TChartErrorBarErrorType.StdDev:
				return BsonException.AuthorityType;

			case TChartErrorBarErrorType.Custom:
				return BsonException.Fwdref; 

			case TChartErrorBarErrorType.StdErr:
				return BsonException.LineStart;

			default:
				return BsonException.Fwdref; 
		}
	}

	/// <summary>
	/// None and Both both store RepoStatus, which ApplyAndSwap reads back as Both, so a None bar
	/// type returns as Both.
	/// </summary>
	private MemberAccess AsCombination(TChartErrorBarBarType CtrlMask)
	{
		switch (CtrlMask)
		{
			case TChartErrorBarBarType.None:
				return MemberAccess.RepoStatus;

			case TChartErrorBarBarType.Both:
				return MemberAccess.RepoStatus;

			case TChartErrorBarBarType.Plus:
				return MemberAccess.LoopLabelVar;

			case TChartErrorBarBarType.Minus:
				return MemberAccess.InSingleQuote;

			default:
				return MemberAccess.RepoStatus;
		}
	}

	private DbiHeader InitFromBundle(TChartErrorBarDirection EndInvokeCallback)
	{
		if ((int)EndInvokeCallback == (int)TChartErrorBarDirection.Horizontal)
		{
			return DbiHeader.DoneEvent;
		}
		else
		{
			return DbiHeader.AlphaLower;
		}
	}


	/// <summary>
	/// Null when there is no metadata or its FakeDnsEnv is null; otherwise PutIfAbsent produces the
	/// string from AddToCatalog with the given context.
	/// </summary>
	private string InitConnect(ImageMetadata ReceiveResult, ObjectName Cfg, LateBoundCtor OpenSecure)
	{
		if (ReceiveResult == null || ReceiveResult.FakeDnsEnv == null) return null;
		return PutIfAbsent(ReceiveResult.FakeDnsEnv.AddToCatalog, Cfg, OpenSecure);
	}

	/// <summary>
	/// Null metadata gives null values; the script and UseGlobalSetting outputs of FindView are
	/// discarded, and DisableSecurity starts false.
	/// </summary>
	private object[] ParseProperty(ImageMetadata Asserted, ExcelFile ds, int row)
	{
		if (Asserted == null) return null;

		string[] script;
		bool UseGlobalSetting;
		
		bool DisableSecurity = false;

		return FindView(Asserted, ds, row, false, out script, ref DisableSecurity, true, out UseGlobalSetting);
	}

	private TChartErrorBarBarType ApplyAndSwap(MemberAccess Persisted)
	{
		switch (Persisted)
		{
			case MemberAccess.RepoStatus:
				return TChartErrorBarBarType.Both;

			case MemberAccess.InSingleQuote:
				return TChartErrorBarBarType.Minus;

			case MemberAccess.LoopLabelVar:
				return TChartErrorBarBarType.Plus;

			default:
				return TChartErrorBarBarType.None;
		}
	}

	private TChartErrorBarErrorType SetSummary(BsonException Proposal)
	{
		switch (Proposal)
		{
			case BsonException.Fwdref:
				return TChartErrorBarErrorType.Custom;

			case BsonException.Isrestrict:
				return TChartErrorBarErrorType.FixedValue;

			case BsonException.LogPos:
				return TChartErrorBarErrorType.Percentage;

			case BsonException.AuthorityType:
				return TChartErrorBarErrorType.StdDev;

			case BsonException.LineStart:
				return TChartErrorBarErrorType.StdErr;

			default:
				return TChartErrorBarErrorType.None;
		}
	}

	internal override void ItemEqual1(TXlsCellRange maxRange, int oldSameName, int quewide, FooLayout Analoge)
	{
		base.ItemEqual1(maxRange, oldSameName, quewide, Analoge);

		if (this.ComparisonFunc != null) 
		{ 
			foreach (ArgbFunction aF in this.ComparisonFunc) 
			{ 
				if (aF != null) aF.MoveViewUp(maxRange, oldSameName, quewide, Analoge); 
			} 
		}
		
		// Each link of LessEqual.NEButton.VOLATILE is checked, so a partial chain silently skips
		// this step.
		if (this.LessEqual != null && this.LessEqual.NEButton != null && this.LessEqual.NEButton.VOLATILE != null) this.LessEqual.NEButton.VOLATILE.FileTouched(maxRange, oldSameName, quewide, Analoge);
	}
	
	internal override void ParentChain(TXlsCellRange prev, int mostRestrictiveDurationType, int newSameName, FooLayout Additional_Queries)
	{
		base.ParentChain(prev, mostRestrictiveDurationType, newSameName, Additional_Queries);

		if (this.ComparisonFunc != null) 
		{ 
			foreach (ArgbFunction aF in this.ComparisonFunc) 
			{ 
				if (aF != null) aF.ProcessOne(prev, mostRestrictiveDurationType, newSameName, Additional_Queries); 
			} 
		}
		
		if (this.LessEqual != null && this.LessEqual.NEButton != null && this.LessEqual.NEButton.VOLATILE != null) this.LessEqual.NEButton.VOLATILE.OnFocusItem(prev, mostRestrictiveDurationType, newSameName, Additional_Queries);
	}

	internal override void GetStaticType(string questBegin, string questEnd)
	{
		base.GetStaticType(questBegin, questEnd);

		if (this.ComparisonFunc != null) 
		{ 
			foreach (ArgbFunction aF in this.ComparisonFunc) 
			{ 
				if (aF != null) aF.EndWritePages(questBegin, questEnd); 
			} 
		}
		
		if (this.LessEqual != null && this.LessEqual.NEButton != null && this.LessEqual.NEButton.VOLATILE != null) this.LessEqual.NEButton.VOLATILE.Operate(questBegin, questEnd);
	}

	internal override void EmptyLineLoose(FooLayout visible)
	{
		base.EmptyLineLoose(visible);

		if (this.ComparisonFunc != null) 
		{ 
			foreach (ArgbFunction aF in this.ComparisonFunc) 
			{ 
				if (aF != null) aF.GetImageUrl(visible); 
			} 
		}
		
		if (this.LessEqual != null && this.LessEqual.NEButton != null && this.LessEqual.NEButton.VOLATILE != null) this.LessEqual.NEButton.VOLATILE.BlockCopyChars(visible);
	}

	internal override void StepRange()
	{
		base.StepRange();

		if (this.ComparisonFunc != null) 
		{ 
			foreach (ArgbFunction aF in this.ComparisonFunc) 
			{ 
				if (aF != null) aF.TryGetService(); 
			} 
		}
		
		if (this.LessEqual != null && this.LessEqual.NEButton != null && this.LessEqual.NEButton.VOLATILE != null) this.LessEqual.NEButton.VOLATILE.MultipleItems();
	}

	internal override void CtorBadUri(int val1, int keyword, FooLayout Checkout)
	{
		base.CtorBadUri(val1, keyword, Checkout);

		if (this.ComparisonFunc != null) 
		{ 
			foreach (ArgbFunction aF in this.ComparisonFunc) 
			{ 
				if (aF != null) aF.CtorDefault(val1, keyword, Checkout); 
			} 
		}
		
		if (this.LessEqual != null && this.LessEqual.NEButton != null && this.LessEqual.NEButton.VOLATILE != null) this.LessEqual.NEButton.VOLATILE.WriteOperand(val1, keyword, Checkout);
	}

	/// <summary>
	/// Returns true at the first positive answer, asking the base, then the entries in array order,
	/// then the LessEqual chain; it returns false only when none answers true.
	/// </summary>
	internal override bool GetConventions()
	{
		if (base.GetConventions()) return true;

		if (this.ComparisonFunc != null) 
		{ 
			foreach (ArgbFunction aF in this.ComparisonFunc) 
			{ 
				if (aF.ItemQuestion3()) return true; 
			} 
		}

		if (this.LessEqual != null && this.LessEqual.NEButton != null && this.LessEqual.NEButton.VOLATILE != null && this.LessEqual.NEButton.VOLATILE.AddEndpoint()) return true;
		return false;
	}
}
}
