/*
 * Resolves a Guid to record holders. Guid.Empty maps to this instance's own BlockComment or
 * TryCast.TokenScope, and any other id is looked up through InvertedList.AddRectangle, which gives
 * null when the lookup fails.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract partial class MetadataSystem
	{
		internal MvxFileStore EnterBusy(Guid Nester)
		{
			if (Nester.Equals(Guid.Empty)) return BlockComment;

			ResolveOptions ret;
            if (!this.InvertedList.AddRectangle(Nester, out ret)) return null;
            return ret.DelegateTypes;
		}

		internal MemberRefTable GetObjectType(Guid QueryResult)
		{
			if (QueryResult.Equals(Guid.Empty)) return TryCast.TokenScope;

			ResolveOptions ret;
            if (!this.InvertedList.AddRectangle(QueryResult, out ret)) return null;
            return ret.AtLineStart;
		}

		internal void ForAttributes()
		{
			this.BlockComment.OldGossip.AlignMargins = true;
			this.BlockComment.RefOutMask.CouldBeJson();
		}
	}
}
