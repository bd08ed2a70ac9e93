using System;
#if (MONOTOUCH)
using System.Drawing.Drawing2D;
#endif
using ActionJackson = FlexCel.Pdf.ActionJackson;

namespace FlexCel.Pdf
{
	internal class LoggingRule : IComparable
	{
		private int QueryTimeout;
		private int WButton;
		private LocationsBag FullName;
		private string ThreadId;
		private int MapFunc;

		private int NormalCaret;

		private TPdfToken FakeHost;

		public LoggingRule(int QueryOperators, int NamedProperty, TPdfToken SubSomething, LocationsBag CurrentHealth, string Platform)
		{
			QueryTimeout = QueryOperators;
			NormalCaret = NamedProperty;
			FakeHost = SubSomething;
			FullName = CurrentHealth;
			ThreadId = Platform;
		}

		public void GetLines2(SpinLock2 ImExplicit)
		{
			SimpleProperty.IsString(ImExplicit, MaxMessageSize + " " + IsExpression.EmitArrayNew(TPdfToken.Commandgs));
		}

		public void GetRanges(SpinLock2 BucketColumn, BlackBranchVal NotFound)
		{
			SimpleProperty.GenTestForInts(BucketColumn, MaxMessageSize + " ");
			if (WButton <= 0)
			{
				WButton = NotFound.KeyDown6();
			}

			PdbLine.Configured(BucketColumn, WButton);
		}

		public string MaxMessageSize
		{
			get { return IsExpression.EmitArrayNew(TPdfToken.GStatePrefix) + QueryTimeout.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		}

		public void CreateApp(SpinLock2 ZoomCollection, BlackBranchVal CodeString)
		{
			PdbLine.Exception2(CodeString, ZoomCollection, WButton);
			Printf.AsText(ZoomCollection);
			Printf.SetUiManager(ZoomCollection, TPdfToken.TypeName, TPdfToken.ExtGStateName);
			Printf.MakeShared(ZoomCollection, FakeHost, Direction.GetTreeHeight(NormalCaret / 255.0));

			if (FullName.Matchers != null)
			{
				MapFunc = CodeString.KeyDown6();
				SimpleProperty.IsString(ZoomCollection, IsExpression.EmitArrayNew(TPdfToken.SMaskName));
				Printf.AsText(ZoomCollection);
				Printf.SetUiManager(ZoomCollection, TPdfToken.TypeName, TPdfToken.MaskName);
				Printf.SetUiManager(ZoomCollection, TPdfToken.SName, TPdfToken.AlphaName);
				SimpleProperty.GenTestForInts(ZoomCollection, IsExpression.EmitArrayNew(TPdfToken.GName) + " ");
				PdbLine.Configured(ZoomCollection, MapFunc);
				Printf.TestSkip(ZoomCollection);
			}

			Printf.TestSkip(ZoomCollection);

			PdbLine.SetShouldRaise(ZoomCollection);

			if (FullName.Matchers != null)
			{
				WhenAny(ZoomCollection, CodeString);
			}
		}

		public void WhenAny(SpinLock2 InternalHttpIp, BlackBranchVal SourceId)
		{
			PdbLine.Exception2(SourceId, InternalHttpIp, MapFunc);
			Printf.AsText(InternalHttpIp);
			Printf.TestCase(InternalHttpIp, TPdfToken.LengthName, FullName.Matchers.Length);
			Printf.SetUiManager(InternalHttpIp, TPdfToken.TypeName, TPdfToken.XObjectName);
			Printf.SetUiManager(InternalHttpIp, TPdfToken.SubtypeName, TPdfToken.FormName);
			Printf.MakeShared(InternalHttpIp, TPdfToken.BBoxName, ThreadId);
			SimpleProperty.IsString(InternalHttpIp, IsExpression.EmitArrayNew(TPdfToken.GroupName));
			Printf.AsText(InternalHttpIp);
			Printf.SetUiManager(InternalHttpIp, TPdfToken.SName, TPdfToken.TransparencyName);
			Printf.TestSkip(InternalHttpIp);
			if (FullName.BestCandidate != null)
			{
				SimpleProperty.IsString(InternalHttpIp, IsExpression.EmitArrayNew(TPdfToken.ResourcesName));
				Printf.AsText(InternalHttpIp);
				SimpleProperty.GenTestForInts(InternalHttpIp, FullName.BestCandidate(InternalHttpIp, SourceId));
				Printf.TestSkip(InternalHttpIp);
			}
			Printf.TestSkip(InternalHttpIp);
			MD5Hash.IsUpperCase(InternalHttpIp);
			SimpleProperty.GenTestForInts(InternalHttpIp, FullName.Matchers);
			MD5Hash.EnumLiftUp(InternalHttpIp);
			PdbLine.SetShouldRaise(InternalHttpIp);
		}

		public int CompareTo(object FinalValue)
		{
			LoggingRule Ifexists = FinalValue as LoggingRule;
			if (Ifexists == null) return -1;

			int UseUsingModule = NormalCaret.CompareTo(Ifexists.NormalCaret);
			if (UseUsingModule != 0) return UseUsingModule;

			UseUsingModule = FakeHost.CompareTo(Ifexists.FakeHost);
			if (UseUsingModule != 0) return UseUsingModule;

			UseUsingModule = string.Compare(FullName.Matchers, Ifexists.FullName.Matchers, StringComparison.Ordinal);
			if (UseUsingModule != 0) return UseUsingModule;
			UseUsingModule = string.Compare(ThreadId, Ifexists.ThreadId, StringComparison.Ordinal);
			if (UseUsingModule != 0) return UseUsingModule;

			return 0;
		}
	}
}
