/*
 * Pipeline record that may own one attached GacInterop in LineDown and forwards most operations to
 * it after running the base behaviour. It registers with PopupDefault.LicenseLines on construction
 * and when copied, and SetAlignment unregisters it from LicenseLines and Portable. RewriteOutput
 * stores the attachment and raises PopupDefault.BeginNodeDict to at least its IsSecondary. When
 * LineDown is a BlockStatement, the last properties expose its state; otherwise reads return zero
 * or false and writes are ignored.
 */
using FlexCel.Core;
using System.Data.Common;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;

namespace FlexCel.XlsAdapter
{
	internal class CV_LABEL_TYPE: ScriptPipeline
	{
		#region Variables
		internal GacInterop LineDown;
		#endregion

		#region Lifetime
		internal CV_LABEL_TYPE(RopeTextReader SelectMenuHandle, GlowData OldLastPage, MongoMessage OrgSuffix, LinearClamped CrtNum): 
			base(SelectMenuHandle, OldLastPage, OrgSuffix, CrtNum)
		{
			EmitAssign();
		}

		/// <summary>
		/// Registers this record with LicenseLines when one exists; constructors and Interrupt all
		/// call it.
		/// </summary>
		private void EmitAssign()
		{
			if (PopupDefault.LicenseLines != null)
				PopupDefault.LicenseLines.HIWORD(this);		
		}

		/// <summary>
		/// Builds its own RopeTextReader from fixed arguments and sets ProtectThunk to 0 before
		/// registering.
		/// </summary>
		internal CV_LABEL_TYPE(GlowData ParentOfVisibleOnly, MongoMessage HasMoreResults, LinearClamped ReferenceTable):
			base(new RopeTextReader(0, 61457, 0), ParentOfVisibleOnly, HasMoreResults, ReferenceTable)
		{
			ProtectThunk = 0;
			EmitAssign();
		}

		internal override void SetAlignment()
		{
			base.SetAlignment ();
			if (PopupDefault.LicenseLines != null)
				PopupDefault.LicenseLines.ConvertLambda(this);
			if (PopupDefault.Portable != null)
				PopupDefault.Portable.SetMemberName(this);

		}

		/// <summary>
		/// The attachment is copied through InvokeCallback, and the copy's IsSecondary is reset to
		/// 0 before RewriteOutput. AddHint then updates the BeginNodeDict of DmpName by reference,
		/// and ForSourceType passes the two offsets on to the new attachment.
		/// </summary>
		protected override MvxBindingMode Interrupt(int VarPosStartRow, int UDID, MongoMessage DmpName, GlowData Stub, CreateBug GUIDCreateString)
		{
			CV_LABEL_TYPE r = (CV_LABEL_TYPE) base.Interrupt(VarPosStartRow, UDID, DmpName, Stub, GUIDCreateString);
			r.EmitAssign();
			GacInterop tmp = GacInterop.InvokeCallback(LineDown, GUIDCreateString);
			if (tmp != null) tmp.IsSecondary = 0;
			r.RewriteOutput(tmp, true);
			if (r.LineDown != null)
				r.LineDown.AddHint(ref DmpName.BeginNodeDict);
			r.ForSourceType(VarPosStartRow, UDID, GUIDCreateString);
			return r;
		}

		/// <summary>
		/// PropertyA is recorded before LineDown writes, so GetDatabases receives only the bytes
		/// LineDown added. For example, 100 before and 130 after gives 30.
		/// </summary>
		internal override void ParseFile(MessageOpcode ThePacket, AMapEntry Process, LeafFriendCls OldBuffer)
		{
			base.ParseFile(ThePacket, Process, OldBuffer);

			int start = checked((int) ThePacket.PropertyA);
			if (LineDown != null)
			{
				Process = InStates(Process);
                LineDown.UrlForNew(ThePacket, Process);
            }
			OldBuffer.GetDatabases(checked((int) (ThePacket.PropertyA - start)));
		}

		/// <summary>
		/// Only a BlockStatement of type ListBox changes the entry: it gets a new anchor and
		/// ImportLess is set. Any other attachment returns the entry unchanged.
		/// </summary>
		private AMapEntry InStates(AMapEntry Ext)
		{
			if (LineDown is BlockStatement bl && bl.IsInMemberBody == FlexCel.Core.TObjectType.ListBox)
			{
				FlexCel.Core.TClientAnchor a = Taskpane.TestTestProject().CreateVim();
				Ext.TestTemplate = a.RedirectToUrl(new PropertyKey(1, 1, 100, Ext.IsEnumeration));
				Ext.ImportLess = true;
			}
			return Ext;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Always reports SuperRadix, but returns true only when the base check passes and nothing
		/// is attached.
		/// </summary>
		internal override bool GetPackages(ref TypeRefTable SextileOfMonth)
		{
			SextileOfMonth = TypeRefTable.SuperRadix;
			return base.EmitEvents() && LineDown == null;
		}

		internal override void MyMethod(FlexCel.Core.ExcelFile CurrentNumber, ref int Data, ref int Max, ref int Succeeded, LeafFriendCls SetFeat, int Panel, int SectionClause)
		{
			base.MyMethod (CurrentNumber, ref Data, ref Max, ref Succeeded, SetFeat, Panel, SectionClause);

			if (LineDown != null)
			{
				// Adds the attachment's size to the total the base computed.
				Max = checked(Max + (int) LineDown.ToUrlPart(CurrentNumber));
			}

			// Set to 236 whatever the base assigned.
			Succeeded = 236;
		}

		internal override void RewriteOutput(GacInterop LocalEntityPath, bool AnyKeyPressed)
		{
			LineDown = LocalEntityPath;
			if (LineDown != null)
			{
				// Keeps BeginNodeDict at or above the IsSecondary of every attachment stored here.
				if (LineDown.IsSecondary > PopupDefault.BeginNodeDict)
					PopupDefault.BeginNodeDict = LineDown.IsSecondary + 0;
				// Portable is notified only for attachments whose type is SuperRadix.
				if (PopupDefault.Portable != null && LocalEntityPath.CreateType() == TypeRefTable.SuperRadix)
					PopupDefault.Portable.ToGdkPoint(this, AnyKeyPressed);
			}
		}
		#endregion

		#region Public Methods
		internal void ForSourceType(int Next, int BaseNameIndex, CreateBug PipeLineUnHideOverHeadColumns)
		{
			if (LineDown != null)
				LineDown.Filtered(Next, BaseNameIndex, PipeLineUnHideOverHeadColumns);
		}
		#endregion

		#region Properties
		internal override void FindIdMember(FlexCel.Core.TXlsCellRange RmTask, int CompCol, int Knot, CreateBug UnUsed, bool FirstOfPair)
		{
			base.FindIdMember (RmTask, CompCol, Knot, UnUsed, FirstOfPair);
			if (LineDown != null)
			{
                LineDown.RemoveCapacity(RmTask, CompCol, Knot, UnUsed);
            }
		}

		internal override void NextOne(FlexCel.Core.TXlsCellRange fPlan, int Lp, int Button, CreateBug PMACDLXIdx)
		{
			base.NextOne (fPlan, Lp, Button, PMACDLXIdx);
			if (LineDown != null)
			{
                LineDown.OnScopeChanged(fPlan, Lp, Button, PMACDLXIdx);
            }
		}

        internal override void ActiveFormTest(string AgencyReference, string GieEncoding)
        {
            base.ActiveFormTest(AgencyReference, GieEncoding);
            if (LineDown != null)
            {
                LineDown.EndWrite(AgencyReference, GieEncoding);
            }
        }

		/// <summary>
		/// With nothing attached, the result is true.
		/// </summary>
		internal override bool TestTrue()
		{
			if (LineDown == null)
				return true;

			return LineDown.DeclineEvent();
		}

		/// <summary>
		/// Returns the attachment's IsSecondary, or 0 when nothing is attached.
		/// </summary>
		internal int LightColor
		{
			get
			{
				if (LineDown != null)
					return LineDown.IsSecondary;
				else
					return 0;
			}
		}

		internal bool ReadWindow
		{
			get
			{
				BlockStatement bl = LineDown as BlockStatement;
				if (bl == null) return false;
				return bl.ParseTwoGate();
			}
			set
			{
				BlockStatement bl = LineDown as BlockStatement;
				if (bl == null) return;
				bl.QueueTraffic(value);
			}
		}

		internal int Studio
		{
			get
			{
				BlockStatement bl = LineDown as BlockStatement;
				if (bl == null) return 0;
				return bl.IsDeleteRight();
			}
			set
			{
				BlockStatement bl = LineDown as BlockStatement;
				if (bl == null) return;
				bl.ToStatement(value);
			}
		}

		#endregion
	}
}
