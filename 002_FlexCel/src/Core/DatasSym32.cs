/*
 * Abstract token base that keeps a CompileContext in ContentMd5 and reports it as TextMarkers. Its
 * static helpers wrap a row or column number into an unsigned range 0..max or into a signed range
 * around zero, with the max chosen from a ManualMapper. GetLine and GetInt32 resolve a stored
 * value against a base unless the value is marked absolute. OnNewLine shifts a stored index in
 * place and calls the abstract IsSeperator when the result no longer fits.
 */
using FlexCel.Core;

namespace FlexCel.Core;

internal abstract class DatasSym32 : EqualValidator
{
	protected CompileContext ContentMd5;

	internal override CompileContext TextMarkers => ContentMd5;

	internal DatasSym32(int RequestCountry, CompileContext IsFailed)
		: base(RequestCountry)
	{
		ContentMd5 = IsFailed;
	}

	/// <summary>
	/// Largest valid index for the mapper; any mapper other than UseTypeName and RedoStack falls
	/// back to FlxConsts.Max_Rows.
	/// </summary>
	internal static int IsEnumerable(ManualMapper EmptyContent)
	{
		switch (EmptyContent)
		{
		case ManualMapper.UseTypeName:
			return 16383;
		case ManualMapper.RedoStack:
			return 65535;
		default:
			return FlxConsts.Max_Rows;
		}
	}

	internal static int FillProperty(int SendCallbacks, ManualMapper ImportAction)
	{
		int num = IsEnumerable(ImportAction);
		// Adds or subtracts num + 1 until the value lies in 0..num; with num 65535, -1 becomes
		// 65535 and 65536 becomes 0.
		while (SendCallbacks < 0)
		{
			SendCallbacks += num + 1;
		}
		while (SendCallbacks > num)
		{
			SendCallbacks -= num + 1;
		}
		return SendCallbacks;
	}

	internal static int DeleteFold2(int RequireSsl, bool StartTimeOfDay, ManualMapper NewImageHeight)
	{
		if (StartTimeOfDay)
		{
			return RequireSsl;
		}
		int num = IsEnumerable(NewImageHeight);
		// The signed range is -(num+1)/2 .. (num+1)/2 - 1. For num 65535 that is -32768..32767, so
		// 40000 wraps to -25536. An absolute value is returned untouched.
		int num2 = (num + 1) / 2;
		int num3 = -num2;
		int num4 = num2 - 1;
		while (RequireSsl < num3)
		{
			RequireSsl += num + 1;
		}
		while (RequireSsl > num4)
		{
			RequireSsl -= num + 1;
		}
		return RequireSsl;
	}

	internal static int AsyncCall(int ContainerPath, ManualMapper AutoDetect)
	{
		// Column counterpart of FillProperty: EventXml uses Max_Columns and every other mapper
		// uses 255, so 256 wraps to 0.
		int num = AutoDetect == ManualMapper.EventXml ? FlxConsts.Max_Columns : 255;
		while (ContainerPath < 0)
		{
			ContainerPath += num + 1;
		}
		while (ContainerPath > num)
		{
			ContainerPath -= num + 1;
		}
		return ContainerPath;
	}

	internal static int GetResultsAs(int SwitchSections, bool AsDouble, ManualMapper MethodTable)
	{
		if (AsDouble)
		{
			return SwitchSections;
		}
		// With 255 the signed range is -128..127, so 200 becomes -56.
		int num = ((MethodTable == ManualMapper.EventXml) ? FlxConsts.Max_Columns : 255);
		int num2 = (num + 1) / 2;
		int num3 = -num2;
		int num4 = num2 - 1;
		while (SwitchSections < num3)
		{
			SwitchSections += num + 1;
		}
		while (SwitchSections > num4)
		{
			SwitchSections -= num + 1;
		}
		return SwitchSections;
	}

	internal static int BeginPutBlock(int MoveTimeSpan, int ControllerType)
	{
		int num = (ControllerType + 1) / 2;
		int num2 = -num;
		int num3 = num - 1;
		while (MoveTimeSpan < num2)
		{
			MoveTimeSpan += ControllerType + 1;
		}
		while (MoveTimeSpan > num3)
		{
			MoveTimeSpan -= ControllerType + 1;
		}
		return MoveTimeSpan;
	}

	internal static bool WarningEnable(DataFormat ServicePath, int AuthorizeLabel, int InterfaceType, int DisabledMode)
	{
		// The sheet must be in 1..SheetCount, while row and column are zero-based and checked
		// against Max_Rows and Max_Columns.
		if (AuthorizeLabel < 1 || AuthorizeLabel > ServicePath.QuoteChar.SheetCount)
		{
			return false;
		}
		if (InterfaceType < 0 || InterfaceType > FlxConsts.Max_Rows || DisabledMode < 0 || DisabledMode > FlxConsts.Max_Columns)
		{
			return false;
		}
		return true;
	}

	internal override EqualValidator Test2Keys(CompileContext LeafChildren, TPowerToken ModulesFolder)
	{
		// Changes this token's kind in place and returns the same instance, not a copy.
		ContentMd5 = LeafChildren;
		return this;
	}

	internal bool TestDefaults()
	{
		return EqualValidator.SendHelpCard(ContentMd5) switch
		{
			CompileContext.Operator => true, 
			CompileContext.NoMutex => true,
			CompileContext.DateTimeNull => true, 
			CompileContext.NotCapable => true, 
			_ => false, 
		};
	}

	internal override bool SetResetPeriod(EqualValidator ForToken)
	{
		if (!base.SetResetPeriod(ForToken))
		{
			return false;
		}
		DatasSym32 datasSym = ForToken as DatasSym32;
		if (datasSym == null)
		{
			return false;
		}
		if (datasSym.ContentMd5 != ContentMd5)
		{
			return false;
		}
		return true;
	}

	internal virtual int GetLine(int HadErrors, bool OpenDocuments, bool ProxyUri, int IsXrds, int Tasklist)
	{
		// A true ProxyUri marks an absolute value, which is returned as is; otherwise Tasklist is
		// added as an offset. The second bool and IsXrds are not used here but are passed on to
		// overrides.
		if (ProxyUri)
		{
			return HadErrors;
		}
		return HadErrors + Tasklist;
	}

	internal virtual int GetInt32(int CustomerÆøå, bool TwoFactorSms, bool TestValue, int IsNumeric, int Orderings)
	{
		if (TestValue)
		{
			return CustomerÆøå;
		}
		return CustomerÆøå + Orderings;
	}

	internal int TestNoId(int TimeToLive, bool MemberNames, bool IsClass, DataFormat ZOrder)
	{
		return GetLine(TimeToLive, MemberNames, IsClass, ZOrder.ReadDouble, ZOrder.OrderTotal);
	}

	internal int Success(int FAILED, bool RequestBody, bool VaryByType, DataFormat LastExtent)
	{
		return GetInt32(FAILED, RequestBody, VaryByType, LastExtent.VimBuffer, LastExtent.OutputStates);
	}

	internal virtual bool Brightness => false;

	internal virtual DatasSym32 CastFromString(int IsAggregate, int ContentFormat, ManualMapper BlargMinus2)
	{
		FlxMessages.ThrowException(FlxErr.ErrInternal);
		return null;
	}

	internal virtual void GetCountBasic(int IsSingleton, int Initializer, ManualMapper ReadRole)
	{
	}

	internal void OnNewLine(ref int PausedReason, int CorDebug, int CommandName, int IdleWaitTime, bool BaseDirectory)
	{
		// Widened to long so that adding CommandName cannot overflow before the 0..IdleWaitTime
		// check.
		long num = PausedReason;
		// With CorDebug 10 and CommandName -3, indexes 10, 11 and 12 fall inside the removed span
		// and trigger IsSeperator, while 15 moves to 12.
		if (BaseDirectory && CommandName < 0 && CorDebug >= 0 && num >= CorDebug && num < CorDebug - CommandName)
		{
			IsSeperator();
			return;
		}
		num += CommandName;
		if (num < 0 || num > IdleWaitTime)
		{
			IsSeperator();
		}
		else
		{
			PausedReason = (int)num;
		}
	}

	internal abstract void IsSeperator();
}
