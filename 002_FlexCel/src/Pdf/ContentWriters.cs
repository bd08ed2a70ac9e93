using System;
#if (NETCOREAPP || NET50)
using System.Runtime.Versioning;
#endif

using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region StatsStorage
	#region StatsStorage
	internal class StatsStorage
	{
		internal EmailLU Int32N;
		internal ReliefData LastdayOfWeek;
		private readonly int StateLoaded;
		internal int Ampersand = -1;
		internal PdbFunction EventsRate;
		internal int FileSystem = -1;

		internal StatsStorage(int ArrowToken, EmailLU ColumnTemplate, ReliefData ShowPrevious)
		{
			StateLoaded = ArrowToken;
			Int32N = ColumnTemplate;
			LastdayOfWeek = ShowPrevious;
			EventsRate = new PdbFunction();
		}

		internal int CustomerId{get{ return StateLoaded;}}
	}
	#endregion
	#region EmailLU
	internal class EmailLU
	{
		internal int Deflate;
		internal TPaperDimensions UserInput;

		internal EmailLU(int Language, TPaperDimensions TestMember)
		{
			Deflate = Language;
			UserInput = TestMember;
		}
	}
	#endregion
	#endregion

	#region SimpleObject
	internal static class SimpleObject
	{
		#region AddBefore
		internal static void AddBefore(ModuleWriter RegexType, int IsProcessing, StatsStorage Statuses, TAcroForm IsPassive, ActivityDay AllVariables, int Amounts, int ExitCode, ref int UseRegexText)
		{
			LogRecordType.InSearch1(AllVariables, RegexType, Statuses.CustomerId);

			DefaultSource.Invert(RegexType);
			DefaultSource.TestOneMinute(RegexType, TPdfToken.TypeName, TPdfToken.PageName);
			DefaultSource.InitResolver(RegexType, TPdfToken.ParentName, LogRecordType.RemoveBuffer2(IsProcessing));
			DefaultSource.InitResolver(RegexType, TPdfToken.ContentsName, LogRecordType.RemoveBuffer2(Statuses.Int32N.Deflate));
			DefaultSource.InitResolver(RegexType, TPdfToken.MediaBoxName,
				TPdfTokens.GetString(TPdfToken.OpenArray) + "0 0 " +
				OtherDest.DoAsserts(Statuses.Int32N.UserInput.Width * 72 / 100.0) + " " +
				OtherDest.DoAsserts(Statuses.Int32N.UserInput.Height * 72 / 100.0) +
				TPdfTokens.GetString(TPdfToken.CloseArray));

			if (Statuses.LastdayOfWeek.UpdateBehavior(IsPassive, Amounts, ExitCode))
				DefaultSource.InitResolver(RegexType, TPdfToken.AnnotsName, Statuses.LastdayOfWeek.InitClass(RegexType, AllVariables, IsPassive, Amounts, ExitCode));

			Statuses.EventsRate.TerminatePacks(RegexType, AllVariables, ref UseRegexText);

			if (Statuses.Ampersand >= 0) DefaultSource.CloneAndSet(RegexType, TPdfToken.StructParentsName, Statuses.Ampersand);

			DefaultSource.ProcessSend(RegexType);
			LogRecordType.TestInt64RefId(RegexType);
		}
		#endregion
	}
	#endregion

	#region StoreStrings
	internal class StoreStrings : DefaultSource
	{
		internal int BargeWaitTicks;
		internal void LoadBitmap(ModuleWriter ControlPoints, ActivityDay AutoHideSize, TPdfProperties ActualName, DateTime IsThis)
		{
			BargeWaitTicks = AutoHideSize.Redefine();
			LogRecordType.InSearch1(AutoHideSize, ControlPoints, BargeWaitTicks);

			Invert(ControlPoints);

			if (!string.IsNullOrEmpty(ActualName.Title)) { RemoveLine(ControlPoints, TPdfToken.TitleName, ActualName.Title); ListComparer.UpdateRelease(ControlPoints, ""); }
			if (!string.IsNullOrEmpty(ActualName.Author)) { RemoveLine(ControlPoints, TPdfToken.AuthorName, ActualName.Author); ListComparer.UpdateRelease(ControlPoints, ""); }
			if (!string.IsNullOrEmpty(ActualName.Subject)) { RemoveLine(ControlPoints, TPdfToken.SubjectName, ActualName.Subject); ListComparer.UpdateRelease(ControlPoints, ""); }
			if (!string.IsNullOrEmpty(ActualName.Keywords)) { RemoveLine(ControlPoints, TPdfToken.KeywordsName, ActualName.Keywords); ListComparer.UpdateRelease(ControlPoints, ""); }
			if (!string.IsNullOrEmpty(ActualName.Creator)) { RemoveLine(ControlPoints, TPdfToken.CreatorName, ActualName.Creator); ListComparer.UpdateRelease(ControlPoints, ""); }
			string producer = TryGetRecord();
			if (!string.IsNullOrEmpty(producer)) { RemoveLine(ControlPoints, TPdfToken.ProducerName, producer); ListComparer.UpdateRelease(ControlPoints, ""); }

			InitResolver(ControlPoints, TPdfToken.CreationDateName, StreamPosition.TestTicks(IsThis));

			ProcessSend(ControlPoints);
			LogRecordType.TestInt64RefId(ControlPoints);
		}

		static public string TryGetRecord()
		{
			string s = TPdfTokens.GetString(TPdfToken.Producer);
			s += AssemblyHelper.GetFlexCelAssembly().GetName().Version.ToString();
			return s;
		}
	}
	#endregion

	#region DigitalSignaturesDictionaryWriter

	#region ModelSubDto
	internal class ModelSubDto : DefaultSource
	{

		private int SigningElement = -1;
		#region FillBuffer
		internal void FillBuffer(ModuleWriter ExpectedType, ActivityDay ExtraData, int KeysPerIndex)
		{
			if (AddOutput(ExpectedType, ExtraData, KeysPerIndex) < 0) return;

			if (KeysPerIndex < 0) return;

			LogRecordType.InSearch1(ExtraData, ExpectedType, SigningElement);

			Invert(ExpectedType);
			InitResolver(ExpectedType, TPdfToken.DocMDPName, LogRecordType.RemoveBuffer2(KeysPerIndex));

			ProcessSend(ExpectedType);
			LogRecordType.TestInt64RefId(ExpectedType);
		}
		#endregion

		#region AddOutput
		internal int AddOutput(ModuleWriter IsFull, ActivityDay Smiley, int CopyMerged)
		{
			if (CopyMerged < 0) return -1;
			if (SigningElement < 0) SigningElement = Smiley.Redefine();

			return SigningElement;
		}
		#endregion

	}
	#endregion

	#endregion
}
