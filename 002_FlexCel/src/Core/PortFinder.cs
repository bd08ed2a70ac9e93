namespace FlexCel.Core
{
	#region Uses directives

	#region Fast mode

#if (FRAMEWORK30 && MONOTOUCH) || COMPACTFRAMEWORK
#else
#endif

	#endregion

	#endregion Uses directives

	internal sealed class PortFinder: LeafArray
	{
		#region PortFinder

		readonly int Permanent;
		internal PortFinder(int TimeFormatHour, Sentinel IsExecuting, MiniObject Bodytype, int ParentSpaceId, bool GuidValue)
			: base(TimeFormatHour, IsExecuting, Bodytype, 0, GuidValue, false)
		{
			Permanent = ParentSpaceId;
		}

		#endregion

		internal override object PasswordPrompt(Resume Pooled, PrepareAck FavIcon, EventsStream ArrayLength, HttpSendPart OnErrorHook, XshdRegexType Validators)
		{
			return GetBitArray(LargerSize, AllowPre, Hashcode, IdParent, Permanent, Pooled, FavIcon, OnErrorHook, Validators);
		}

		#region Utils

		internal static object GetBitArray(int RedirectTo, int CommandSuffix, bool SkipLockedRows, bool KindName, int ContainerPath, Resume KeyToken, PrepareAck CurrentSchemas, HttpSendPart FontHeight, XshdRegexType IsFriend)
		{
			CustomLock FTables = KindName ? CustomLock.ConverterType : CustomLock.CorThread;
			int allGroupsToken = KeyToken.AllTaskGroups();

			object? CoverageStats = RemapBlockCopy(RedirectTo, CommandSuffix, SkipLockedRows, KindName, KeyToken, CurrentSchemas, FTables, FontHeight, IsFriend, false, false);
			if (CoverageStats is TFlxFormulaErrorValue) return CoverageStats;

			if (!(CoverageStats is SomeRegistry IIteratorXmlByAsPipeable)) return TFlxFormulaErrorValue.ErrNA;
			if (IIteratorXmlByAsPipeable.HasCurrent <= 0) return TFlxFormulaErrorValue.ErrDiv0;
			KeyToken.Prefers(allGroupsToken);

			double Av = IIteratorXmlByAsPipeable.CreatedAt / IIteratorXmlByAsPipeable.HasCurrent;
			IntervalUnit FactorInfo = new IntervalUnit(Av, KindName);

			double Res = 0;
			long HideDropPreview = 0;

			for (int i = CommandSuffix; i < RedirectTo; i++)
			{
				object? Value = KeyToken.FinalizeType(CurrentSchemas, FactorInfo, FontHeight, IsFriend);
				if (Value is TFlxFormulaErrorValue) return Value;

				if (!(Value is SomeRegistry RedirectResponse))
				{
					if (!UrlStatus.WithMany(Value, out double v, CurrentSchemas.HueDelta)) return TFlxFormulaErrorValue.ErrValue;
					Res += (v - Av) * (v - Av);
					HideDropPreview++;
					continue;
				}
				if (RedirectResponse.NumFails) return RedirectResponse.SchedName;

				Res += RedirectResponse.CreatedAt;
				HideDropPreview += RedirectResponse.HasCurrent;
			}

			if (HideDropPreview - ContainerPath <= 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			return Res / (HideDropPreview - (double)ContainerPath);
		}
		#endregion
	}
}
