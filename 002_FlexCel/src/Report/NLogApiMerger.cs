/*
 * Turns a cell value into a rectangular range with sheet indexes and per-edge absolute flags, then
 * computes four output coordinates from a BsonToken. Each coordinate whose absolute flag is false
 * gets offset. The constructor either resolves a single range value at once or keeps the value, so
 * that VariadicArgs3b resolves it again before each calculation. IsTestMethod tries a named range
 * first and falls back to parsing one or two cell addresses. Dispose releases the kept value.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal abstract class NLogApiMerger: TypeDefProps, IDisposable
	{
		/// <summary>
		/// Kept only when the constructor did not resolve it at once; this object owns and disposes
		/// it.
		/// </summary>
		protected TOneCellValue Simple;

		protected int JustAInt32;
		protected int SendQueue;

		/// <summary>
		/// Sheet indexes of the first and last corner; -1 when no sheet is given or a named range
		/// lies on the active sheet.
		/// </summary>
		protected int Encoded;
		protected int ConstantPtr;

		/// <summary>
		/// Absolute flags for the first row, first column, last row and last column; an absolute
		/// edge is never offset.
		/// </summary>
		protected bool MutualAuth;
		protected bool ChannelName;
		protected bool PcPriClassBase;
		protected bool SubHeaps;

		#region Constructors

		internal NLogApiMerger(TOneCellValue DefaultAccents, TFChunk CallZone): base(CallZone, 0, 0)
		{
			if (DefaultAccents != null)
			{
				if (DefaultAccents.DotLocation == 1 && DefaultAccents[0].ORDERBY == SailEventType.cetRange)
				{
					IsTestMethod(DefaultAccents);
					return;
				}
				Simple = DefaultAccents;
			}
		}
		#endregion

		protected void IsTestMethod(TOneCellValue Statements)
		{
			ReaderStrategy sr = new ReaderStrategy();
			sr.LocationResult = Statements.MoveAllForward;

			Statements.TestFindModulo(0, 0, 0, 0, sr);
			// A name defined on the active sheet takes precedence over one looked up with sheet 0.
			TXlsNamedRange nr = sr.LocationResult.GetNamedRange(ColorJob.AssetPaths(sr.ExternalHttp), -1, sr.LocationResult.ActiveSheet);
			if (nr == null)
			{
				nr = sr.LocationResult.GetNamedRange(ColorJob.AssetPaths(sr.ExternalHttp), -1, 0);
			}

			if (nr != null)
			{
				FieldMap = nr.Top;
				EventPtr = nr.Left;
				JustAInt32 = nr.Bottom;
				SendQueue = nr.Right;

				if (nr.SheetIndex != sr.LocationResult.ActiveSheet)
				{
					Encoded = nr.SheetIndex;
					ConstantPtr = nr.SheetIndex;
				}
				else
				{
					Encoded = -1;
					ConstantPtr = -1;
				}
				// Named ranges count as fully relative, so every edge is offset.
				MutualAuth = false;
				ChannelName = false;
				PcPriClassBase = false;
				SubHeaps = false;
				return;
			}

			string[] tokens = ColorJob.AssetPaths(sr.ExternalHttp).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
			if (tokens == null || (tokens.Length != 2 && tokens.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, ColorJob.AssetPaths(sr.ExternalHttp));

			TCellAddress addr = new TCellAddress(tokens[0]);
			if (addr.Sheet == null || addr.Sheet.Length == 0)
			{
				Encoded = -1; 
			}
			else
			{
				Encoded = Statements.MoveAllForward.GetSheetIndex(addr.Sheet);
			}

			FieldMap = addr.Row;
			EventPtr = addr.Col;
			MutualAuth = addr.RowAbsolute;
			ChannelName = addr.ColAbsolute;

			// With one token, addr still holds the first address, so a single cell gives equal
			// corners and the same sheet.
			if (tokens.Length > 1)
			{
				addr = new TCellAddress(tokens[1]);
			}
			if (addr.Sheet == null || addr.Sheet.Length == 0)
			{
				ConstantPtr = Encoded; 
			}
			else
			{
				ConstantPtr = Statements.MoveAllForward.GetSheetIndex(addr.Sheet);
			}

			JustAInt32 = addr.Row;
			SendQueue = addr.Col;
			PcPriClassBase = addr.RowAbsolute;
			SubHeaps = addr.ColAbsolute;
		}

		protected void VariadicArgs3b(BsonToken Supported, out int JumpOrigins, out int TiltFactor, out int IsNotPublic, out int SecretLength)
		{
			if (Simple != null)
			{
				IsTestMethod(Simple);
			}

			// For example, a start of 5 with Gen1ItemsCount 3 gives 8; if 8 exceeds StoppingTime,
			// MethodHasThis is added as well.
			JumpOrigins = Ascending;
			if (!MutualAuth) 
			{
				JumpOrigins += Supported.Gen1ItemsCount;
				if (JumpOrigins > Supported.StoppingTime) JumpOrigins += Supported.MethodHasThis;
			}
			IsNotPublic = JustAInt32;
			if (!PcPriClassBase)
			{
				IsNotPublic += Supported.Gen1ItemsCount;
				if (IsNotPublic > Supported.StoppingTime) IsNotPublic += Supported.MethodHasThis;
			}
			TiltFactor = SizeOnDisk;
			if (!ChannelName)
			{
				TiltFactor += Supported.Isrestrict;
				if (TiltFactor > Supported.OAKLEY768) TiltFactor += Supported.WideSpaceWidth;
			}
			SecretLength = SendQueue;
			if (!SubHeaps)
			{
				SecretLength += Supported.Isrestrict;
				if (SecretLength > Supported.OAKLEY768) SecretLength += Supported.WideSpaceWidth;
			}
		}

		#region IDisposable Members
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Simple != null) Simple.Dispose();
				Simple = null;
			}
		}

		public void Dispose()
		{
			Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
