/*
 * Gathers entries for one owner and turns them into tag entries through an IPdfPageTagger.
 * WriteMeta counts calls per offset of InStandbyMode from the first value seen and requires
 * consecutive ProxyUrl ids, while CloseClick queues further items. AddAfterSelf must run after
 * both: it reserves object ids, tags the counted entries and the queued items, and gives Folder
 * the id range of the queued ones as a StateMachine.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf;

internal class Command1
{
	private readonly List<MainWindow> PortStart = new List<MainWindow>();

	private int HashHandle;

	private readonly List<int> LiteralContent = new List<int>();

	/// <summary>
	/// Advapi32 and FoundIssues stay -1 until the first WriteMeta call sets the base value and the
	/// first id.
	/// </summary>
	private int Advapi32 = -1;

	private int FoundIssues = -1;

	internal void CloseClick(int HasImage, string Locality, ValSeq TitleCaps)
	{
		PortStart.Add(new MainWindow(HasImage, Locality, TitleCaps));
	}

	internal void WriteMeta(int InStandbyMode, int SeatInfo, int ProxyUrl)
	{
		if (HashHandle == 0)
		{
			FoundIssues = ProxyUrl;
			Advapi32 = InStandbyMode;
		}
		else
		{
			// Later calls need ProxyUrl to be the next consecutive id and InStandbyMode not below
			// the first value; e.g. after a first call (5, _, 10), the call (6, _, 11) is accepted
			// but (6, _, 13) raises an internal error.
			if (FoundIssues + HashHandle != ProxyUrl)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			if (InStandbyMode < Advapi32)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
		}
		HashHandle++;
		// The count list grows with zeros up to the offset; e.g. values 5, 5, 7 give base 5 and
		// counts [2, 0, 1].
		for (int num = LiteralContent.Count; num <= InStandbyMode - Advapi32; num++)
		{
			LiteralContent.Add(0);
		}
		LiteralContent[InStandbyMode - Advapi32]++;
	}

	internal void AddAfterSelf(ConsumerInfo Folder, IPdfPageTagger AXFormats)
	{
		if (Folder.Subdomain)
		{
			int objectIds = AXFormats.GetObjectIds(HashHandle);
			int num = 0;
			for (int i = 0; i < LiteralContent.Count; i++)
			{
				Folder.CreateBehavior(objectIds + num, Advapi32 + i, LiteralContent[i]);
				for (int j = 0; j < LiteralContent[i]; j++)
				{
					// Each entry takes the next reserved object id and the id FoundIssues + num,
					// so num steps through both ranges together.
					AXFormats.AddContentTag(objectIds + num, Folder.TestFrozenCopy() + Advapi32 - 1 + i, FoundIssues + num, "TD", null);
					num++;
				}
			}
		}
		int objectIds2 = AXFormats.GetObjectIds(PortStart.Count);
		for (int k = 0; k < PortStart.Count; k++)
		{
			AXFormats.AddContentTag(objectIds2 + k, Folder.REMOVE, PortStart[k].ParentModels, PortStart[k].IsStaticCall, PortStart[k].Undostack);
		}
		Folder.GetAccountById(new StateMachine(objectIds2, PortStart.Count));
	}
}
