/*
 * Writes one PDF graphics-state object. The object holds an alpha value under a chosen key and,
 * when CurveB has content, a luminosity soft mask backed by a form XObject. CompareNew writes the
 * name and object reference and assigns the object number on its first call. SetTargetUri writes
 * the object under that number, so it must run after CompareNew, and it calls LengthIs60 itself to
 * write the mask form.
 */
using System;
using System.Globalization;

namespace FlexCel.Pdf;

internal class Interface : IComparable
{
	private readonly int MockModule2;

	private int AsyncBody;

	private ThrowStatement CurveB;

	private readonly string HasSetter;

	private int PtSubject;

	private readonly int FakeEngine;

	private readonly TPdfToken FdSpecialName;

	/// <summary>
	/// Resource name: the GStatePrefix token text followed by the id in invariant digits.
	/// </summary>
	public string CurrentObject => TPdfTokens.GetString(TPdfToken.GStatePrefix) + MockModule2.ToString(CultureInfo.InvariantCulture);

	public Interface(int NotAString, int Broadcast, TPdfToken ItemsRemoved, ThrowStatement IsConstrained, string MemoSaveFail)
	{
		MockModule2 = NotAString;
		FakeEngine = Broadcast;
		FdSpecialName = ItemsRemoved;
		CurveB = IsConstrained;
		HasSetter = MemoSaveFail;
	}

	public void OnUpdate(OptionType UserStateId)
	{
		HostControl.ReadToken(UserStateId, CurrentObject + " " + TPdfTokens.GetString(TPdfToken.Commandgs));
	}

	public void CompareNew(OptionType QueueLimit, CV_Line_Flags Symbols)
	{
		HostControl.EncodeTypeName(QueueLimit, CurrentObject + " ");
		// The object number is taken only once, so later calls write the same number.
		if (AsyncBody <= 0)
		{
			AsyncBody = Symbols.BrokenMethod();
		}
		HeapBuffer.GetErrors(QueueLimit, AsyncBody);
	}

	public void SetTargetUri(OptionType IsFromFile, CV_Line_Flags Elements)
	{
		HeapBuffer.GetSizeInBytes(Elements, IsFromFile, AsyncBody);
		HashedSet.ComposeEmail(IsFromFile);
		HashedSet.DownloadItem(IsFromFile, TPdfToken.TypeName, TPdfToken.ExtGStateName);
		// The alpha is FakeEngine divided by 255; e.g. 128 becomes about 0.502.
		HashedSet.ScalePoint(IsFromFile, FdSpecialName, ServiceBuilder.QueryStructure((double)FakeEngine / 255.0));
		if (CurveB.YieldBlock != null)
		{
			// A second object number is reserved here for the mask form. LengthIs60 reads it from
			// PtSubject, so it depends on this step having run.
			PtSubject = Elements.BrokenMethod();
			HostControl.ReadToken(IsFromFile, TPdfTokens.GetString(TPdfToken.SMaskName));
			HashedSet.ComposeEmail(IsFromFile);
			HashedSet.DownloadItem(IsFromFile, TPdfToken.TypeName, TPdfToken.MaskName);
			HashedSet.DownloadItem(IsFromFile, TPdfToken.SName, TPdfToken.LuminosityName);
			HostControl.EncodeTypeName(IsFromFile, TPdfTokens.GetString(TPdfToken.GName) + " ");
			HeapBuffer.GetErrors(IsFromFile, PtSubject);
			HashedSet.SetFieldProps(IsFromFile);
		}
		HashedSet.SetFieldProps(IsFromFile);
		HeapBuffer.ProcessChange(IsFromFile);
		if (CurveB.YieldBlock != null)
		{
			LengthIs60(IsFromFile, Elements);
		}
	}

	public void LengthIs60(OptionType IntroSent, CV_Line_Flags MetaInfo)
	{
		HeapBuffer.GetSizeInBytes(MetaInfo, IntroSent, PtSubject);
		HashedSet.ComposeEmail(IntroSent);
		// The length written is the character count of YieldBlock.
		HashedSet.DoEdge2(IntroSent, TPdfToken.LengthName, CurveB.YieldBlock.Length);
		HashedSet.DownloadItem(IntroSent, TPdfToken.TypeName, TPdfToken.XObjectName);
		HashedSet.DownloadItem(IntroSent, TPdfToken.SubtypeName, TPdfToken.FormName);
		HashedSet.ScalePoint(IntroSent, TPdfToken.BBoxName, HasSetter);
		HostControl.ReadToken(IntroSent, TPdfTokens.GetString(TPdfToken.GroupName));
		HashedSet.ComposeEmail(IntroSent);
		HashedSet.DownloadItem(IntroSent, TPdfToken.CSName, TPdfToken.DeviceGrayName);
		HashedSet.DownloadItem(IntroSent, TPdfToken.SName, TPdfToken.TransparencyName);
		HashedSet.SetFieldProps(IntroSent);
		// Resources are written only when a callback is supplied, using the text it returns.
		if (CurveB.SignedRequest != null)
		{
			HostControl.ReadToken(IntroSent, TPdfTokens.GetString(TPdfToken.ResourcesName));
			HashedSet.ComposeEmail(IntroSent);
			HostControl.EncodeTypeName(IntroSent, CurveB.SignedRequest(IntroSent, MetaInfo));
			HashedSet.SetFieldProps(IntroSent);
		}
		HashedSet.SetFieldProps(IntroSent);
		ScriptResult.ToFloat64(IntroSent);
		HostControl.EncodeTypeName(IntroSent, CurveB.YieldBlock);
		ScriptResult.OnLogMessage(IntroSent);
		HeapBuffer.ProcessChange(IntroSent);
	}

	/// <summary>
	/// Orders by alpha, then token, then mask content, then bounding box, so states that are the same compare as 0.
	/// </summary>
	public int CompareTo(object ObjectType)
	{
		Interface @interface = ObjectType as Interface;
		// A null or non-Interface argument returns -1. The id and the SignedRequest callback are
		// not compared, so two states that differ only in those compare as 0.
		if (@interface == null)
		{
			return -1;
		}
		int num = FakeEngine.CompareTo(@interface.FakeEngine);
		if (num != 0)
		{
			return num;
		}
		num = ((int)FdSpecialName).CompareTo((int)@interface.FdSpecialName);
		if (num != 0)
		{
			return num;
		}
		num = string.Compare(CurveB.YieldBlock, @interface.CurveB.YieldBlock, StringComparison.Ordinal);
		if (num != 0)
		{
			return num;
		}
		num = string.Compare(HasSetter, @interface.HasSetter, StringComparison.Ordinal);
		if (num != 0)
		{
			return num;
		}
		return 0;
	}
}
