/*
 * Adapts a sheet's OutputCache to the IRowColSize interface and provides static helpers that turn
 * an image byte block into stream output. PropertyKey borrows the cache and forwards most members
 * to it, shifting one-based row and column arguments down by one. It keeps its own two correction
 * factors and a scaling value. HoganCompiler either decodes the block through BarCommand or copies
 * it as is. RenderClouds can first write a header built from values read out of the block, with a
 * checksum made by PostUser.
 */
using System;
using System.Linq;
using System.IO;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.IO.Compression;

namespace FlexCel.XlsAdapter
{
	internal class PropertyKey: IRowColSize {

        /// <summary>
        /// Only a reference to the cache is kept, so every cache-backed member reads or writes the
        /// cache's own state directly.
        /// </summary>
        [Borrower]
        private readonly OutputCache UseTypeName;
		private double OrigPos;
		private double EndOfFile;
        private int BulkInsertTask;


		/// <summary>
		/// The first argument becomes HeightCorrection and the second WidthCorrection, so new
		/// PropertyKey(1.1, 0.9, ...) gives HeightCorrection 1.1 and WidthCorrection 0.9.
		/// </summary>
		public PropertyKey(double MaxServerCount, double DataTypeId, int FooValueBar, OutputCache BaseString)
		{
			OrigPos = MaxServerCount;
			EndOfFile = DataTypeId;
			BulkInsertTask = FooValueBar;
			UseTypeName = BaseString;
		}

		#region IRowColSize Members

		public int DefaultColWidth
		{
            get { return UseTypeName.LoginButton.UserUrl; }
            set { UseTypeName.LoginButton.UserUrl = value;}
		}

        public int PropInt
        {
            get { return UseTypeName.WindowIsOpen; }
            set { UseTypeName.WindowIsOpen = value; }
        }

		public int DefaultRowHeightVisual(bool WelcomeAboard)
		{
            return UseTypeName.NonJsonPartial(WelcomeAboard);
		}

		public bool IsEmptyRow(int IsNumeric)
		{
            // Subtracts one before asking the cache, so row 1 checks index 0; the row counts as
            // empty when OddModTwoPow returns false.
            return !UseTypeName.ClusterDnsEnv.OddModTwoPow(IsNumeric - 1);
		}

		public int GetRowHeight(int FindBy, bool Subtotal)
		{
            return UseTypeName.ApplyBase(FindBy - 1, Subtotal);
		}

		public int GetColWidth(int IntroSent, bool Iterations)
		{
            return UseTypeName.CurrentSearch1(IntroSent - 1, Iterations);
		}

		public bool ShowFormulaText 
		{
			get 
			{
				// Returns false when there is no first entry or it has no Inside data, giving a
				// default instead of a NullReferenceException.
				if (UseTypeName.GenderRow == null || UseTypeName.GenderRow[0].Inside == null) return false; 
 				return UseTypeName.GenderRow[0].Inside.ErrorsCount;
			}
			set 
			{
				UseTypeName.GenderRow[0].Inside.ErrorsCount = value;
			}
		}

		public TFlxFont GetDefaultFont 
		{
			get 
			{
				// Takes the font index from the first ContinueKind entry and resolves it through
				// IsUnique.
				int TypeFlags = UseTypeName.CurLineEnd.ContinueKind[0].SpecialFolders;
				return UseTypeName.CurLineEnd.IsUnique .GetFont(TypeFlags); 
			}
		}

		public double WidthCorrection { get { return EndOfFile; } set { EndOfFile = value; } }
		public double HeightCorrection { get { return OrigPos; } set { OrigPos = value; } }

        public int ScreenScaling { get { return BulkInsertTask; } set { BulkInsertTask = value; } }

		public TCachedFontWidth GetCachedFont0()
		{
			return UseTypeName.CurLineEnd.QsRsrcs; 
		}

		public void SetCachedFont0(TCachedFontWidth MaxVersion)
		{
			UseTypeName.CurLineEnd.QsRsrcs = MaxVersion;
		}

	}

	#endregion



	internal static class HoganCompiler
	{
        private const uint PlaceableKey = 0x9AC6CDD7;

        internal static void CanParse(byte[] StatsPeriodSec, Stream SendEmails, bool JsonEncode)
        {
            int OffsetDynamic = 0;

            if (!JsonEncode && StatsPeriodSec.Length > 4)
            {
				// When the block starts with the 32-bit value PlaceableKey, the first 22 bytes are
				// skipped before decoding; blocks of 4 bytes or fewer, or any call with JsonEncode
				// set, start at offset 0.
				if ((uint)FakeSkillLU.OfType(StatsPeriodSec, 0) == PlaceableKey) { OffsetDynamic += 22;}
            }

            using (BarCommand
			Fiend = new BarCommand() )
            {
				Fiend.FromDocument(StatsPeriodSec, OffsetDynamic, SendEmails);
            }
        }

		internal static ushort PostUser(byte[] BuildNumber)
		{
			ushort LogSize = 0;
			// XORs the 16-bit words at even offsets from 0 while j stays below Length - 2; for a
			// 6-byte array that is the words at offsets 0 and 2.
			for (int j = 0; j < BuildNumber.Length - 2; j += 2)
			{
				LogSize = (ushort)(LogSize ^ BitConverter.ToUInt16(BuildNumber, j));
			}
			
			return LogSize;
		}

        internal static void RenderClouds(byte[] Filepath, int NotOrdered, Stream ILRange, bool IsEmptyElement)
        {
            if (!IsEmptyElement)
            {
                // The header is built only when IsEmptyElement is false. Its four Int16 values
                // come from offsets 4, 8, 12 and 16 past NotOrdered, and if one raises
                // OverflowException the first two fall back to 0 and the last two to 4095.
                EventsStream GF = new EventsStream();

				GF.ColorReference = PlaceableKey;

                try { GF.RequestLimit = BitConverter.ToInt16(Filepath, NotOrdered + 4); }
                catch (OverflowException) { GF.RequestLimit = 0; };

                try { GF.ResolutionUsec = BitConverter.ToInt16(Filepath, NotOrdered + 4 + 4); }
                catch (OverflowException) { GF.ResolutionUsec = 0; };

                try { GF.OhlohProject = BitConverter.ToInt16(Filepath, NotOrdered + 4 + 8); }
                catch (OverflowException) { GF.OhlohProject = 4095; }

                try { GF.AbsoluteUrl = BitConverter.ToInt16(Filepath, NotOrdered + 4 + 12); }
                catch (OverflowException) { GF.AbsoluteUrl = 4095; }

                GF.ParsedOperator = 96;

                // The checksum is taken from HRefType after the other fields are assigned, and the
                // header bytes go to the stream ahead of the image data.
                GF.NumberOfYields = PostUser(GF.HRefType);
                ILRange.Write(GF.HRefType, 0, GF.HRefType.Length);
            }

            // A zero byte at NotOrdered + 32 sends the data from NotOrdered + 34 through
            // BarCommand.VisitSelect; any other value copies those bytes to the stream unchanged.
            if (Filepath[NotOrdered + 32] == 0)
            {
				using (BarCommand
				Fiend = new BarCommand() )
                {
				   Fiend.VisitSelect(Filepath, NotOrdered + 34, ILRange);
                }
            }
            else
			{
				ILRange.Write(Filepath, NotOrdered + 34, Filepath.Length - NotOrdered - 34);
			}
        }
    }
}
