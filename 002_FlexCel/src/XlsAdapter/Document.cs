/*
 * Exposes a fixed-layout record as typed properties, each reading or writing a 16-bit field at an
 * even byte offset through AddForwarder and BeginMethod. The parameterless constructor builds the
 * record with id 61 and a default 18-byte payload. Before Decrypt and GetVisualChild hand off to
 * the base class, they re-store IsTableEntity and BehaviorId so that non-positive values are saved
 * as 1. Activate changes only the visibility bits of the CurrentPalette field.
 */
namespace FlexCel.XlsAdapter
{
	class Document : JProperty
	{
		private const int VisibilityMask = 5;
		private const int HiddenFlag = 1;
		private const int VeryHiddenFlag = 4;

		internal LeafIndex EventCalls;

		internal Document(int id, byte[] data, SQLiteCommand encodings) : base(id, data, encodings)
		{
		}

		internal Document() : base(61, new byte[] { 0, 0, 0, 0, 249, 81, 71, 49, 56, 0, 0, 0, 0, 0, 1, 0, 88, 2 }, null)
		{
		}

#region Properties
		internal int ReportedError
		{
			get
			{
				// The setter stores the value as a ushort, and the getter reads it back as a
				// short, so a stored 65535 reads as -1.
				return (short)AddForwarder(0);
			}
			set
			{
				BeginMethod(0, (ushort)value);
			}
		}

		internal int ToplevelTypes
		{
			get
			{
				return (short)AddForwarder(2);
			}
			set
			{
				BeginMethod(2, (ushort)value);
			}
		}

		internal int IsTableEntity
		{
			get
			{
				return GetPositiveOrOne(4);
			}
			set
			{
				BeginMethod(4, value);
			}
		}

		internal int BehaviorId
		{
			get
			{
				return GetPositiveOrOne(6);
			}
			set
			{
				BeginMethod(6, value);
			}
		}

		/// <summary>
		/// Returns the stored value when it is positive and 1 otherwise, so a stored 0 or -3 reads
		/// as 1.
		/// </summary>
		int GetPositiveOrOne(int pos)
		{
			int value = AddForwarder(pos);
			if (value > 0) return value;
			return 1;
		}

		internal int CurrentPalette
		{
			get
			{
				return AddForwarder(8);
			}
			set
			{
				BeginMethod(8, value);
			}
		}

		internal int HasPublicKey
		{
			get
			{
				return AddForwarder(10);
			}
			set
			{
				BeginMethod(10, value);
				// Setting HasPublicKey also resets the field at offset 12 to 0 and the one at
				// offset 14 to 1.
				BeginMethod(12, 0);
				BeginMethod(14, 1);
			}
		}

		internal int Splorg
		{
			get
			{
				return AddForwarder(12);
			}
			set
			{
				BeginMethod(12, value);
			}
		}

		internal int NamespaceToken
		{
			get
			{
				return AddForwarder(14);
			}
			set
			{
				BeginMethod(14, value);
			}
		}

		internal int BaseDirectory
		{
			get
			{
				return AddForwarder(16);
			}
			set
			{
				BeginMethod(16, value);
			}
		}
#endregion

		internal override void Decrypt(VBDemo rws, TcpServiceType s, int origin)
		{
			// Nothing is written when the exclusion flags include SheetSelected.
			if ((s.SeeOther & FlexCel.Core.TExcludedRecords.SheetSelected) != 0) return;
			// Assigning each property to itself writes back its normalized getter value, which
			// turns a stored 0 into 1.
			IsTableEntity = IsTableEntity;
			BehaviorId = BehaviorId;
			OrigPos[9] = 0;
			base.Decrypt(rws, s, origin);
		}

		internal override void GetVisualChild(BSONTypes ws, int y, ActionManager rrir)
		{
			IsTableEntity = IsTableEntity;
			BehaviorId = BehaviorId;
			base.GetVisualChild(ws, y, rrir);
			ws.PopToken(61);
			ws.CommitChanges(0);
			ws.LoadVimRc2(OrigPos, 10, 2);
		}

		internal void AddExpression(RenderStatus overrideHandlers)
		{
			LeafIndex.DeleteFromAEL(ref EventCalls, overrideHandlers);
		}

		#region Visibility
		internal void Activate(FlexCel.Core.TXlsSheetVisible visibility)
		{
			switch (visibility)
			{
				case FlexCel.Core.TXlsSheetVisible.Hidden:
					// The mask 5 covers bits 1 and 4, which are cleared before one flag is set;
					// for example, 6 becomes (6 & ~5) | 1 = 3.
					CurrentPalette = (CurrentPalette & ~VisibilityMask) | HiddenFlag;
					break;
				case FlexCel.Core.TXlsSheetVisible.VeryHidden:
					CurrentPalette = (CurrentPalette & ~VisibilityMask) | VeryHiddenFlag;
					break;
				case FlexCel.Core.TXlsSheetVisible.Visible:
					CurrentPalette = CurrentPalette & ~VisibilityMask;
					break;
			}
		}
		#endregion
	}
}
