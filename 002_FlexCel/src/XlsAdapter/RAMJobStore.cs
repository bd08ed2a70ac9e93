/*
 * A DatePrompt subclass that reports itself as a macro sheet and passes true as the last flag of
 * the base constructor. It sets DiskName.HasRootClass, keeps VerticalRuler in its own field, and
 * sends both validation entry points to ReadTimestamp.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class RAMJobStore : DatePrompt
	{
		#region Public methods

		public RAMJobStore(MongoIndex VCF, bool ExplicitNull, bool System2Form, Guid ForceSscliPerfTestDesc):
			base(VCF, ExplicitNull, System2Form, ForceSscliPerfTestDesc, true)
		{
			DiskName.HasRootClass = true;
		}

		/// <summary>
		/// Creates a new instance of this same type from the given arguments.
		/// </summary>
		protected override DatePrompt GetPoints2(MongoIndex VCF, bool ExplicitNull, bool System2Form, Guid RenderObject)
		{
			return new RAMJobStore(VCF, ExplicitNull, System2Form, RenderObject);
		}
		#endregion

		internal override TSheetType SelectionPath
		{
			get
			{
				return TSheetType.Macro;
			}
		}

		#region Hidden Events
		private bool hide_events;
		internal override bool VerticalRuler
		{
			get
			{
				return hide_events;
			}
			set
			{
				hide_events = value;
			}
		}
		#endregion

		internal override void AtomHat3()
		{
			base.AtomHat3();
		}

		#region Validations

		internal override void VerifyAssigned(RenderStatus WriteVALIDATE, BsonInfo WriteDLF)
		{
			// No range is available on this path, so null goes in its place.
			ReadTimestamp(WriteVALIDATE, WriteDLF, null);
		}

		internal override void QuitClicked(RenderStatus PortronXWrite, BsonInfo PortronXWrite1, int PortronXENumForeverContactPoints, TXlsCellRange PortronXENumForeverContactPoints1)
		{
			// The int argument is not used; only the range is passed on.
			ReadTimestamp(PortronXWrite, PortronXWrite1, PortronXENumForeverContactPoints1);
		}

		internal override void TestJoinConfig(BackingField Member, InsertPosition BulkINCostNum)
		{
		}
		#endregion
	}
}
