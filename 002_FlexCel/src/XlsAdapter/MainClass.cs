using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Main Class for Xls format.
    /// </summary>
    internal class MainClass : TBarChartBase
    {
		internal ExcelFile KeyByte;

		///<summary>
		///Creates a new instance.
		///</summary>
		internal MainClass(byte[] Reporting, ExcelFile FireTimestamp, Harness StatsPeriodSec)
			: base(93, Reporting, StatsPeriodSec)
		{
			KeyByte = FireTimestamp;
		}

		/// <summary>
		/// This method returns which type of object is represented by this record.
		/// </summary>
		internal TObjectType AddMemberMaps()
		{
			// Object type comes from the first bytes of the record data; 10 and values above 20
			// map to Undefined.
			switch (CielFixture.TestOutReplace(EventAction, 4))
			{
				case 0:
					return TObjectType.Group;
				case 1:
					return TObjectType.Line;
				case 2:
					return TObjectType.Rectangle;
				case 3:
					return TObjectType.Oval;
				case 4:
					return TObjectType.Arc;
				case 5:
					return TObjectType.Chart;
				case 6:
					return TObjectType.Text;
				case 7:
					return TObjectType.Button;
				case 8:
					return TObjectType.Picture;
				case 9:
					return TObjectType.Polygon;
				case 11:
					return TObjectType.CheckBox;
				case 12:
					return TObjectType.OptionButton;
				case 13:
					return TObjectType.EditBox;
				case 14:
					return TObjectType.Label;
				case 15:
					return TObjectType.DialogBox;
				case 16:
					return TObjectType.Spinner;
				case 17:
					return TObjectType.ScrollBar;
				case 18:
					return TObjectType.ListBox;
				case 19:
					return TObjectType.GroupBox;
				case 20:
					return TObjectType.ComboBox;
			}
			return TObjectType.Undefined;
		}


		/// <summary>
		///  Returns a FlexCel.Core.TClientAnchor for this shape.
		/// </summary>
		public FlexCel.Core.TClientAnchor GetBytesLength()
		{
			// Argument order must match the TClientAnchor constructor: anchor type, col1, col2,
			// row1, row2, then the four offsets.
			return new TClientAnchor(SymReader, OffsetWidth, Permanant, DeletedCount, OnceOnly, BirthMonth, Localization, JustAInt32, CastTypeToken);
		}


		/// <summary>
		///  Returns a  FlexCel.Core.TFlxAnchorType for this shape.
		/// </summary>
		public TFlxAnchorType SymReader 
		{
			get
			{
				// Bits 0x02 and 0x04 of byte 8 hold the move and size flags.
				bool MoveWithCells = ((EventAction[8] & 0x02) != 0);
				bool SizeWithCells = ((EventAction[8] & 0x04) != 0);
				if (MoveWithCells)
				{
					if (SizeWithCells) return TFlxAnchorType.MoveAndResize;
					// Moving without sizing maps to MoveAndDontResize.
					return TFlxAnchorType.MoveAndDontResize;
				}

				// Sizing without moving maps to MoveAndDontResize.
				if (SizeWithCells) return TFlxAnchorType.MoveAndDontResize;
				return TFlxAnchorType.DontMoveAndDontResize;
			}
		}

		/// <summary>
		///  Returns the anchor column start.
		/// </summary>
		public int OffsetWidth
		{
			get
			{
				return SetExpandedSql(14);
			}
		}

		/// <summary>
		///  Returns the anchor column end.
		/// </summary>
		public int Permanant
		{
			get
			{
				return SetExpandedSql(16);
			}
		}

		/// <summary>
		///  Returns the anchor row start.
		/// </summary>
		public int DeletedCount
		{
			get
			{
				return SetExpandedSql(10);
			}
		}
		/// <summary>
		///  Returns the anchor row end.
		/// </summary>
		public int OnceOnly
		{
			get
			{
				return SetExpandedSql(12);
			}
		}
		/// <summary>
		///  Returns the anchor column offset, using max column width (255) as denominator (approximate).
		/// </summary>
		public int BirthMonth
		{
			get
			{
				return SetExpandedSql(22);
			}
		}

		/// <summary>
		///  Returns the anchor row offset, using max row height (809?) as denominator (approximate).
		/// </summary>
		public int Localization
		{
			get
			{
				return SetExpandedSql(24);
			}
		}

		/// <summary>
		///  Returns the anchor column offset, using ExcellDefaultColumnWidth as denominator.
		/// </summary>
		public int JustAInt32
		{
			get
			{
				return SetExpandedSql(18);
			}
		}

		/// <summary>
		///  Returns the anchor row offset, using ExcellDefaultRowHeight as denominator.
		/// </summary>
		public int CastTypeToken
		{
			get
			{
				return SetExpandedSql(20);
			}
		}

    }
}
