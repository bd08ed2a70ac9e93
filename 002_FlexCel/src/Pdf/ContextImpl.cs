/*
 * Writes the descriptor side of a PDF font: a base name with a style suffix, metrics rescaled to
 * 1000 units from NodeStatus, and an optional CIDSet bit stream. ModeKindTest writes the
 * descriptor and registers the same name with Registration. When both of its flags are set, it
 * then calls WriteUInt64. That method streams GetGridFS's bytes and writes their byte count as a
 * following object.
 */
using System;
using FlexCel.Core;
using System.Security.Cryptography;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal abstract class ContextImpl: MimeType
	{
		protected MvxImageCache NodeStatus;
		protected ParentSource Registration;
		protected bool DelAndC1Table;
		protected TUIFontStyle Catalog;

		protected ContextImpl(TUIFont DeltaSinceLast, int BaseString, bool Value3, bool TotalIndexSize, 
			ParentSource IsUnsafe, TUIFontStyle OriginalBar, MethodTreeNode GuidNull)
			:base(DeltaSinceLast, BaseString, TotalIndexSize, GuidNull)
		{
			DelAndC1Table = Value3;
			Registration = IsUnsafe;
			NodeStatus = IsUnsafe.Lexeme;
			Catalog = OriginalBar;
		}

		/// <summary>
		/// Builds a name that starts with '/'. It adds the fixed prefix ABGVAA+ only when both
		/// flags are true, then the source name. A Catalog suffix comes last: Italic and Bold give
		/// the BoldItalic token, Italic alone gives Italic, Bold alone gives Bold, and neither adds
		/// nothing.
		/// </summary>
		protected string SetUpProvider(bool InKeyword, bool ChunksCount)
		{
			string Result = "/";
			if (ChunksCount)
			{
				if (InKeyword)
				{
					Result += "ABGVAA+";
				}
			}

			Result += CommandWrapper.GetCookieData(NodeStatus.NumberOfFiles);

			if ((Catalog & TUIFontStyle.Italic) != 0)
			{
				if ((Catalog & TUIFontStyle.Bold) != 0) Result += PdbLine.CloseInternal(TPdfToken.BoldItalic);
				else Result += PdbLine.CloseInternal(TPdfToken.Italic);
			}
			else if ((Catalog & TUIFontStyle.Bold) != 0) Result += PdbLine.CloseInternal(TPdfToken.Bold);

			return Result;
		}


		/// <summary>
		/// These four overrides rescale a NodeStatus value to 1000 per CanShutdown; with
		/// CanShutdown 2048, a raw 1638 gives about 799.8. The arithmetic is in double, so a zero
		/// CanShutdown gives infinity or NaN, not an exception.
		/// </summary>
		public override double OnExposeEvent()
		{
			return NodeStatus.ColorInLow * 1000.0 / NodeStatus.CanShutdown;
		}

		public override double IsAllUpperCase()
		{
			return NodeStatus.StartCalled * 1000.0 / NodeStatus.CanShutdown;
		}

		public override double TestFetchDBRef()
		{
			return NodeStatus.ExternalUrl * 1000.0 / NodeStatus.CanShutdown;
		}

		public override double ChangeTheme()
		{
			return NodeStatus.UserStackFrame * 1000.0 / NodeStatus.CanShutdown;
		}


		/// <summary>
		/// ListName is the descriptor's object id. LineTotal and BehaviorType are the ids of the
		/// bit stream and its length. CreatedType adds the FontFile2 entry, and ErrorReason adds
		/// the CIDSet, but only together with CreatedType.
		/// </summary>
		protected void ModeKindTest(MethodExpr IsCapped, int ListName, int LineTotal, int BehaviorType, 
			Notify GlobalId, bool CreatedType, bool ErrorReason)
		{
			SeatQuantity.GenericUri(GlobalId, IsCapped, ListName);
			ScopeFixture.WriteChars(IsCapped);

			ScopeFixture.SetProperty(IsCapped, TPdfToken.TypeName, TPdfToken.FontDescriptorName);

			ScopeFixture.NotNullCheck(IsCapped, TPdfToken.FontNameName, SetUpProvider(CreatedType, ErrorReason));
			string Arr = PdbLine.CloseInternal(TPdfToken.OpenArray) + NodeStatus.MinimumItems.DelayNRequests(NodeStatus.CanShutdown) + PdbLine.CloseInternal(TPdfToken.CloseArray);
			ScopeFixture.NotNullCheck(IsCapped, TPdfToken.FontBBoxName, Arr);
			ScopeFixture.EnableShutdown(IsCapped, TPdfToken.FontAscentName, (int)Math.Round(NodeStatus.StartCalled * 1000.0 / NodeStatus.CanShutdown));
			ScopeFixture.EnableShutdown(IsCapped, TPdfToken.FontDescentName, (int)Math.Round(NodeStatus.ExternalUrl * 1000.0 / NodeStatus.CanShutdown));
			ScopeFixture.EnableShutdown(IsCapped, TPdfToken.CapHeightName, (int)Math.Round(NodeStatus.TryBlock * 1000.0 / NodeStatus.CanShutdown));

			ScopeFixture.NotNullCheck(IsCapped, TPdfToken.ItalicAngleName, Attendee.TestRead(NodeStatus.OperationId));
			ScopeFixture.EnableShutdown(IsCapped, TPdfToken.StemVName, 80);

			ScopeFixture.EnableShutdown(IsCapped, TPdfToken.FlagsName, NodeStatus.IsFooBarred);

			if (CreatedType)
			{
				ScopeFixture.NotNullCheck(IsCapped, TPdfToken.FontFile2Name, 
					SeatQuantity.GuessHintType(Registration.ExistsAsync(IsCapped, GlobalId)));
				if (ErrorReason)
				{
					ScopeFixture.NotNullCheck(IsCapped, TPdfToken.CIDSetName, SeatQuantity.GuessHintType(LineTotal));
				}
			}

			ScopeFixture.WrapMessage(IsCapped);
			SeatQuantity.AddReader(IsCapped);

			// Uses the same SetUpProvider arguments as the FontName entry, so the registered name
			// matches the written one.
			Registration.RegisterArea(IsCapped, GlobalId, DelAndC1Table, SetUpProvider(CreatedType, ErrorReason));

			if (CreatedType)
			{
				if (ErrorReason)
				{
					WriteUInt64(IsCapped, GlobalId, LineTotal, BehaviorType);
				}
			}
		}

		public void WriteUInt64(MethodExpr ToPath, Notify DataSource, int EncodeMessage, int Inches)
		{
			byte[] buf = GetGridFS();

			SeatQuantity.GenericUri(DataSource, ToPath, EncodeMessage);
			MvxRequestedBy.Start1(ToPath, Inches, DelAndC1Table);
			// ModuleType is read before and after the write; the difference is the byte count that
			// goes into object Inches.
			long before = ToPath.ModuleType;

			bool wasLocked = ToPath.IsLocked;
			try
			{
				ToPath.IsLocked = DelAndC1Table;
				ToPath.ExecuteHandler(buf);
			}
			finally
			{
				// IsLocked is restored even if the write throws, so the temporary DelAndC1Table
				// setting does not carry over to later objects.
				ToPath.IsLocked = wasLocked;
			}

			long after = ToPath.ModuleType;
			MvxRequestedBy.RemoveAll(ToPath);

			SeatQuantity.AddReader(ToPath);
			SeatQuantity.GenericUri(DataSource, ToPath, Inches);

			QueueMessage.TestAsGuid(ToPath, (after - before).ToString(CultureInfo.InvariantCulture));
			SeatQuantity.AddReader(ToPath);
		}

		/// <summary>
		/// Returns this when NodeStatus has the code. Otherwise it asks fallback level UrlPrefix
		/// and continues at UrlPrefix + 1, and returns null once no fallback exists.
		/// </summary>
		public override MimeType GetJsonWrite(int SetIsSpecified, int UrlPrefix)
		{
			if (NodeStatus.FindTable(SetIsSpecified)) return this;

			MimeType st = ExampleWith(UrlPrefix);
			if (st != null) return st.GetJsonWrite(SetIsSpecified, UrlPrefix + 1);

			return null;
		}

		public abstract Byte[] GetGridFS();
	}
}
