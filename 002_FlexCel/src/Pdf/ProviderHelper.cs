/*
 * Writes content tags that point back to their page and records which object id each
 * marked-content id received. ComputeStart then writes those ids as one array object, with null
 * for ids never tagged. It returns that object's number, or -1 when nothing was tagged.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf;

internal class ProviderHelper : FakeRequest, IPdfPageTagger, IPdfTagger
{
	private readonly int UpdateMD5;

	private readonly List<int> Contexts;

	public ProviderHelper(OptionType IsExplicit, CV_Line_Flags Supplier, OptsHelper HttpResponse, int ClosingBracket)
		: base(IsExplicit, Supplier, HttpResponse)
	{
		UpdateMD5 = ClosingBracket;
		Contexts = new List<int>();
	}

	public void AddContentTag(int EpochNumber, int ZipCode, int Int32Null, string PROMPT, string PackingJsFile)
	{
		HidePreview(EpochNumber, ZipCode, PROMPT, PackingJsFile, delegate
		{
			HashedSet.DoEdge2(Pushref, TPdfToken.KName, Int32Null);
			HashedSet.ScalePoint(Pushref, TPdfToken.PgName, HeapBuffer.DataTypesTest(UpdateMD5));
		});
		// Gaps are filled with -1; e.g. tagging ids 0 and 2 leaves [obj, -1, obj], and the middle
		// slot is written as null.
		for (int num = Contexts.Count; num <= Int32Null; num++)
		{
			Contexts.Add(-1);
		}
		Contexts[Int32Null] = EpochNumber;
	}

	internal int ComputeStart()
	{
		if (Contexts.Count <= 0)
		{
			return -1;
		}
		int result = AppId.BrokenMethod();
		HeapBuffer.GetSizeInBytes(AppId, Pushref, result);
		HostControl.EncodeTypeName(Pushref, TPdfTokens.GetString(TPdfToken.OpenArray));
		foreach (int context in Contexts)
		{
			if (context < 0)
			{
				HostControl.ReadToken(Pushref, TPdfTokens.GetString(TPdfToken.NullText));
			}
			else
			{
				HeapBuffer.GetErrors(Pushref, context);
			}
		}
		HostControl.ReadToken(Pushref, TPdfTokens.GetString(TPdfToken.CloseArray));
		HeapBuffer.ProcessChange(Pushref);
		return result;
	}
}
