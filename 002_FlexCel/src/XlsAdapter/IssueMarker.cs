/*
 * A shape that carries one client object in ImportNothing and keeps itself registered with the
 * RequestMessage helpers. Construction and cloning register the shape through
 * Separator.MakeByRefType. Assigning an object through QuitClicked raises RequestMessage.ZoomOut
 * to the highest id seen and hands the shape to TrueBlock for option-button grouping;
 * CanSetOptions undoes both registrations. DequeueCount gives the object's id, or 0 without an
 * object. GitRepoRoot and ListItemText act only on a Breakpoint; otherwise they give false or 0
 * and ignore writes.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class IssueMarker: SomeEndpoints 
	{
		internal TcpCommand ImportNothing;

	    internal IssueMarker(Variance ValueUser, CssResponse MailService, RegisterModel IsSpecialName, Column Sprites):
			base(ValueUser, MailService, IsSpecialName, Sprites)
		{
			WriteMetadata();
		}

		private void WriteMetadata()
		{
			if (RequestMessage.Separator != null) RequestMessage.Separator.MakeByRefType(this);
		}

		internal IssueMarker(CssResponse HasCoordinates, RegisterModel Suspended, Column TokenResponse)
			: base(new Variance(0, 61457, 0L), HasCoordinates, Suspended, TokenResponse)
		{
			Participants = 0;
			WriteMetadata();
		}

		internal override void CanSetOptions()
		{
			base.CanSetOptions ();
			if (RequestMessage.Separator != null) RequestMessage.Separator.LineNumberTest(this);
			if (RequestMessage.TrueBlock != null) RequestMessage.TrueBlock.EndDelete(this);
		}

		protected override SparkleShare EndPutBlock(int SecretColumn, int CodeString, RegisterModel LengthInMeters, CssResponse KeyToken, ClientMap RequestQueue)
		{
			var result = (IssueMarker)base.EndPutBlock(SecretColumn, CodeString, LengthInMeters, KeyToken, RequestQueue);
			result.WriteMetadata();
			// The clone gets a copy of the object with its id set to 0, so QuitClicked compares
			// ZoomOut against 0 rather than the source's id. Passing true puts the clone on the
			// grouping's second pending list.
			var n = TcpCommand.LogCustomEvent(ImportNothing, RequestQueue);

			n.SerializedData = 0;
			result.QuitClicked(n, true);

			result.ImportNothing.GetStringIndex(ref LengthInMeters.ZoomOut);

			result.AsSubstitute(SecretColumn, CodeString, RequestQueue);
			return result;
		}

		internal override void EnumSignatures(FileActions OldPassword, InstanceProxy VerticalRuler, BookingPlace IsMissing)
		{
			base.EnumSignatures(OldPassword, VerticalRuler, IsMissing);
			// The position is taken after the base data is written, so the difference passed to
			// ParseUri counts only the object's bytes. Those bytes shift the later stream offsets
			// in IsMissing.
			var oldPos = (int)OldPassword.FlyWeight;
			if (ImportNothing != null)
			{
				VerticalRuler = BuildTypes(VerticalRuler);
				ImportNothing.ExplicitType(OldPassword, VerticalRuler);
			}

			IsMissing.ParseUri((int)(OldPassword.FlyWeight - oldPos));
		}

		private InstanceProxy BuildTypes(InstanceProxy WorkersHandler)
		{
			var ipict = ImportNothing as Breakpoint;
			// Only list box objects get the extra properties, which are built from the parent's
			// MvxTypeCache child.
			if (ipict != null && ipict.FieldsToSend == TObjectType.ListBox)
			{
                var btCx = PreviousTool.WriteAclRoles<MvxTypeCache>().DatabaseExists();
				WorkersHandler.FavoriteSites = btCx.BodyDelegate(new FlexCel.Core.InstallHost(1d, 1d, 100, WorkersHandler.QueryFlags));
				WorkersHandler.SecondToFirst = true;
			}
			return WorkersHandler;
		}

		internal override bool GetSoundEx(ref MemberRefProps Touched)
		{
			// Touched is set even when the method returns false.
			Touched = MemberRefProps.WarningLevel;
			return base.CreateAllman() && ImportNothing == null;
		}

        internal override void SimpleTest2(ExcelFile Longitude, ref int InvalidEmail, ref int ArrayLength, ref int PublicKey, BookingPlace NewAction, int LockToken, int Goodbye)
		{
			base.SimpleTest2(Longitude, ref InvalidEmail, ref ArrayLength, ref PublicKey, NewAction, LockToken, Goodbye);
			// The object's size is added to the running total, and PublicKey is set to 236
			// whatever value was passed in.
			if (ImportNothing != null) ArrayLength += (int)ImportNothing.GetVariables(Longitude);
			PublicKey = 236;
		}

		internal override void QuitClicked(TcpCommand ModifierTokens, bool SqlServer)
		{
			ImportNothing = ModifierTokens; 
			
			if (ImportNothing != null)
			{
				// ZoomOut tracks the largest object id seen so far.
				if (ImportNothing.SerializedData > RequestMessage.ZoomOut)
					RequestMessage.ZoomOut = ImportNothing.SerializedData;

				// Only objects whose HandleGrouping gives WarningLevel join the grouping, on the
				// pending list chosen by SqlServer.
				if (RequestMessage.TrueBlock != null && ModifierTokens.HandleGrouping() == MemberRefProps.WarningLevel)
					RequestMessage.TrueBlock.AddSpace(this, SqlServer);
			}
		}

		internal void AsSubstitute(int ArrayItemCount, int AdditionalKeys, ClientMap UpdateMillis)
		{
			ImportNothing?.AddScriptlet(ArrayItemCount, AdditionalKeys, UpdateMillis);
		}

        internal override void PagingStep(TXlsCellRange NextCommandId, int Disallow, int ConferenceName, ClientMap Renderers, bool TotalAmount)
		{
			base.PagingStep(NextCommandId, Disallow, ConferenceName, Renderers, TotalAmount);
			ImportNothing?.OnHelp(NextCommandId, Disallow, ConferenceName, Renderers);
		}

        internal override void LastOrDefault(TXlsCellRange ShowMinimized, int TokenUri, int DynInitHelper, ClientMap ReadEmailIndex)
		{
			base.LastOrDefault(ShowMinimized, TokenUri, DynInitHelper, ReadEmailIndex);
			ImportNothing?.CreateStub(ShowMinimized, TokenUri, DynInitHelper, ReadEmailIndex);
		}

		internal override void NoGrouping(string SomeSource, string CardText)
		{
			base.NoGrouping(SomeSource, CardText);
			ImportNothing?.PutIfAbsent(SomeSource, CardText);
		}

		internal override bool CheckColor()
		{
			// A shape with no object counts as passing.
			return ImportNothing == null || ImportNothing.AsGetAsync();
		}
		
		internal int DequeueCount
		{
			get
			{
				return ImportNothing?.SerializedData ?? 0;
			}
		}
		
		internal bool GitRepoRoot
		{
			get
			{
                // Returns false when the object is not a Breakpoint.
                return ImportNothing is Breakpoint hasAlpha && hasAlpha.GetHttpVerb();
			}
			set
			{
                if (!(ImportNothing is Breakpoint hasAlpha)) return;
				hasAlpha.AddToLookup(value);
			}
		}

		internal int ListItemText
		{
			get
			{
                return !(ImportNothing is Breakpoint hasAlpha) ? 0 : hasAlpha.ReadInt64();
			}
			set
			{
                if (!(ImportNothing is Breakpoint hasAlpha)) return;
                hasAlpha.HandleAsync(value);
			}
		}
	}
}
