/*
 * Handlers carries a QSimReset value read from the start of its record, plus a LeafCmplx64 that
 * collects entries; it clones, writes and sizes itself for the AdHocHandler list machinery.
 * ConferenceDao reads values at fixed offsets of its record. BlendMode tracks the smallest and
 * largest column and two row ranges seen so far, and answers whether a cell range falls outside
 * them. NamedArgument only passes its arguments on to UacHelper.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Handlers: AdHocHandler
	{
		internal QSimReset MarshalAs;
		internal LeafCmplx64 CapturedName;

		internal Handlers(QSimReset md)
		{
			this.MarshalAs = md;
			this.CapturedName = new LeafCmplx64();
		}

		internal Handlers(int id, byte[] bytes): this((QSimReset)NotJson1.RemoveCalendar(bytes, 0))
		{
		}

		protected override AdHocHandler TestIsString(TwistEffect SheetData)
		{
			// A clone keeps the same QSimReset value but gets a new LeafCmplx64, which
			// GetTimeBefore fills from this one using SheetData.
			Handlers Result = new Handlers(this.MarshalAs);
			Result.CapturedName.GetTimeBefore(this.CapturedName, SheetData);
			return Result;
		}


		internal override void ClearOptions(StreamHelpers Stream, SomeEndpoints Context, int TenantName)
		{
			// Writes 4197, the same value Updated returns, together with 2. It then writes the
			// QSimReset value as 16 bits, followed by the collected entries.
			Stream.IsSatisfied(4197, 2);
			Stream.Serializable((UInt16)this.MarshalAs);
			
			this.CapturedName.WriteUInt16(Stream, Context, null);
		}

		internal override int OnResumed()
		{
			// OnResumed adds 6 and RemoveTest1 adds 2 to the matching size reported by
			// CapturedName.
			return 6 + (int)this.CapturedName.AddEvents(null);
		}

		internal override int RemoveTest1()
		{
			return 2 + (int)this.CapturedName.ReplaceNumber();
		}


		internal override int Updated
		{
			get {return 4197;}
		}


		internal void Successor(ExtensionBase NewContext, GameObject Cr, DebugFieldInfo TenantName)
		{
			// Repeats while the type read from TenantName.RequestTraces is one of the four kinds
			// that ToHtml accepts. Each pass reads one value with AtMinute and hands it to
			// CapturedName, wrapped with the cell's FinallyBlock and SizeFactor.
			while (ToHtml((GeoClass)TenantName.RequestTraces.IsInteger))
			{
				SparkleUser DT = TenantName.AtMinute(Cr);
            
				this.CapturedName.Negations(new FlexCel.Core.WithContainer(Cr.FinallyBlock, Cr.SizeFactor, DT), Cr.TaskContentML);
			}
		}

		private static bool ToHtml(GeoClass xType)
		{
			switch (xType)
			{
				case GeoClass.LastPublished:
				case GeoClass.ColumnStrProp2:
				case GeoClass.FermionTerms:
				case GeoClass.NotAllowed:
					return true;
				default:
					return false;
			}
		}


		internal void JValueConvert(int Bookend)
		{
			this.CapturedName.LoadGeometry(Bookend);
		}

	}


	internal class ConferenceDao: SomeResult
	{
		internal ConferenceDao(int dim1, byte[] bytes, BooleanNode material): base (dim1, bytes, material)
		{
		}

		internal int AfterRequest
		{
			get
			{
				return (int)this.ConvertTypeAs(00);
			}
		}

		internal int NLogDir
		{
			get
			{
				return (int)this.ConvertTypeAs(04);
			}
		}

		internal int OnMissing
		{
			get
			{
				return (int)this.Mixins(08);
			}


		}

		internal int InsertBanner
		{
			get
			{
				return (int)this.Mixins(10);
			}


		}

		internal int HasUsers
		{
			get
			{
				return (int)this.Mixins(12);
			}


		}

		internal int ResponseFlag
		{
			get
			{
				return (int)this.Mixins(14);
			}


		}

		internal bool RenderResult 
		{
			// Tests bit 0x0002 of the value at index 0x0A of Int64N.
			get {return (this.Int64N[0x0A] & 0x0002) != 0;}
		}
	}

	/// <summary>
	/// Each pair of fields is a minimum and a maximum, with -1 meaning nothing has been recorded
	/// yet. FromOldFormat fills ActiveLambdas..Digits, ClassInit fills Deflate..EndLineKey, and
	/// CodeAsync fills SetSaturation..StandardScheme.
	/// </summary>
	internal class BlendMode
	{
		internal int ActiveLambdas;
		internal int Digits;
		internal int Deflate;
		internal int EndLineKey;
		internal int SetSaturation;
		internal int StandardScheme;

		internal BlendMode()
		{
			GetRole();
		}

		internal void GetRole()
		{
			ActiveLambdas = -1;
			Digits = -1;
			Deflate = -1;
			EndLineKey = -1;
			SetSaturation = -1;
			StandardScheme = -1;
		}

		internal void FromOldFormat(int Column)
		{
			// The first value sets both ends, and later values only widen the range: for example,
			// 5, then 2, then 9 leave ActiveLambdas at 2 and Digits at 9.
			if (ActiveLambdas == -1)
			{
				ActiveLambdas = Column;
				Digits = Column;
			}
			else
			{
				if (Column < ActiveLambdas) ActiveLambdas = Column;
				if (Column > Digits) Digits = Column;
			}
		}

		internal void EditHsl(JsonMode Value)
		{
			// Both bounds are inclusive, so TypeVisibility 3 and RightBound 5 record 3, 4 and 5.
			for (int i = Value.TypeVisibility; i <= Value.RightBound; i++) FromOldFormat(i);			
		}

		internal void ClassInit(int Row)
		{
			if (Deflate == -1)
			{
				Deflate = Row;
				EndLineKey = Row;
			}
			else
			{
				if (Row < Deflate) Deflate = Row;
				if (Row > EndLineKey) EndLineKey = Row;
			}
		}

		internal void CodeAsync(int Row)
		{
			if (SetSaturation == -1)
			{
				SetSaturation = Row;
				StandardScheme = Row;
			}
			else
			{
				if (Row < SetSaturation) SetSaturation = Row;
				if (Row > StandardScheme) StandardScheme = Row;
			}
		}

		/// <summary>
		/// Returns true if the given cell is outside the range of which cells are stored.
		/// </summary>
		internal bool PopComments(FlexCel.Core.TXlsCellRange AddressRange, TwistEffect CellR, int IgnoreRow, int IgnoreCol)
		{
			// A value of -2 in ActiveLambdas means no cell is ever reported as outside.
			if (ActiveLambdas == -2) return false;

			if (CellR.FdStatic != CellR.SeqNoComparer)
			{
				// When no column has been recorded, every such cell counts as outside.
				if (ActiveLambdas == -1) return true;
				if (ActiveLambdas > CellR.FdStatic || Digits < CellR.FdStatic) return true;
			}


			if (IgnoreCol == 0)
			{			
				// While EndLineKey is still -1, any Top of 0 or more is greater than it, so the
				// cell is reported as outside.
				if (AddressRange.Top > EndLineKey) return true;
				if (AddressRange.Left > StandardScheme) return true;
				if (AddressRange.Right < SetSaturation) return true;
			}

			if (IgnoreRow == 0)
			{
				if (AddressRange.Left > StandardScheme) return true;
				if (AddressRange.Top > EndLineKey) return true;
				if (AddressRange.Bottom < Deflate) return true;
			}

			return false;
		}


	}

	internal class NamedArgument : UacHelper
	{
		internal NamedArgument(int id, byte[] bytes, BooleanNode material): base (id, bytes, material)
		{
		}
	}
	  
}
