/*
 * Collects the resources that a PDF page uses and writes them out as a resources dictionary.
 * Callers register a named id, or an object of one of six kinds, in any order. Each kind goes into
 * its own list, which stays sorted and holds no duplicates. WarnTest then writes the ResourcesName
 * key, opens a dictionary and hands the named entries and most of the lists to CommandB before it
 * closes the dictionary. Registration must therefore be finished before WarnTest is called.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class CharSerializer
	{
		private readonly TeamsSample QuerySource = new TeamsSample();  

		private readonly List<ContinueType> IsTableEntity = new List<ContinueType>();

		private readonly List<WhitespaceNode> RuntimeCtor = new List<WhitespaceNode>();
		private readonly List<NotAuthorized> Bookmarks = new List<NotAuthorized>();
		private readonly List<OutputCache> Log4jDateBase = new List<OutputCache>();
		private readonly List<XrdElement> GatewayTimeout = new List<XrdElement>();
		private readonly List<Interface> FieldMap = new List<Interface>();

		public void GetLineSpan(string OnFound, CObjectId NullOne) 
		{
			// Stores the id under the given name in the indexed collection that WarnTest later
			// passes to CommandB.BuildCookie.
			QuerySource[OnFound] = NullOne;
		}

		internal void InAnyState(ContinueType ExceptionRef)
		{			
			// With a null comparer, BinarySearch uses Comparer<T>.Default, so the elements'
			// IComparable order applies. A negative result is the complement of the insertion
			// point. For example, adding B to [A, C] returns ~1 and B is inserted at 1. An item
			// that compares equal to an existing one is ignored.
			int idx = IsTableEntity.BinarySearch(0, IsTableEntity.Count, ExceptionRef, null);
			if (idx < 0) IsTableEntity.Insert(~idx, ExceptionRef);
		}

		internal void OnEndClose(WhitespaceNode EventNumber)
		{
			int idx = RuntimeCtor.BinarySearch(0, RuntimeCtor.Count, EventNumber, null);
			if (idx < 0) RuntimeCtor.Insert(~idx, EventNumber);
		}

		internal void EmitOperation(NotAuthorized UserErrorIcon)
		{
			int idx = Bookmarks.BinarySearch(0, Bookmarks.Count, UserErrorIcon, null);
			if (idx < 0) Bookmarks.Insert(~idx, UserErrorIcon);
		}

		internal void TestHexData(OutputCache HttpPort)
		{
			int idx = Log4jDateBase.BinarySearch(0, Log4jDateBase.Count, HttpPort, null);
			if (idx < 0) Log4jDateBase.Insert(~idx, HttpPort);
		}

		internal void RaiseClosed(Interface NumberTwo)
		{	
			int idx = FieldMap.BinarySearch(0, FieldMap.Count, NumberTwo, null);
			if (idx < 0) FieldMap.Insert(~idx, NumberTwo);
		}

		internal void Visual(XrdElement CommitCalled)
		{			
			int idx = GatewayTimeout.BinarySearch(0, GatewayTimeout.Count, CommitCalled, null);
			if (idx < 0) GatewayTimeout.Insert(~idx, CommitCalled);
		}

		internal void WarnTest(OptionType ResetEmailSent, CV_Line_Flags IsInternalCall, ref int Emails)
		{
			HostControl.ReadToken(ResetEmailSent, TPdfTokens.GetString(TPdfToken.ResourcesName));
			HashedSet.ComposeEmail(ResetEmailSent);
			CommandB.BuildCookie(ResetEmailSent, IsInternalCall, QuerySource);
			CommandB.Intersects(ResetEmailSent, IsInternalCall, IsTableEntity);
			// Emails is passed by reference, so any change CommandB.ParseKeyword makes to it
			// reaches the caller.
			CommandB.ParseKeyword(ResetEmailSent, IsInternalCall, RuntimeCtor, Bookmarks, Log4jDateBase, ref Emails);
			CommandB.AccessDenied(ResetEmailSent, IsInternalCall, FieldMap);
			HashedSet.SetFieldProps(ResetEmailSent);	
		}	
	}
}
