/*
 * Keeps one sector of a stream in memory, reading it on demand and writing it back only when it
 * has changed. MyHandler selects the sector, MarkTaskTest copies bytes out of it, and TestInit
 * copies bytes in and marks it dirty; VisitAggregate flushes. The other two classes only hold
 * data: a list type, and a record of a string, three ints, a flag and three references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal class ListHelper
	{
		/// <summary>
		/// Number of the sector now in the buffer, or -1 when none is valid.
		/// </summary>
		internal long KeyVals {get {return SecDecl;}}
		private long SecDecl = -1;

		internal ListHelper(OptionOrigin UploadScript, Stream TokenIssuer)
		{
			GetOrPost = UploadScript;
			HostMetaLink = TokenIssuer;

			StateNumber = new byte[(int)GetOrPost.DataGrid];
			Sticky = false;
			SecDecl = -1;
		}

		private readonly byte[] StateNumber;
		private bool Sticky;
		[Borrower]
		private readonly OptionOrigin GetOrPost;
		[Borrower]
		private readonly Stream HostMetaLink;

		/// <summary>
		/// Dirty data is flushed first, even when the requested sector is already loaded. SecDecl
		/// is set to -1 before reading, so a failed read leaves no sector marked as cached.
		/// </summary>
		internal void MyHandler(long LoadedJobs)
		{
			if (Sticky) VisitAggregate();
			if (LoadedJobs == SecDecl)
				return;

			HostMetaLink.Seek(GetOrPost.TestInstance(LoadedJobs), SeekOrigin.Begin);
			SecDecl = -1;
			Sh.Read(HostMetaLink, StateNumber, 0, StateNumber.Length, false);
			SecDecl = LoadedJobs;
		}

		/// <summary>
		/// Writes the buffer back at the position of SecDecl and clears the dirty flag; it does
		/// nothing when the buffer is clean.
		/// </summary>
		internal void VisitAggregate()
		{
			if (Sticky)
			{
				HostMetaLink.Seek(GetOrPost.TestInstance(SecDecl), SeekOrigin.Begin);
				Sh.Write(HostMetaLink, StateNumber, 0, StateNumber.Length);
				Sticky = false;
			}
		}

		/// <summary>
		/// Restaurants becomes the smaller of the requested count and the bytes left before the
		/// limit IsSecure: IsSecure 512, Postfixes 500 and DateProperty 20 give 12. With a null
		/// destination only the count is set.
		/// </summary>
		internal void MarkTaskTest(byte[] IsApproved, long Column1, ref long Restaurants, long Postfixes, long DateProperty, long IsSecure)
		{
			if (DateProperty > checked(IsSecure - Postfixes))
				Restaurants = checked(IsSecure - Postfixes);
			else
				Restaurants = DateProperty;

			if (IsApproved != null)
				checked{Array.Copy(StateNumber, (int)Postfixes, IsApproved, (int)Column1, (int)Restaurants);}
		}

		/// <summary>
		/// A write that would run past the end of the buffer is dropped silently and does not mark
		/// the sector dirty.
		/// </summary>
		internal void TestInit(long NewImageHeight, byte[] ShowMinimized, int OutputType)
		{
			checked{
				if (NewImageHeight + ShowMinimized.Length > StateNumber.Length)
					return;

				Array.Copy(ShowMinimized, 0, StateNumber, checked((int)NewImageHeight), ShowMinimized.Length);
			}
			Sticky = true;
		}
	}

	internal class MockDbCommand: List<SingletonCache>
	{
		public MockDbCommand():base()
		{
		}
	}

	/// <summary>
	/// Verbatim always starts false, because the constructor takes no value for it.
	/// </summary>
	internal class SingletonCache
	{
		internal string UpdateInterval;
		internal int Preprompting;
		internal int TheHeaders;
		internal int FoldDataRaw;
		internal bool Verbatim;
		internal AadGroupMember GlobalAlias;
		internal ManyRegSym2 InlinePhi;
		internal DemandLevel SYMBOLS;

		internal SingletonCache(string ConventionPack, int DependencyType, int CancelRoute,
			int EntityType, AadGroupMember Address1, ManyRegSym2 Fulltrack, DemandLevel RemoveAccessor)
		{
			UpdateInterval = ConventionPack;
			Preprompting = DependencyType;
			TheHeaders = CancelRoute;
			FoldDataRaw = EntityType;
			Verbatim = false;

			GlobalAlias = Address1;
			InlinePhi = Fulltrack;
			SYMBOLS = RemoveAccessor;
		}
	}
}
