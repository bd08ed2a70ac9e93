/*
 * Base writer for StructElem objects that share one token writer, one object-id source and one
 * tree root. MakeVisible opens the object and writes the type and the parent. It writes the
 * structure type as a name and writes Alt only when it is non-empty. It then runs the callback for
 * kind-specific entries before closing the dictionary and saving the object. AddStructTag uses the
 * callback to write the element's children.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
namespace FlexCel.Pdf
{
	#region FakeOutputNode
	internal class FakeOutputNode
	{
		[Borrower] protected ReadOnlySet OnceOnly;
		[Borrower] protected Int32JsonToken CompensateId;
		[Borrower] protected FakeModel LastdayOfWeek;

		protected FakeOutputNode(Int32JsonToken VimData, ReadOnlySet InternalTcpIp, FakeModel RunCommandFunc)
		{
			CompensateId = VimData;
			OnceOnly = InternalTcpIp;
			LastdayOfWeek = RunCommandFunc;
		}

		protected void MakeVisible(int NodeType, int FormattingType, string NeedDetail, string ShowPrevious, Action OnOverflow)
		{
			// A non-positive parent marks a top-level element. It is registered with the root, and
			// the root's id becomes its P.
			if (FormattingType <= 0) LastdayOfWeek.AcceptJson(NodeType);

			CaptureProxy.IanaToWindows(OnceOnly, CompensateId, NodeType);

			TypePair.GetMethodProps(CompensateId);
			TypePair.DoFind(CompensateId, TPdfToken.TypeName, TPdfToken.StructElemName);
			int nt = FormattingType <= 0 ? LastdayOfWeek.TraceMessage(OnceOnly) : FormattingType;

			TypePair.GetModuleList(CompensateId, TPdfToken.PName, CaptureProxy.OnDeleteLine(nt));
			TypePair.GetModuleList(CompensateId, TPdfToken.SName, "/" + NeedDetail);
			if (!string.IsNullOrEmpty(ShowPrevious)) TypePair.OnRowDeleting(CompensateId, TPdfToken.AltName, ShowPrevious);

			// The callback runs while the dictionary is still open, so it may only write entries.
			OnOverflow();

			TypePair.SetMaxScan(CompensateId);
			CaptureProxy.TestSave(CompensateId);
		}

		/// <summary>
		/// Reserves AutoSelect consecutive ids and returns the first, as the callers in Contact use
		/// it.
		/// </summary>
		public int GetObjectIds(int AutoSelect)
		{
			return OnceOnly.IsArray(AutoSelect);
		}
        
		public void AddStructTag(int Interceptor, int NotFor, IEnumerable<int> ServerVersion, string Surname, string SpriteList)
		{
            MakeVisible(Interceptor, NotFor, Surname, SpriteList, delegate
            {
                FakeModel.InsertNonce(CompensateId, ServerVersion);
            });
        }
	}
	#endregion
}
