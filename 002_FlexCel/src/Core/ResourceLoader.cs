using System;
using System.Linq;
using System.Collections.Generic;

#if (WPF)
using SchemaManager = FlexCel.Wpf;
#elif (MONOTOUCH || ANDROID || __IOS__ || __ANDROID__ || __MACCATALYST__)
using SchemaManager = FlexCel.Mobile;
using FlexCel.Mobile;
#elif (SILVERLIGHT)
using SchemaManager = FlexCel.Silverlight;
#else
using SchemaManager = FlexCel.Winforms;
using FlexCel.Winforms;
#endif

#pragma warning disable 1591 // missing XML comment
#pragma warning disable 1584,1711,1572,1581,1580
namespace FlexCel.Core
{
    #region IRR / XIRR
    internal sealed class ResourceLoader: Settable
    {
        private readonly int RowsCount;

        internal ResourceLoader(int section, OAuthProvider paidDate, TrampolineSym replaceMode, int rowsCount):
			base(section, paidDate, replaceMode)
		{
            this.RowsCount = rowsCount;
		}

        internal override object TryGetType(ChangePassword DateAccessed, DoubleOps Timestamp, MisfireHandler Message, TEvalState C3p0Config, CodeTimer XResult)
        {
            double guess = 0.1;
            if (OldParameter> RowsCount)
            {
                object ret = DateAccessed.Reshow(Timestamp, C3p0Config, XResult);
                if (ret is TFlxFormulaErrorValue) return ret;
                if (!NotFound.LookupPrefix(ret, out guess, Timestamp.TableName)) return TFlxFormulaErrorValue.ErrValue;
            }
            if (guess <= -1)
                return TFlxFormulaErrorValue.ErrValue;

            double[] dates = null;
            if (RowsCount > 1)
            {
                object retDates = AddWithAlias(DateAccessed, Timestamp, out dates, C3p0Config, XResult);
                if (retDates != null) return retDates;
                if (dates == null || dates.Length < 2) return TFlxFormulaErrorValue.ErrNum;
            }

            double[] values;
            object retValues = AddWithAlias(DateAccessed, Timestamp, out values, C3p0Config, XResult);
            if (retValues != null) return retValues;
            if (values == null || values.Length < 2) return TFlxFormulaErrorValue.ErrNum;
            if (dates != null && dates.Length < values.Length) return TFlxFormulaErrorValue.ErrNum;

            return UpdateSeat(guess, dates, values);
        }

        private static object AddWithAlias(ChangePassword ReportsNode, DoubleOps CurrentScopes, out double[] BreakDel, TEvalState TextColumn1, CodeTimer ParentNode)
        {
            BreakDel = null;
            ParserService token;
            object[,] values;
            bool ok;
            TFlxFormulaErrorValue retParams = NotFound.RemoveKey(ReportsNode, CurrentScopes, TextColumn1, ParentNode, out token, out values, TFlxFormulaErrorValue.ErrValue, true, true, true, out ok, CurrentScopes.TableName);
            if (retParams != (TFlxFormulaErrorValue)255) return retParams;

            if (ok && values.GetLength(0) == 1 && values.GetLength(1) == 1 && values[0, 0] is String)
                return TFlxFormulaErrorValue.ErrValue;

            if (values != null)
            {
                double[] p;
                object retInit = InitializeAll(values, out p);
                if (retInit != null) return retInit;
                BreakDel = p;
                return null;
            }

            if (token.InnerRun()) return TFlxFormulaErrorValue.ErrValue;

            double[] pp;
            object retRef = GetHandler(CurrentScopes.SocketTimeout, token, out pp, TextColumn1, ParentNode);
            if (retRef != null) return retRef;
            BreakDel = pp;
            return null;
        }

        internal static object UpdateSeat(double guess, double[] dates,  double[] values)
        {
            double borderLimit = ToLineRange(values) * 1E-9;
            if (values.Length>1)
            {
                double xStart = guess;
                double xEnd = CopyMetaData(dates, values, xStart);
                double xPrecision = xEnd > 0 ? xStart + 0.00001 : xStart - 0.00001;
                if (xPrecision <= -1) return TFlxFormulaErrorValue.ErrNum;
                double xProcEnd = CopyMetaData(dates, values, xPrecision);

                for (int i = 150; i > 0; i--)
                {
                    if (xProcEnd == xEnd)
                    {
                        if (xPrecision > xStart) xStart -= 0.00001; else xStart += 0.00001;
                        xEnd = CopyMetaData(dates, values, xStart);
                        if (xProcEnd == xEnd) return TFlxFormulaErrorValue.ErrDiv0;
                    }
                    xStart = xPrecision - ((xPrecision - xStart) * xProcEnd / (xProcEnd - xEnd)); //false position method
                    if (xStart <= -1) xStart = (xPrecision - 1) * 0.5;
                    xEnd  = CopyMetaData(dates, values, xStart);
                    double xStep = Math.Abs(xPrecision - xStart);
                    if (Math.Abs(xEnd) < borderLimit && xStep < 1e-7) return xStart;

                    double tmp = xEnd;
                    xEnd = xProcEnd;
                    xProcEnd = tmp;

                    tmp = xStart;
                    xStart = xPrecision;
                    xPrecision = tmp;
                    
                }
            }
            return TFlxFormulaErrorValue.ErrNum;
        } 

        private static double ToLineRange(double[] values)
        {
			double max = 0;
			for (int i = 0; i < values.Length; i++)
			{
				if (Math.Abs(values[i])>max) max = Math.Abs(values[i]);
			}
			return max;
        }
        
        private static double CopyMetaData(double[] dates, double[] values, double rate)
        {
            int end = 0;
            for(; end < values.Length && values[end] == 0; end++)
            { }

			double cf_t = 0;
			double dfactor = 1.0 + rate;
		    for (int k = values.Length - 1; k >= end; k--) 
			{
                if (dates == null)
                {
					cf_t /= dfactor;
					cf_t += values[k];
                }
                else
                {
                    cf_t += values[k] / (Math.Pow(dfactor, ((dates[k] - dates[end]) / 365)));
                }
            }
            return cf_t;
        }

        /// <summary>
        /// Flattens the values to a plain array of doubles.
        /// </summary>
        private static object InitializeAll(object[,] Variables, out double[] cashValues)
        {
            cashValues = null;
            List<double> values = new List<double>();
            for (int r = 0; r < Variables.GetLength(0); r++)
            {
                for (int c = 0; c < Variables.GetLength(1); c++)
                {
                    if (Variables[r,c] is TFlxFormulaErrorValue) return Variables[r,c];
                    if (Variables[r,c] is double)
					{
                        values.Add((double)Variables[r, c]);
                    }
                }
            }

			cashValues = values.ToArray();
			return null;
        }

        private static object GetHandler(ExcelFile CachedBuilds, ParserService Hchgrp, out double[] UserImageUid, TEvalState CO2Record1, CodeTimer UCase1)
        {
            UserImageUid = null;
            EventMessage args = new EventMessage();
            for (int i = Hchgrp.OldNode - 1; i >= 0; i--)
            {
                object retFirstOccur = GetFilenames(CachedBuilds, Hchgrp[i], args, CO2Record1, UCase1);
                if (retFirstOccur != null) return retFirstOccur;
            }

			UserImageUid = args.AfterRender();
			return null;
        }

        private static object GetFilenames(ExcelFile CtHelper, TCellRef[] Observer, EventMessage Arguments, TEvalState PillarItem, CodeTimer IsDeferUpdate)
        {
            if (Observer.Length < 1 || Observer.Length > 2) return TFlxFormulaErrorValue.ErrValue;

            TCellRef amUdFunc = Observer[0];
            TCellRef asOfUdFunc = amUdFunc;
            if (Observer.Length > 1) asOfUdFunc = Observer[1];

            if (amUdFunc == null || asOfUdFunc == null) return TFlxFormulaErrorValue.ErrNA;

            if (amUdFunc.UseProperties != asOfUdFunc.UseProperties || amUdFunc.Current != asOfUdFunc.Current)
                return TFlxFormulaErrorValue.ErrRef;

            int revIOffset = Math.Min(amUdFunc.Connection, asOfUdFunc.Connection);
            int revJOffset = Math.Min(amUdFunc.Forwarders, asOfUdFunc.Forwarders);
            int maxRevIOffset = Math.Max(amUdFunc.Connection, asOfUdFunc.Connection);
            int maxRevJOffset = Math.Max(amUdFunc.Forwarders, asOfUdFunc.Forwarders);

            for (int i = revIOffset; i <= maxRevIOffset; i++)
            {
                for (int j = revJOffset; j <= maxRevJOffset; j++)
                {
                    object address = NotFound.BeforeSelf(amUdFunc.UseProperties.Adjust(amUdFunc.Current, i , j, -1, PillarItem, IsDeferUpdate), CtHelper.OptionsDates1904);
                    if (address is TFlxFormulaErrorValue) return address;
                    if (address is double)
                    {
                        Arguments.EnumDiffNumber((double)address);
                    }
                }
            }
            return null;
        }

    }
    #endregion

    #region NPER
    internal sealed class FooEvent: Settable
    {
        internal FooEvent(int fixedRate, OAuthProvider ifDate, TrampolineSym xValues):
			base(fixedRate, ifDate, xValues)
		{
		}
        internal override object TryGetType(ChangePassword ReportGA, DoubleOps Configure, MisfireHandler Source, TEvalState AlgoVersion, CodeTimer issueJustF)
        {
            double local;
            double compressed;
            double p2;
            double p3;
            double p4;
            int p5;
            object s = CheckGeneral(ReportGA, Configure, AlgoVersion, issueJustF, false, out local, out compressed, out p2, out p3, out p4, out p5);
            if (s != null) return s;
            if (local <= -1) return TFlxFormulaErrorValue.ErrNum;
			return RShiftLong(local, p2, p3, p4, p5);
		}

        internal static object RShiftLong(double rate, double pmt, double pv, double fv, int type)
        {
            if (rate == 0.0)
			{//special when rate==0, no iterations
                if (pmt == 0.0) return TFlxFormulaErrorValue.ErrDiv0;
                return (-pv - fv) / pmt;
            }
			double w = type==0? pmt / rate: pmt * (rate + 1) / rate;

            double tolPositive = -fv+ w;
            double tolNegative = pv + w;

            if (tolPositive < 0 && tolNegative < 0)
            {
                tolPositive = -tolPositive;
                tolNegative = -tolNegative;
            }
            else if (tolNegative <= 0 || tolPositive <= 0)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
            
            return (Math.Log(tolPositive) - Math.Log(tolNegative)) / Math.Log(1 + rate);
        }
    }
    #endregion

    #region PMT
    internal sealed class OAuthConsumer: Settable
    {
		internal OAuthConsumer(int values, OAuthProvider xNPV, TrampolineSym dates):
			base(values, xNPV, dates)
		{
		}

        internal override object TryGetType(ChangePassword IscodeToken, DoubleOps UndoList, MisfireHandler SubCell, TEvalState SwappedEndiannessTest, CodeTimer QnameSwitch)
        {
            double local;
            double ccDefPage112;
            double ceilingStats;
            double complete;
            double oldList;
            int foregroundColor;
            object s = CheckGeneral(IscodeToken, UndoList, SwappedEndiannessTest, QnameSwitch, false, out local, out ccDefPage112, out ceilingStats, out complete, out oldList, out foregroundColor);
            if (s != null) return s;
            if (ceilingStats == 0.0) return TFlxFormulaErrorValue.ErrDiv0;
            return WrapPong(local, ceilingStats, complete, oldList, foregroundColor);
        }

        internal static object WrapPong(double rate, double nper, double pv, double fv, int type)
        {
            if (rate == 0)
			{
				return -(fv + pv) / nper;
			}

			double ipmt_mod = 1;
            if (type != 0) ipmt_mod +=  rate;

            double po = Math.Pow(1+ rate,  nper);
			return - (fv + po *  pv) / ipmt_mod / (po - 1) * rate;
		}
    }
    #endregion

    #region IPMT
    internal sealed class PdbFile: Settable
    {
		internal PdbFile(int rate, OAuthProvider target, TrampolineSym lastIds):
			base(rate, target, lastIds)
		{
		}

        internal override object TryGetType(ChangePassword jumpUrl, DoubleOps SubAccounts, MisfireHandler Qty, TEvalState UserLocale, CodeTimer foregroundColor)
        {
            double local;
            double ccDefPage112;
            double ceilingStats;
            double complete;
            double oldList;
            int foregroundColor1;
            object s = CheckGeneral(jumpUrl, SubAccounts, UserLocale, foregroundColor, true, out local, out ccDefPage112, out ceilingStats, out complete, out oldList, out foregroundColor1);
            if (s != null) return s;
			return LineUp2(local, ccDefPage112, ceilingStats, complete, oldList, foregroundColor1);
		}

        internal static object LineUp2(double rate, double per, double nper, double pv, double fv, int type)
        {
            if (type != 0 && per == 1) return 0.0;
            object m = OAuthConsumer.WrapPong(rate, nper, pv, fv, type);
			if (!(m is double)) return m;
			double ipmt = (double)m;
			if (type != 0) pv += ipmt;

            double p = type == 0 ? 1 : 2;
            object r = PencilTool.RemoveTail(rate, per - p, ipmt, pv, 0);
			if (!(r is double)) return r;
			return rate * (double)r;
        }
    }
    #endregion

    #region PPMT
    internal sealed class ReportPrinter: Settable
    {
		internal ReportPrinter(int rateGuess, OAuthProvider values, TrampolineSym dates):
			base(rateGuess, values, dates)
		{
		}

        internal override object TryGetType(ChangePassword MaxRevision2, DoubleOps MaximumLength1, MisfireHandler DatePaid, TEvalState OldMemory, CodeTimer Sx_p)
        {
            double local;
            double ccDefPage112;
            double ceilingStats;
            double complete;
            double oldList;
            int foregroundColor;
            object s = CheckGeneral(MaxRevision2, MaximumLength1, OldMemory, Sx_p, true, out local, out ccDefPage112, out ceilingStats, out complete, out oldList, out foregroundColor);
            if (s != null) return s;
            return BoxIfNeeded(local, ccDefPage112, ceilingStats, complete, oldList, foregroundColor, MaximumLength1.TableName);
		}

        internal static object BoxIfNeeded(double rate, double per, double nper, double pv, double fv, int type, bool dates1904)
        {
            object ip = NotFound.BeforeSelf(OAuthConsumer.WrapPong(rate, nper, pv, fv, type), dates1904);
            if (!(ip is double)) return ip;
            double ip1 = (double)ip;
            object pp = NotFound.BeforeSelf(PdbFile.LineUp2(rate, per, nper, pv, fv, type), dates1904);
            if (!(pp is double)) return pp;
            double pp1 = (double)pp;
            return ip1 - pp1;
        }
    }
    #endregion

    internal abstract class HomeInputModel: CSDemo
    {
		internal HomeInputModel(OAuthProvider ifDate, TrampolineSym values)
            : base(6, ifDate, values)
		{
		}

		protected object ToArgb(ChangePassword CWSPHandlersRetriever, DoubleOps ProviderQueue1, TEvalState BulkMemo1, CodeTimer gc_t1, out double rate, out double nper, out double pv, out double startPeriod, out double endPeriod, out int type)
        {
            rate = 0;
            nper = 0;
            startPeriod = 0;
            endPeriod = 0;
            type = 0;
            pv = 0;

            object pObj = CWSPHandlersRetriever.Reshow(ProviderQueue1, BulkMemo1, gc_t1);
            if (pObj is  TFlxFormulaErrorValue) return pObj;
            if (!(pObj is double)) return TFlxFormulaErrorValue.ErrValue;
            double p = (double)pObj;
            if (p != 0 && p!=1) return TFlxFormulaErrorValue.ErrNum;
            if (p != 0) type = 1;


            object ret4 = CWSPHandlersRetriever.Reshow(ProviderQueue1, BulkMemo1, gc_t1);
            if (ret4 is TFlxFormulaErrorValue) return ret4;
            if (!NotFound.LookupPrefix(ret4, out endPeriod, ProviderQueue1.TableName)) return TFlxFormulaErrorValue.ErrValue;
            if (endPeriod < 1) return TFlxFormulaErrorValue.ErrNum;
                
            object ret3 = CWSPHandlersRetriever.Reshow(ProviderQueue1, BulkMemo1, gc_t1);
            if (ret3 is TFlxFormulaErrorValue) return ret3;
            if (!NotFound.LookupPrefix(ret3, out startPeriod, ProviderQueue1.TableName)) return TFlxFormulaErrorValue.ErrValue;
            if (startPeriod < 1) return TFlxFormulaErrorValue.ErrNum;
            if (startPeriod > endPeriod) return TFlxFormulaErrorValue.ErrNum;

            object ret2 = CWSPHandlersRetriever.Reshow(ProviderQueue1, BulkMemo1, gc_t1);
            if (ret2 is TFlxFormulaErrorValue) return ret2;
            if (!NotFound.LookupPrefix(ret2, out pv, ProviderQueue1.TableName)) return TFlxFormulaErrorValue.ErrValue;
            if (pv <= 0) return TFlxFormulaErrorValue.ErrNum;

            object ret1 = CWSPHandlersRetriever.Reshow(ProviderQueue1, BulkMemo1, gc_t1);
            if (ret1 is TFlxFormulaErrorValue) return ret1;
            if (!NotFound.LookupPrefix(ret1, out nper, ProviderQueue1.TableName)) return TFlxFormulaErrorValue.ErrValue;
            if (nper <= 0) return TFlxFormulaErrorValue.ErrNum;

            if (endPeriod > nper) return TFlxFormulaErrorValue.ErrNum;

            object ret = CWSPHandlersRetriever.Reshow(ProviderQueue1, BulkMemo1, gc_t1);
            if (ret is TFlxFormulaErrorValue) return ret;
            if (!NotFound.LookupPrefix(ret, out rate, ProviderQueue1.TableName)) return TFlxFormulaErrorValue.ErrValue;
            if (rate <= 0) return TFlxFormulaErrorValue.ErrNum;

            return null;
        }
    }

    #region CUMIPMT
    internal sealed class UInt32Enum : HomeInputModel
    {
		internal UInt32Enum(OAuthProvider index, TrampolineSym typeOfForecasting): 
			base(index, typeOfForecasting)
		{
		}

        internal override object TryGetType(ChangePassword FlushNode, DoubleOps UseFormattingForDisplay, MisfireHandler UsedList, TEvalState OldMemory1, CodeTimer FooManager)
        {
            double ret0;
            double ret1;
            double ret2;
            double ret3;
            double ret4;
            int ignore_AllZero_Rows;
            object ret = ToArgb(FlushNode, UseFormattingForDisplay, OldMemory1, FooManager, out ret0, out ret1, out ret2, out ret3, out ret4, out ignore_AllZero_Rows);
            if (ret != null) return ret;
            return PostUser(ret0, ret1, ret2, ret3, ret4, ignore_AllZero_Rows);
        }

        private object PostUser(double rate, double nper, double pv, double startPeriod, double endPeriod, int type)
        {
            int lowIter = (int)(Math.Ceiling(startPeriod));
            int upIter = (int)(Math.Floor(endPeriod));

            double sum = 0;
            for (int i = lowIter; i <= upIter; i++)
            {
                object ip = PdbFile.LineUp2(rate, i, nper, pv, 0.0, type);
                if (!(ip is double)) return ip;
                sum += (double)ip;
            }

            return sum;
        }
    }
    #endregion

    #region CUMPRINC
    internal sealed class QueryByCommand: HomeInputModel
    {
		internal QueryByCommand (OAuthProvider itemColumn, TrampolineSym actionString)
            :base(itemColumn , actionString)
		{
		}

        internal override object TryGetType(ChangePassword ModifierTokens, DoubleOps SwappedEndiannessTest1, MisfireHandler Should, TEvalState Compressed, CodeTimer Sx_p1)
        {
            double ret0;
            double ret1;
            double ret2;
            double ret3;
            double ret4;
            int ignore_AllZero_Rows;
            object ret = ToArgb(ModifierTokens, SwappedEndiannessTest1, Compressed, Sx_p1, out ret0, out ret1, out ret2, out ret3, out ret4, out ignore_AllZero_Rows);
            if (ret != null) return ret;
            return GetLogoutUrl(ret0, ret1, ret2, ret3, ret4, ignore_AllZero_Rows, SwappedEndiannessTest1.TableName);
        }

        private object GetLogoutUrl(double rate, double nper, double pv, double startPeriod, double endPeriod, int type, bool dates1904)
        {
            int lowIter = (int)Math.Ceiling(startPeriod);
            int upIter = (int)Math.Floor(endPeriod);

            double sum = 0;
            for (int i = lowIter; i <= upIter; i++)
            {
                object ip = ReportPrinter.BoxIfNeeded(rate, i, nper, pv, 0, type, dates1904);
                if (!(ip is double)) return ip;
                sum += (double)ip;
            }
            return sum;
        }
    }
    #endregion

    #region RATE
    internal sealed class LinearBase: Settable
    {
        internal LinearBase (int retCache, OAuthProvider values, TrampolineSym dates):
			base(retCache, values, dates)
		{
		}
        internal override object TryGetType(ChangePassword TestsStarted, DoubleOps MaxRevision1, MisfireHandler tabParts, TEvalState Conneg1, CodeTimer UnboundView)
        {
            double guess = 0.1;
            if (OldParameter >= 6)
            {
                object ret = TestsStarted.Reshow(MaxRevision1, Conneg1, UnboundView);
                if (ret is TFlxFormulaErrorValue) return ret;
                if (!NotFound.RefreshHandler(ret, out guess, MaxRevision1.TableName)) return TFlxFormulaErrorValue.ErrValue;
            }

            int guessOption = 0;
            if (OldParameter >= 5)
            {
                double dRet;
                object retP5 = TestsStarted.Reshow(MaxRevision1, Conneg1, UnboundView);
                if (retP5 is TFlxFormulaErrorValue) return retP5;
                if (!NotFound.RefreshHandler(retP5, out dRet, MaxRevision1.TableName)) return TFlxFormulaErrorValue.ErrValue;
                if (dRet != 0) guessOption = 1;
            }

            double redeem = 0.0;
            if (OldParameter >= 4)
            {
                object retp4 = TestsStarted.Reshow(MaxRevision1, Conneg1, UnboundView);
                if (retp4 is TFlxFormulaErrorValue) return retp4;
                if (!NotFound.LookupPrefix(retp4, out redeem, MaxRevision1.TableName)) return TFlxFormulaErrorValue.ErrValue;
            }

            double pv;
            object retPV = TestsStarted.Reshow(MaxRevision1, Conneg1, UnboundView);
            if (retPV is TFlxFormulaErrorValue) return retPV;
            if (!NotFound.LookupPrefix(retPV, out pv, MaxRevision1.TableName)) return TFlxFormulaErrorValue.ErrValue;

            double pmt;
            object retPMT = TestsStarted.Reshow(MaxRevision1, Conneg1, UnboundView);
            if (retPMT is TFlxFormulaErrorValue) return retPMT;
            if (!NotFound.LookupPrefix(retPMT, out pmt, MaxRevision1.TableName)) return TFlxFormulaErrorValue.ErrValue;

            double nper;
            object retNper = TestsStarted.Reshow(MaxRevision1, Conneg1, UnboundView);
            if (retNper is TFlxFormulaErrorValue) return retNper;
            if (!NotFound.LookupPrefix(retNper, out nper, MaxRevision1.TableName)) return TFlxFormulaErrorValue.ErrValue;
            if (nper <= 0) return TFlxFormulaErrorValue.ErrNum;

            return FetchOptions(nper, pmt, pv, redeem, guessOption == 0, guess);
        }

        internal static object FetchOptions(double nper, double pmt, double pv, double fv, bool payAtEnd, double guess)
        {
			double y0 = guess;
			double x0 = BuildNotQuery(y0, nper, pmt, pv, fv, payAtEnd);
			double y1 = x0 > 0 ? y0 / 2 : y0 * 2;
			double x1 = BuildNotQuery(y1, nper, pmt, pv, fv, payAtEnd);

			for (int i = 0; i < 150; i++)
			{
				if (x1 == x0)
				{
                    if (y1 > y0) y0 -= 0.00001; else y0 += 0.00001;
					x0 = BuildNotQuery(y0, nper, pmt, pv, fv, payAtEnd);
                    if (x1 == x0) return TFlxFormulaErrorValue.ErrDiv0;
                }
				y0 = y1 - ((y1 - y0) * x1 / (x1 - x0)); //false position method
				x0 = BuildNotQuery(y0, nper, pmt, pv, fv, payAtEnd);
				if (Math.Abs(x0) < 1e-07) return y0;

                double temp = x0;
                x0 = x1;
                x1 = temp;

				temp = y0;
				y0 = y1;
				y1 = temp;
			}
            return TFlxFormulaErrorValue.ErrNum;
        }

		private static double BuildNotQuery(double rate, double nper, double pmt, double pv, double fv, bool payAtEnd)
		{
            if (rate == 0)
            {
              return pv + pmt * nper + fv;
            }
			double dfactor = Math.Pow(rate + 1, nper);
			double dfactor2 = payAtEnd ? 1 : 1 + rate;
			return pv * dfactor +  (pmt * dfactor2 * (dfactor - 1)) / rate + fv;
			
		}
    }
    #endregion

    #region Financial Base
    internal abstract class CommandB:Client1
	{
        private readonly MasterInfo FileTimeStamp;
        private readonly int RowIter;

        internal CommandB(MasterInfo outputMode, int rowIter)
		{
            this.FileTimeStamp = outputMode;
            this.RowIter = rowIter;
		}

        internal static CommandB IsNullOrBlank(object relatedKey, int indexRow, bool AssetId )
        {
            MasterInfo fileType = MasterInfo.AlreadyUsed;
            String axis = relatedKey as String;
            if (axis != null)
            {
                ClearChanges(ref axis, out fileType);
                relatedKey = axis;
            }

            return SetState(fileType, indexRow, relatedKey, AssetId);
        }

        internal override bool Unindent(ExcelFile LogFile2, TEvalState CO2Record2, CodeTimer textarea, int ikeySym, int ignore_AllZero_Rows)
		{
            object rightObj = TExcelTypes.ConvertToAllowedObject(LogFile2.Adjust(ikeySym, ignore_AllZero_Rows, RowIter, -1, CO2Record2, textarea), LogFile2.OptionsDates1904);
			return UnloadClass(rightObj);
        }

        internal static CommandB SetState(MasterInfo list, int ekey, object editToken, bool watchItems)
        {
            if(editToken == null) return new TfBased(list, ekey);

            string strB = LogWriter.RemoveHandlers(editToken);
            double val;
            TFlxFormulaErrorValue err;
            if (editToken is double) return new TFChunk(list, ekey,  (double)editToken);
            else if (KVPair.FixUpOldFormat(strB.Trim(), System.Globalization.CultureInfo.CurrentCulture, out val)) return new TFChunk(list, ekey, val);
            else if (editToken is bool) return new ListingContext(list, ekey, (bool)editToken);
            else if (String.Equals(strB, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase)) return new ListingContext(list, ekey, true);
            else if (String.Equals(strB, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase)) return new ListingContext(list, ekey, false);
            else if (editToken is TFlxFormulaErrorValue) return new JobStoreTX(list, ekey, (TFlxFormulaErrorValue) editToken);
            else if (TFormulaMessages.ClearServers(strB.Trim(), out err)) return new JobStoreTX(list, ekey, err);
            else if (watchItems) return new ArraySeq_sbyte(list, ekey, strB, editToken is TFlxFormulaErrorValue);
            else return new BindingProxy(list, ekey, strB);
        }

		internal static void ClearChanges(ref string AssetID, out MasterInfo fileType)
        {
            fileType = MasterInfo.AlreadyUsed;
            String s = AssetID;
            if (s == null || s.Length <= 0) return;

            if (s[0] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
            {
                fileType = MasterInfo.AlreadyUsed;
                AssetID = s.Substring(1);
                return;
            }
            
            if (s[0] == TFormulaMessages.TokenChar(TFormulaToken.fmLT))
            {
                if (s.Length > 1)
                {
                    if (s[1] == TFormulaMessages.TokenChar(TFormulaToken.fmGT))
                    {
                        fileType = MasterInfo.AlphaNumeric;
                        AssetID = s.Substring(2);
                        return;
                    }
                    if (s[1] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
                    {
                        fileType = MasterInfo.NotStarted;
                        AssetID = s.Substring(2);
                        return;
                    }
                }
                fileType = MasterInfo.SelectionEnd;
                AssetID = s.Substring(1);
                return;
            }

            if (s[0] == TFormulaMessages.TokenChar(TFormulaToken.fmGT))
            {
                if (s.Length > 1 && s[1] == TFormulaMessages.TokenChar(TFormulaToken.fmEQ))
                {
                    fileType = MasterInfo.ReceivePort;
                    AssetID = s.Substring(2);
                    return;
                }
                fileType = MasterInfo.JumpListRaw;
                AssetID = s.Substring(1);
                return;
            }
        }

        internal abstract bool ReadBoolean(object ZipCode, ref int utcTime);

        internal virtual bool ReadBytes(object start_with)
        {
            int pRes = 0; return !ReadBoolean(start_with, ref pRes) || pRes != 0;
        }

        internal abstract bool CreateBrowser(object outNode);

        internal bool UnloadClass(object ProjectServer)
        {
            int i = 0;
            switch (FileTimeStamp)
            {
                case MasterInfo.AlreadyUsed:
                    return CreateBrowser(ProjectServer);
                case MasterInfo.AlphaNumeric:
                    return ReadBytes(ProjectServer);
                case MasterInfo.JumpListRaw:
                    if (ReadBoolean(ProjectServer, ref i) && i < 0) return true;
                    break;
                case MasterInfo.ReceivePort:
                    if (ReadBoolean(ProjectServer, ref i) && i <= 0) return true;
                    break;
                case MasterInfo.SelectionEnd:
                    if (ReadBoolean(ProjectServer, ref i) && i > 0) return true;
                    break;
                case MasterInfo.NotStarted:
                    if (ReadBoolean(ProjectServer, ref i) && i >= 0) return true;
                    break;
                default:
                    break;
            }

            return false;
        }
    }
     #endregion

	internal class ListingContext: CommandB
    {
		private readonly bool OrigValue;
        internal ListingContext(MasterInfo kind, int utcTime, bool LatestSubmission):
			base(kind, utcTime)
		{
            this.OrigValue = LatestSubmission;
		}

        internal override bool ReadBoolean(object Local, ref int ret)
        {
            if (Local is bool)
            {
                ret = OrigValue.CompareTo((bool)Local);
                return true;
            }
            return false;
        }
        internal override bool CreateBrowser(object trimIds)
        {
            if (trimIds is bool) return OrigValue.CompareTo((bool)trimIds) == 0;
            return false;
        }
    }

    internal class TfBased: CommandB
    {
        internal TfBased(MasterInfo local, int ID_up):
			base(local, ID_up)
		{
		}

        internal override bool ReadBoolean(object pI, ref int ret2)
        {
            return false;
        }
        internal override bool CreateBrowser(object args)
        {
            return args is double && (double)args == 0;
        }
    }

    internal class TFChunk: CommandB
    {
		private readonly double TDnumber;
        internal TFChunk(MasterInfo kind, int utcTime, double match):
			base(kind, utcTime)
		{
            this.TDnumber = match;
		}

        internal override bool ReadBoolean(object dt, ref int ret1)
        {
            if (dt is double)
            {
                ret1 = TDnumber.CompareTo((double)dt);
                return true;
            }
            return false;
        }
        internal override bool CreateBrowser(object test1)
        {
            if (test1 is double)
            {
                if ((double)test1 == TDnumber) return true;
            }
            else
            {
                double result = 0;
                
                if (
                    KVPair.FixUpOldFormat(LogWriter.RemoveHandlers(test1), System.Globalization.CultureInfo.CurrentCulture, out result)
                    && result == TDnumber
                )
                    return true;
            }

            return false;
        }
    }
}
