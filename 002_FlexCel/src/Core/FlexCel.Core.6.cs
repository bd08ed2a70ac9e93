using System;
using FlexCel.Core;
#if COREFX
#else
using System.Security;
#endif
using System.Drawing.Imaging;
using System.Reflection.Emit;
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
internal struct Seqable
{
	public int CurrentStream;
	public long SizeLimit;

	public Seqable(int aStream, long aSizeLimit)
	{
		this.CurrentStream = aStream;
		this.SizeLimit = aSizeLimit;
	}

}

internal class Import
{
	#region Fractions
	public static void EvalAssign(double x, double MaxDenominator, out double n, out double d)
	{
		double a = Math.Abs(x);
		double oldd = 1;
		 n = 1;
		d = 0;
		double m00 = 0;
		double m11 = 1;
		while(true)
		{
			double r = a % oldd;
			double scale = Math.Floor(a / oldd);
			double dNew = d * scale + m11;
			if (dNew > MaxDenominator) break;
			double nNew = n * scale + m00;
			m00 = n;
			m11 = d;
			n = nNew;
			d = dNew;
			if (r == 0) break;
			a = oldd;
			oldd = r;
		}
		if (x < 0) n = -n;
	}

	internal static void CreateDefault(double x, double MaxDenominator, bool MixedNumber, out double n, out double d, out double integralPart)
	{
		double a = Math.Abs(x);

		if (MixedNumber)
		{
			integralPart = Math.Floor(a);
			a = a - integralPart;
		}
		else integralPart = 0;
		
		EvalAssign(a, MaxDenominator, out n, out d);		

		if (x < 0)
		{
			if (MixedNumber)
				integralPart = - integralPart;
			else
				n = -n;
		}
	}
	#endregion
}
internal class SOUser: DepObjFixture
{
	#region Variables
	double Target;
	#endregion

	#region Constructors
	internal SOUser(double aTarget)
	{
		Target = aTarget;
	}
	#endregion

	#region Fixture
	internal override object BuildAllRoutes(SymbolWriter msw, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, SpecificReader trd, MimeTypeList CellInterval)
	{
		IdentityTest2(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

		DailyCalendar sm = new DailyCalendar();
		for (int k = Sheet1; k <= Sheet2; k++)
		{
			int rc = msw.GroupColumns.GetRowCount(k);

			for (int j = Row1; j <= Row2; j++)
			{
				if (j > rc) break;
				if (!trd.DataFromFake2 || !msw.GroupColumns.GetRowHidden(k, j))
				{
					for (int i = msw.GroupColumns.ColToIndex(k, j, Col2); i > 0; i--)
					{
						int col = msw.GroupColumns.ColFromIndex(k, j, i);

						if (col > Col2) continue;
						if (col == 0) continue;
						if (col < Col1) break;

						double d; TCellType ct; TFlxFormulaErrorValue e;
						d = msw.GroupColumns.UnboxIfNeeded(k, j, col, i, trd, CellInterval, out ct, out e);

						if (e != TFlxFormulaErrorValue.ErrValue)
						{
							if (!trd.TileSize)
								return e;
						}
						else if (ct == TCellType.Number)
						{
							double Val = d;
							WriteBinary(sm, Val);
						}
					}
				}
			}
		}

		return sm;
	}

	private void WriteBinary(DailyCalendar sm, double Val)
	{
		if (Val < Target)
		{
			if (!sm.ConverterType || sm.OpenId < Val) sm.OpenId = Val;

			++sm.Partial;
			sm.ConverterType = true;
		}
		else if (Val == Target)
		{
			sm.OpenId = Val;
			sm.Seekable = Val;

			sm.ConverterType = true;
			sm.Effects = true;
		}
		else
		{
			if (!sm.Effects || sm.Seekable > Val)
			{
				sm.Seekable = Val;
				sm.Effects = true;
			}
		}

		++sm.FieldMapped;
	}

	internal override object CreateSeats(object Result, object Obj, bool recursing)
	{
		if (Result is TFlxFormulaErrorValue) return Result;
		if (Obj is TFlxFormulaErrorValue) return Obj;
		DailyCalendar fsm = Result as DailyCalendar;
		if (fsm == null) return TFlxFormulaErrorValue.ErrNA;
		DailyCalendar sm = Obj as DailyCalendar;
		if (sm == null) return TFlxFormulaErrorValue.ErrNA;

		fsm.FieldMapped += sm.FieldMapped;
		fsm.Partial += sm.Partial;
		if (fsm.ConverterType)
		{
			if (sm.ConverterType) fsm.OpenId = Math.Max(fsm.OpenId, sm.OpenId);
		}
		else
		{
			fsm.ConverterType = sm.ConverterType;
			fsm.OpenId = sm.OpenId;
		}
		if (fsm.Effects)
		{
			if (sm.Effects) fsm.Seekable = Math.Min(fsm.Seekable, sm.Seekable);
		}
		else
		{
			fsm.Effects = sm.Effects;
			fsm.Seekable = sm.Seekable;
		}

		return fsm;
	}

	internal override object OpenConnection(object[,] CommonArray)
	{
		DailyCalendar fsm = new DailyCalendar();

		for (int i = 0; i < CommonArray.GetLength(0); i++)
		{
			for (int j = 0; j < CommonArray.GetLength(1); j++)
			{
				if (CommonArray[i, j] is double)
				{					
					double d = (double)CommonArray[i, j];
					WriteBinary(fsm, d);
				}				
			}
		}

		return fsm;
	}
	#endregion
}


internal class Constraint : ParamTable
{
	#region Table
	internal static readonly Constraint ScrollInfo = new Constraint();

	private Constraint()
		: base(0)
	{
	}

	internal override CacheResolver HasFile
	{
		get
		{
			return CacheResolver.LeftPadding;
		}
	}

	internal override object SetTags(SelectMany Argv, SymbolWriter tokens, DepObjFixture Fctval, SpecificReader testColor, MimeTypeList Builder)
	{
		return Workspace.LeftRole;
	}
	#endregion

}


internal sealed class CronCalendar : InstallOption
{
	#region Functions
	internal static readonly CronCalendar Preferred = new CronCalendar();

	private CronCalendar()
		: base(2)
	{
	}
	internal override CacheResolver HasFile
	{
		get
		{
			return CacheResolver.HandleSize;
		}
	}

	protected override bool ArrayInt(int CompareResult)
	{
		return CompareResult == 0;
	}
	#endregion

}

internal sealed class Unchecked : InstallOption
{
	#region Define
	internal static readonly Unchecked Platform = new Unchecked();

	private Unchecked()
		: base(2)
	{
	}

	internal override CacheResolver HasFile
	{
		get
		{
			return CacheResolver.AllSpecInt;
		}
	}

	protected override bool ArrayInt(int CompareResult)
	{
		return CompareResult <= 0;
	}
	#endregion

}

internal sealed class PdbFileHeader : InstallOption
{
	#region Rows
	internal static readonly PdbFileHeader ColumnWidths = new PdbFileHeader();

	private PdbFileHeader()
		: base(2)
	{
	}

	internal override CacheResolver HasFile
	{
		get
		{
			return CacheResolver.Newobj;
		}
	}

	protected override bool ArrayInt(int CompareResult)
	{
		return CompareResult > 0;
	}
	#endregion

}

internal sealed class MvxSetupState : SizeOf
{
	#region Types
	internal MvxSetupState(int eq, CacheResolver tt, FakeModule bool2)
		: base(eq, tt, bool2)
	{
	}

	internal override object SetTags(SelectMany pListIn, SymbolWriter lsIn, DepObjFixture ParamElem, SpecificReader slIn, MimeTypeList strIn)
	{
		TFlxFormulaErrorValue k;
		MessageOpcode p1;
		MessageOpcode p2;
		object[,] BMvoice;

		if (this.Prefixes == 0)
		{
			int j = 1; // item count.
			int i = lsIn.AllLayouts; // line count.


			if (i <= 0 || j == 1 && i == 1) return (double)(lsIn.ExcludeAll + 1 + lsIn.Delete1);

			object[,] Result = new object[i, j];
			for (int l = 0; l < i; l++)
			{
				for (int m = 0; m < j; m++)
				{
					Result[l, m] = (double)(lsIn.ExcludeAll + 1 + l + lsIn.Delete1);
				}
			}
			return Result;
		}

		p1 = null; p2 = null; BMvoice = null;
		k = SomeFormatter.UnloadModule(pListIn, lsIn, slIn, strIn, out p1, out p2, out BMvoice, false);
		if (k != TFlxFormulaErrorValue.ErrValue) return k;

		if (lsIn.Children)
		{
			object[,] Result = new object[p2.RootType - p1.RootType + 1, 1];
			for (int i = p1.RootType; i <= p2.RootType; i++)
			{
				Result[i - p1.RootType, 0] = (double)i;
			}
			return SomeFormatter.GetJsonText(Result);
		}

		return (double)p1.RootType;
	}
	#endregion
}

internal sealed class IndexOrder : ToolManager
{
	#region MIMEType
	internal IndexOrder(int iIn, CacheResolver wIn, FakeModule sIn)
		: base(iIn, wIn, sIn)
	{
	}
	#endregion

	#region Members
	internal static double OverloadName(int k, int n, int r, int T)
	{
		const double acceptableError = 1e-12;

		double Intervallength = 0;
		double medianarea = 0;
		int m1 = (int)((long)r * n / T);
		Intervallength++;
		if (m1 == k)
			medianarea++;

		double LastFactor = 1;
		bool Incr;
		int l = m1 + 1;

		Incr = false;
		while (!Incr && l <= r)
		{
			double Factor = (LastFactor * (n - l + 1) * (r - l + 1)) / ((double)l * (T - n - r + l));
			Intervallength += Factor;
			if (l == k)
				medianarea += Factor;
			if (Factor <= acceptableError)
				Incr = true;
			LastFactor = Factor;
			l++;
		}


		LastFactor = 1;
		l = m1 - 1;
		Incr = false;
		while (!Incr && l >= 0)
		{
			double Factor = (LastFactor * ((l) + 1) * (T - n - r + (l) + 1)) / ((double)(n - (l)) * (r - (l)));
			Intervallength += Factor;
			if (l == k)
				medianarea += Factor;
			if (Factor <= acceptableError)
				Incr = true;
			LastFactor = Factor;
			l--;
		}

		return medianarea / Intervallength;


	}

	private static double TestVerbose(int k, int n, int r, int T)
	{
		return BsonObject.NextQueueHash(r, k) * BsonObject.NextQueueHash(T - r, n - k) / BsonObject.NextQueueHash(T, n);
	}
	#endregion

	#region Overrides
	internal override object SetTags(SelectMany pListIn, SymbolWriter InternalErrorIn, DepObjFixture ParamElem, SpecificReader slIn, MimeTypeList strIn)
	{
		int N;
		object aol = pListIn.IntOptional(InternalErrorIn, slIn, strIn);
		if (aol is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)aol;
		TFlxFormulaErrorValue e;
		if (!SomeFormatter.FindOneAs(aol, out N, out e)) return e;
		if (N < 0) return TFlxFormulaErrorValue.ErrNum;

		int r;
		aol = pListIn.IntOptional(InternalErrorIn, slIn, strIn);
		if (aol is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)aol;
		if (!SomeFormatter.FindOneAs(aol, out r, out e)) return e;
		if (r < 0 || r > N)
			return TFlxFormulaErrorValue.ErrNum;

		int T;
		aol = pListIn.IntOptional(InternalErrorIn, slIn, strIn);
		if (aol is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)aol;
		if (!SomeFormatter.FindOneAs(aol, out T, out e)) return e;
		if (T < 0 || T > N)
			return TFlxFormulaErrorValue.ErrNum;

		int k;
		aol = pListIn.IntOptional(InternalErrorIn, slIn, strIn);
		if (aol is TFlxFormulaErrorValue) return (TFlxFormulaErrorValue)aol;
		if (!SomeFormatter.FindOneAs(aol, out k, out e)) return e;
		if (k < 0 || k > Math.Min(T, r) || k < Math.Max(0, T - N + r))
			return TFlxFormulaErrorValue.ErrNum;

		if (N >= 1030) return OverloadName(k, T, r, N);

		return TestVerbose(k, T, r, N);
	}
	#endregion
}

}
