/*
 * Find-or-add tables that turn references into stable list indexes. TokenHelpers returns the index
 * of the first QiskitExecutor matching a number pair (ThrowFrozen) or three names (DependsOn),
 * appending a ManualMapper or StubAdapter when none matches. WindowsNewLine wraps ExtensionBase
 * entries with accessors that return false or an empty string for out-of-range indexes.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class TokenHelpers : List<QiskitExecutor>
	{
		/// <summary>
		/// Linear search; because entries are only appended, an index once returned keeps pointing
		/// at the same entry. StubAdapter entries never match here.
		/// </summary>
		internal int ThrowFrozen(int FPerson, int Fissad)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].IsDefined(FPerson, Fissad))
					return (i);
			}
			Add(new ManualMapper(FPerson, Fissad));
			return Count - 1;
		}

		/// <summary>
		/// Repeated names reuse the first matching entry, and a new entry's index is Count − 1
		/// right after Add.
		/// </summary>
		internal int DependsOn(string Ftable, string Fdatabase, string Fschema)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].TestBlueInfo(Ftable, Fdatabase, Fschema))
					return (i);
			}
			Add(new StubAdapter(Ftable, Fdatabase, Fschema));
			return Count - 1;
		}
	}

	internal abstract class QiskitExecutor
	{
		internal abstract bool IsDefined(int FPerson, int Fissad);
		internal abstract bool TestBlueInfo(string Ftable, string Fdatabase, string Fschema);
		internal abstract Int32 RunAnimateShow(Int32 iCount, UnixNewLine _books);
	}

	internal class StubAdapter : QiskitExecutor
	{
		internal string TmpComment;
		internal string CancelDelegate;
		internal string IlKeywords;
		internal StubAdapter(string Ftable, string Fdatabase, string Fschema)
		{
			this.TmpComment = Ftable;
			this.CancelDelegate = Fdatabase;
			this.IlKeywords = Fschema;
		}

		internal override bool IsDefined(Int32 i, Int32 ik)
		{
			return false;
		}

		/// <summary>
		/// Matches only when all three names are equal under ordinal, case-insensitive comparison.
		/// </summary>
		internal override bool TestBlueInfo(string Ftable, string Fdatabase, string Fschema)
		{
			return (String.Equals(this.TmpComment, Ftable, StringComparison.OrdinalIgnoreCase) 
				&& String.Equals(this.CancelDelegate, Fdatabase, StringComparison.OrdinalIgnoreCase)
				&& String.Equals(this.IlKeywords, Fschema, StringComparison.OrdinalIgnoreCase));
		}

		internal override Int32 RunAnimateShow(Int32 iCount, UnixNewLine _books)
		{
			return _books.TryReadBoolean(this.TmpComment, this.CancelDelegate, this.IlKeywords);
		}
	}

	internal class WindowsNewLine : List<ExtensionBase>
	{
		/// <summary>
		/// Valid ids run from 0 to Count − 1, and anything else, including −1, makes the accessors
		/// return their fallback.
		/// </summary>
		private bool Optionals(int Id)
		{
			return Id >= 0 && Id < Count;
		}


		internal bool GetStructField(int WrongOrder)
		{
			if (!Optionals(WrongOrder)) return false;
			return this[WrongOrder].Rebalance();
		}
		
		internal bool AddRule(int sScript)
		{
			if (!Optionals(sScript)) return false;
			return this[sScript].GenerateSlug();
		}

		internal string MatchAny(int FContext)
		{
			if (!Optionals(FContext)) return "";
			return this[FContext].ParseMain();
		}

		internal string Without(int FType)
		{
			if (!Optionals(FType)) return "";
			return this[FType].VisualMode3();
		}
	}
}
