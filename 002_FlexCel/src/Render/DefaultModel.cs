/*
 * Mirrors drawing coordinates inside the BindingParser rectangle before passing each drawing call
 * on to RawContent. Each IndexerSpec governs one axis: ContextEntries true means horizontal and
 * false means vertical, and OtherEntries decides whether that axis is actually mirrored. Every
 * drawing method takes two specs, and each axis is resolved by the first spec that matches it.
 * Callers pass positions in unmirrored coordinates, and this class reflects them around the
 * rectangle's centre.
 */
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Render
{
	internal sealed class DefaultModel
	{
		internal HttpRoute RawContent;
		internal TUIRectangle BindingParser;
		internal TUIRectangle LineEnd;

		internal DefaultModel(HttpRoute PrevSibling, TUIRectangle IsCustom, TUIRectangle TestValue)
		{
			RawContent = PrevSibling;
			BindingParser = IsCustom;
			LineEnd = TestValue;
		}

		internal TUISize AsBlock(string OriginalXri, TUIFont IsCancelled)
		{
			return RawContent.EvalException(OriginalXri, IsCancelled);
		}

		/// <summary>
		/// Handles the horizontal axis when the spec is non-null and has ContextEntries. It mirrors
		/// only if OtherEntries is also set. For example, with Left=10, Right=110, x=20 and width
		/// 30, x becomes 70, so the span 20..50 lands on 70..100. A matching spec returns true even
		/// when it does not mirror.
		/// </summary>
		internal bool FindHomeChain(IndexerSpec ComboBox, ref double KeysPerIndex, double DefaultVisible)
		{
			if (ComboBox != null && ComboBox.ContextEntries)
			{
				if (ComboBox.OtherEntries)
				{
					KeysPerIndex = BindingParser.Left + BindingParser.Right - KeysPerIndex - DefaultVisible;
				}
				return true;
			}

			return false;
		}

		internal double WriteSection(IndexerSpec IsInDesignTime, IndexerSpec IsolationLevel, double DetailTable, double ElementMethod)
		{
			// The second spec is consulted only when the first one does not claim the horizontal
			// axis. A first spec that claims it without mirroring therefore blocks the second
			// spec. A null spec never claims the axis.
			if (!FindHomeChain(IsInDesignTime, ref DetailTable, ElementMethod)) FindHomeChain(IsolationLevel, ref DetailTable, ElementMethod);
			return DetailTable;
		}

		internal bool LocatePosRange(IndexerSpec IsPartialOnly, ref double OAuthTokens, double LayoutNames)
		{
			// This is the vertical counterpart: it claims the axis only when ContextEntries is
			// false, and it reflects around Top+Bottom.
			if (IsPartialOnly != null && !IsPartialOnly.ContextEntries)
			{
				if (IsPartialOnly.OtherEntries)
				{
					OAuthTokens = BindingParser.Top + BindingParser.Bottom - OAuthTokens - LayoutNames;
				}
				return true;
			}

			return false;
		}

		internal double BuildCommit(IndexerSpec Whatever, IndexerSpec HasEndTag, double Install, double ItemsInflight)
		{
			if (!LocatePosRange(Whatever, ref Install, ItemsInflight))
				LocatePosRange(HasEndTag, ref Install, ItemsInflight);
			return Install;
		}

		internal void CreateTable(IndexerSpec CacheHits, IndexerSpec ButtonToolTip, ref TUIRectangle AliasToken)
		{
			// Left and Top are read before X and Y are written, and the width and height stay
			// unchanged.
			AliasToken.X = WriteSection(CacheHits, ButtonToolTip, AliasToken.Left, AliasToken.Width);
			AliasToken.Y = BuildCommit(CacheHits, ButtonToolTip, AliasToken.Top, AliasToken.Height);
		}

		internal void GetPoints6(IndexerSpec Brightness, IndexerSpec KeysAsStrings, ref TUIRectangle FlushTimeout, ref double[] PublicAccess, ref double[] IndexValue, UIntLiteral MotionUtil, double FidOrder, double BsonType)
		{

			// The old Y is kept so the other vertical values can be shifted by the same offset
			// instead of being mirrored themselves.
			double OldY = FlushTimeout.Y;
			FlushTimeout.Y = BuildCommit(Brightness, KeysAsStrings, FlushTimeout.Y, FlushTimeout.Height);

			// Each value in IndexValue moves by the delta of the rectangle's Y. For example, if Y
			// goes from 5 to 40, each entry gains 35.
			for (int i = 0; i < IndexValue.Length; i++)
			{
				IndexValue[i] += FlushTimeout.Y - OldY;
			}

			// Each horizontal position is mirrored using its own width, which is derived from the
			// MotionUtil entry at the same index. MotionUtil must therefore cover every index of
			// PublicAccess.
			for (int i = 0; i < PublicAccess.Length; i++)
			{
				PublicAccess[i] = WriteSection(Brightness, KeysAsStrings, PublicAccess[i], MotionUtil[i].VboxInputSpin * BsonType - MotionUtil[i].FlagStatic * FidOrder);
			}

			FlushTimeout.X = WriteSection(Brightness, KeysAsStrings, FlushTimeout.X, FlushTimeout.Width);
		}

		internal void SetScriptState(IndexerSpec BindingContext, IndexerSpec UniqueID, TUIBrush MarkerBrush, TUIRectangle HttpOnly)
		{
			RawContent.AllChars2(MarkerBrush, WriteSection(BindingContext, UniqueID, HttpOnly.Left, HttpOnly.Width), BuildCommit(BindingContext, UniqueID, HttpOnly.Top, HttpOnly.Height), HttpOnly.Width, HttpOnly.Height);
		}

		internal void Invariants(IndexerSpec TryEnd, IndexerSpec AppDomains, TUIBrush MetaWriteRole, double AllMemberMaps, double ZoomComboBox, double DefaultLabel, double LastExpr)
		{
			RawContent.AllChars2(MetaWriteRole, WriteSection(TryEnd, AppDomains, AllMemberMaps, DefaultLabel), BuildCommit(TryEnd, AppDomains, ZoomComboBox, LastExpr), DefaultLabel, LastExpr);
		}

		internal void JTokenWriter(IndexerSpec PopReceipt, IndexerSpec Exterior, TUIPen TextContent, TUIBrush Siblings, double IsSorted, double AcceptEncoding, double NullableDouble, double IsInProgress)
		{
			RawContent.PrintToken(TextContent, Siblings, WriteSection(PopReceipt, Exterior, IsSorted, NullableDouble), BuildCommit(PopReceipt, Exterior, AcceptEncoding, IsInProgress), NullableDouble, IsInProgress);
		}

		internal void IsUriAllowable(IndexerSpec Clustered, IndexerSpec QuotedValue, TUIImage NamespaceURI, double MetadataType, double PlaParent, double MethodDefSig, double ForceLogLevel)
		{
			// A null image draws nothing.
			if (NamespaceURI == null) return;
			// The source rectangle is always the whole image, and only the destination rectangle
			// is mirrored.
			RawContent.TryRequireSsl(NamespaceURI, new TUIRectangle(WriteSection(Clustered, QuotedValue, MetadataType, MethodDefSig), BuildCommit(Clustered, QuotedValue, PlaParent, ForceLogLevel), MethodDefSig, ForceLogLevel), new TUIRectangle(0, 0, NamespaceURI.Width, NamespaceURI.Height), -1L, 0, 0x10000, 0, TUIColor.Empty, null);
		}

		internal void Percent1(IndexerSpec IsAutoInc, IndexerSpec IsMainAssembly, TUIPen Params, double Folders, double RawValue, double RecentData, double ParentProperty)
		{
			// Both endpoints use zero width, so each point is reflected on its own and the line's
			// direction reverses when mirrored.
			RawContent.Unicode(Params, WriteSection(IsAutoInc, IsMainAssembly, Folders, 0), BuildCommit(IsAutoInc, IsMainAssembly, RawValue, 0), WriteSection(IsAutoInc, IsMainAssembly, RecentData, 0), BuildCommit(IsAutoInc, IsMainAssembly, ParentProperty, 0));
		}

		internal void TestPush(IndexerSpec FalseBool, IndexerSpec Opened, string RawBytes, TUIFont AsBsonSymbol, TUIBrush AssertMessage, double SmtpServer, double InputCount, double PrivateData, double DataTokens)
		{
			// A negated height means a mirrored y becomes Top+Bottom-y+DataTokens. For example,
			// with Top=0, Bottom=100, y=30 and DataTokens=12, y becomes 82.
			RawContent.CanConvertFrom(RawBytes, AsBsonSymbol, AssertMessage, WriteSection(FalseBool, Opened, SmtpServer, PrivateData), BuildCommit(FalseBool, Opened, InputCount, -DataTokens), TFlxReadingOrder.Context);
		}

		internal void EndReply(IndexerSpec IsNegative, IndexerSpec DbPath, TUIPen OpeningBracket, TUIBrush KeepDragging, TPointF[] OpenWindows)
		{
			// The caller's array is passed through unchanged when neither spec mirrors. Otherwise
			// a mirrored copy is made, so the input array itself is never modified.
			TPointF[] Flips = OpenWindows;
			// This condition checks only OtherEntries, so a spec that mirrors either axis triggers
			// the copy, even if the other axis stays unchanged.
			if ((IsNegative != null && IsNegative.OtherEntries) || (DbPath != null && DbPath.OtherEntries))
			{
				Flips = new TPointF[OpenWindows.Length];
				for (int i = 0; i < OpenWindows.Length; i++)
				{
					Flips[i] = new TPointF(WriteSection(IsNegative, DbPath, OpenWindows[i].X, 0), BuildCommit(IsNegative, DbPath, OpenWindows[i].Y, 0));
				}
			}

			RawContent.LineDown(OpeningBracket, KeepDragging, Flips);
		}

		internal void LogicalAnd(IndexerSpec ShouldReset, IndexerSpec ListStore, TUIPen InternalId, TUIBrush ReleaseNotes, TPointF[] IsModified)
		{
			// This uses the same copy-on-mirror rule as EndReply, and it forwards the points to a
			// different drawing call on RawContent.
			TPointF[] Flips = IsModified;
			if ((ShouldReset != null && ShouldReset.OtherEntries) || (ListStore != null && ListStore.OtherEntries))
			{
				Flips = new TPointF[IsModified.Length];
				for (int i = 0; i < IsModified.Length; i++)
				{
					Flips[i] = new TPointF(WriteSection(ShouldReset, ListStore, IsModified[i].X, 0), BuildCommit(ShouldReset, ListStore, IsModified[i].Y, 0));
				}
			}

			RawContent.DoesFileExist(InternalId, ReleaseNotes, Flips);
		}

		internal void LoadDbiStream(IndexerSpec RequestLimit, IndexerSpec RemovePrefix, TUIPen Descriptor, TPointF[] ArrayRank)
		{
			// This uses the same copy-on-mirror rule, but takes a pen only and no brush.
			TPointF[] Flips = ArrayRank;
			if ((RequestLimit != null && RequestLimit.OtherEntries) || (RemovePrefix != null && RemovePrefix.OtherEntries))
			{
				Flips = new TPointF[ArrayRank.Length];
				for (int i = 0; i < ArrayRank.Length; i++)
				{
					Flips[i] = new TPointF(WriteSection(RequestLimit, RemovePrefix, ArrayRank[i].X, 0), BuildCommit(RequestLimit, RemovePrefix, ArrayRank[i].Y, 0));
				}
			}

			RawContent.MakeLookupKey(Descriptor, Flips);
		}
	}
}
