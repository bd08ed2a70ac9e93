/*
 * Holds a formula's tokens in an array and walks them backwards with one cursor. BlockCopyChars
 * puts the cursor one past the last token, and each GetShared step lowers it and returns the token
 * now under it. The evaluation entry points reset the cursor and pop the last token, whose
 * SendPhone call receives this list. Other members peek, remove the current token while
 * renumbering stored indexes, copy the list shallowly or deeply, and compare lists token by token.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Core
{
	internal class SetChannel:IEnumerable
	{
		[ValueBorrower]
		private CountComparer[] ClosesExprs;
		/// <summary>
		/// This is the cursor into ClosesExprs: BlockCopyChars sets it to the token count,
		/// IListContains sets it to -1, and GetShared and SaveMessage move it by one.
		/// </summary>
		private int UseCookies;
		internal int Opportunities;

		internal SetChannel(CountComparer[] TestMember)
		{
			ClosesExprs = TestMember;
		}

		internal void BlockCopyChars()
		{
			UseCookies = ClosesExprs == null? 0: ClosesExprs.Length;
		}

		internal void IListContains()
		{
			UseCookies = -1;
		}

		internal int GetStreamHead()
		{
			return UseCookies;
		}

		internal void SetFontFamily(int IsConditional)
		{
			UseCookies = IsConditional;
		}

		/// <summary>
		/// True when there are no tokens or the cursor is at or before slot 0, so no earlier token
		/// remains to pop.
		/// </summary>
		internal bool TestOfTypeC()
		{
			return (ClosesExprs == null || UseCookies <= 0);
		}

		internal bool ControlCTrap()
		{
			return (ClosesExprs == null || UseCookies >= ClosesExprs.Length - 1);
		}

		[return:Borrower]
		internal CountComparer GetShared()
		{
			// The cursor is decremented before the read: from a count of 3 this returns
			// ClosesExprs[2].
			UseCookies--;
			return ClosesExprs[UseCookies];
		}

		[return:Borrower]
		internal CountComparer CopyDivRem()
		{
			// Works like GetShared but keeps stepping back past RangeSlider tokens, leaving the
			// cursor on the token it returns.
			UseCookies--;
			while (UseCookies >= 0 && ClosesExprs[UseCookies] is RangeSlider) UseCookies--;
			return ClosesExprs[UseCookies];
		}

		[return:Borrower]
		internal CountComparer DeleteClient()
		{
			// Peeks at the nearest earlier non-RangeSlider token without moving the cursor, and
			// returns null when none precedes it.
			int i = UseCookies - 1;
			while (i >= 0 && ClosesExprs[i] is RangeSlider) i--;
			if (i < 0) return null;
			return ClosesExprs[i];
		}

		[return:Borrower]
		internal CountComparer SaveMessage()
		{
			UseCookies++;
			return ClosesExprs[UseCookies];
		}

		internal int TokenNotFound
		{
			get 
			{
				if (ClosesExprs == null) return 0;
				return ClosesExprs.Length;
			}
		}

		internal bool RetryPolicy
		{
			get
			{
				return ClosesExprs == null || ClosesExprs.Length == 0;
			}
		}

		internal void CreateTeam()
		{
			// Only a cursor inside 0..count-1 names a removable token; anything else raises an
			// internal error.
			if (UseCookies < 0 || UseCookies >= TokenNotFound)
			{
				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			CountComparer[] Result = new CountComparer[ClosesExprs.Length - 1];

			// Example with five tokens and cursor 2: slots 4 and 3 land in Result[3] and
			// Result[2], slots 1 and 0 keep their places, and slot 2 is dropped.
			for (int i = ClosesExprs.Length - 1; i > UseCookies; i--)
			{
				Result[i - 1] = ClosesExprs[i];
				// Tokens after the removed one shift down one slot, and any stored index they hold
				// past the removed slot is lowered by one.
				Remove2(ClosesExprs[i], UseCookies);
			}

			for (int i = UseCookies - 1; i >= 0; i--)
			{
				Result[i] = ClosesExprs[i];
				// Earlier tokens keep their slots but may still store indexes past the removed
				// one, so they are renumbered too.
				Remove2(Result[i], UseCookies);
			}

			ClosesExprs = Result;
		}

		public static void Remove2(CountComparer LoginLabel, int Pooled)
		{
			// Only stored indexes strictly greater than the removed slot drop by one. With Pooled
			// 2, a stored 4 becomes 3 while a stored 2 stays. Other token types are left
			// unchanged.
			if (LoginLabel is AuthController r)
			{
				if (r.UserDefined > Pooled) r.UserDefined -= 1;
				return;
			}
			if (LoginLabel is GetResult a)
			{
				for (int i = 0; i < a.TrueTypeFont.Length; i++)
				{
					if (a.TrueTypeFont[i] > Pooled) a.TrueTypeFont[i] -= 1;
				}
				return;
			}
			if (LoginLabel is MethodTreeNode ct && ct.LineSeparator > Pooled) ct.LineSeparator -= 1;
		}

		internal void CreateSet()
		{
			UseCookies--;
		}

		internal void FieldTests(int RecurMismatch)
		{
			UseCookies = RecurMismatch;
		}

		internal object TestBinaryRead(Selector FalseStatement, SQLiteCommand SocketTimeout, SimpleObject Passives)
		{
			BlockCopyChars();
			return FullLine(FalseStatement, SocketTimeout, Passives);
		}

		internal object Setter(Selector ExitFlag, BecomeMaster IsEndOfStream, SQLiteCommand UseRegexText, SimpleObject ContextFactory)
		{
			BlockCopyChars();
			return TypeToString(ExitFlag, IsEndOfStream, UseRegexText, ContextFactory);
		}

		internal object PersistReload(Selector OnlyFor, SQLiteCommand IsExecuting, SimpleObject SpaRoom7)
		{
			BlockCopyChars();
			return FileDelete(OnlyFor, IsExecuting, SpaRoom7);
		}

		internal object FullLine(Selector AcceptTypes, SQLiteCommand Redirect, SimpleObject MaxStackSize)
		{
			// The selector's flags choose which BecomeMaster value the top token is evaluated
			// with.
			if (AcceptTypes.EventAction || AcceptTypes.Inside > 0)
			{
				return TypeToString(AcceptTypes, CryptoKey.String1, Redirect, MaxStackSize);
			}
			return TypeToString(AcceptTypes, QueueStats.FinallyScope, Redirect, MaxStackSize);
		}

		internal object TypeToString(Selector OldPassword, BecomeMaster Upsert, SQLiteCommand TimeType, SimpleObject SourceCount)
		{
			// A null BecomeMaster falls back to FullLine, which picks one from the selector.
			if (Upsert == null) return FullLine(OldPassword, TimeType, SourceCount);
			try
			{
				// When no token is left under the cursor, the result is #N/A instead of an
				// out-of-range read.
				if (UseCookies <= 0) return TFlxFormulaErrorValue.ErrNA;
				object Result = GetShared().SendPhone(this, OldPassword, Upsert, TimeType, SourceCount);
				double d;
				if (FlxUtils.IsValType<double>(Result, out d))
				{
					// Non-finite numeric results become #NUM!, so NaN or infinity is never
					// returned as a plain number.
					if (double.IsNaN(d) || double.IsInfinity(d)) return TFlxFormulaErrorValue.ErrNum;
				}
				return Result;
			}
			catch (FlexCelException)
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
			catch (FormatException)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			catch (OverflowException)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
			catch (ArithmeticException)
			{
				return TFlxFormulaErrorValue.ErrValue;
			}
			catch (ArgumentOutOfRangeException)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
			catch (ArgumentException)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
		}

		internal object FileDelete(Selector AreaUrl, SQLiteCommand InputStream, SimpleObject LuisServices)
		{
			if (UseCookies <= 0) return TFlxFormulaErrorValue.ErrNA;
			return GetShared().PassThruArray(this, AreaUrl, InputStream, LuisServices);
		}

		internal bool CloseInput()
		{
			if (UseCookies <= 0) return false;
			return GetShared().GetUrlHelper(this);
		}

		internal SetChannel CodeAsync()
		{
			// This is a shallow copy: the new list shares the token array and has its own cursor,
			// starting at 0.
			return new SetChannel(ClosesExprs);
		}

		internal SetChannel ObjectParse()
		{
			if (ClosesExprs == null) return new SetChannel(ClosesExprs);
			CountComparer[] Result = new CountComparer[ClosesExprs.Length];
			for (int i = 0; i < Result.Length; i++)
			{
				// This is a deep copy: each token is duplicated through EmitOperation.
				Result[i] = ClosesExprs[i].EmitOperation();
			}
			return new SetChannel(Result);
		}

		internal bool BeginExecute(SetChannel SubMissing)
		{
			if (SubMissing == null) return false;
			if (SubMissing.TokenNotFound != TokenNotFound) return false;
			for (int i = TokenNotFound - 1; i >= 0; i--)
			{
				// Identical references skip the token-level WriteUInt64 comparison; lists of
				// different length were already rejected above.
				if (ReferenceEquals(ClosesExprs[i], SubMissing.ClosesExprs[i])) continue;
				if (!ClosesExprs[i].WriteUInt64(SubMissing.ClosesExprs[i])) return false;
			}

			return true;
		}

		internal void InitCompleted(int AllowDropOrder, int HasTypes, StackSlot LineTerminator)
		{
			// The token under the cursor must be an OrderSeats, or the cast throws. It is replaced
			// by whatever HasAssembly returns, whereas OpenMaster changes the token in place.
			ClosesExprs[UseCookies] = ((OrderSeats)ClosesExprs[UseCookies]).HasAssembly(AllowDropOrder, HasTypes, LineTerminator);
		}

		internal void OpenMaster(int ListingContext, int DateRangeType, StackSlot SomeProperty)
		{
			((OrderSeats)ClosesExprs[UseCookies]).LoadAssemblies(ListingContext, DateRangeType, SomeProperty);
		}

		internal CountComparer LocateOrder(int GotDefault)
		{
			return ClosesExprs[GotDefault];
		}

		#region IEnumerable Members
        IEnumerator IEnumerable.GetEnumerator()
		{
			return ClosesExprs.GetEnumerator();
		}

		#endregion

		public void ToInt32()
		{
			ClosesExprs[UseCookies] = new CloudsData(ProxyDetector.MvxBindTag, 0, 0, false, false);
		}

		

		internal void DoEmit()
		{
			if (!this.CloseInput()) FlxMessages.ThrowException(FlxErr.ErrFormulaInvalid, "");
		}

		internal void IsLink(string ItemConverter, string TargetIdentity)
		{
			foreach (CountComparer c in ClosesExprs)
			{
				c.JsonOnly(ItemConverter, TargetIdentity);
			}
		}

		internal bool GetAllServers()
		{
			// True only for a list of exactly one token that is an XmlCodec.
			if (ClosesExprs.Length != 1) return false;
			if (!(ClosesExprs[0] is XmlCodec)) return false;
			return true;
		}
	}

}
