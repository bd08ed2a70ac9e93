/*
 * Holds small helper types for reading cell data and document properties. ServiceElement orders by
 * Phrase alone. StateRange turns a zero-padded byte buffer into a string, either as UTF-16 or
 * through the supplied decoder. QnADialog gathers manager, company, template and a base64
 * link-base custom property from a workbook. OrderForm is a string-and-number value with
 * field-wise equality.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Text;
using SharedCode;

namespace FlexCel.XlsAdapter
{
    #region ServiceElement

    internal struct ServiceElement: IComparable
    {
        internal uint Granted;
        internal uint Phrase;

        #region IComparable Members

        public int CompareTo(Object OrderedNodes)
        {
            // Any value compares as -1 against null; otherwise only Phrase decides the order, and
            // Granted is ignored.
            if (OrderedNodes == null) return -1;

            ServiceElement p = (ServiceElement)OrderedNodes;
            return this.Phrase.CompareTo(p.Phrase);
        }

        #endregion
    }

    #endregion

    #region StateRange
    internal class StateRange
    { 
        internal byte[] BannerArt;
        internal bool CbProlog;

        internal StateRange(byte[] Data, bool IsUnicode)
        {
            this. BannerArt = Data;
            this.CbProlog = IsUnicode;
        }

        
        internal string GivenBundle(AfterPipeline WasProcessed)
        {
            int tam;
            if (this.CbProlog)
            {
                // Trailing zero bytes are dropped in pairs so no UTF-16 unit is split. For
                // example, 41 00 42 00 00 00 keeps 4 bytes and decodes to "AB", while all-zero
                // data gives an empty string.
                tam = this.BannerArt.Length;
                while (tam > 1 && this.BannerArt[tam - 1] == 0 && this.BannerArt[tam - 2] == 0) tam -= 2;
                if (tam == 0) return String.Empty;
                return System.Text.Encoding.Unicode.GetString(this.BannerArt, 0, tam);
            }
            // Single-byte data drops trailing zeros one at a time and passes the first tam bytes
            // to LookupAlias for decoding.
            tam = this.BannerArt.Length;
            while (tam > 0 && this.BannerArt[tam - 1] == 0) tam--;
            if (tam == 0) return String.Empty;
            return WasProcessed.LookupAlias(this.BannerArt, tam);
        }
  
    }
    #endregion

    #region OperatorMethod
    internal sealed class OperatorMethod: Dictionary<uint, JsonMessage>
    {
    }

    #endregion

    #region GenericReader

    internal class GenericReader
    {

        internal Launchpad2 ResolverType;
        internal QnADialog CurrentHandler;
        internal SkillDialog QueueLock;

        /// <summary>
        /// Clears all three references together.
        /// </summary>
        internal void RaiseEventPair()
        {
            ResolverType = null;
            CurrentHandler = null;
            QueueLock = null;
        }
    }
    #endregion

    #region QnADialog
    internal class QnADialog
    {
        public string ReaderType;
        public string Orange;
        public string ItemsMoved;
        public string PreLiteral;

        /// <summary>
        /// Properties are read through TestAsDouble and turned into strings with Convert.ToString;
        /// the link base comes from the "_PID_LINKBASE" custom property.
        /// </summary>
        internal static QnADialog AddEntryMethod(ExcelFile Xls)
        {
            QnADialog Result = new QnADialog();
            Result.ReaderType = Convert.ToString(Xls.TestAsDouble(TPropertyId.Manager));
            Result.Orange = Convert.ToString(Xls.TestAsDouble(TPropertyId.Company));
            Result.ItemsMoved = Convert.ToString(Xls.TestAsDouble(TPropertyId.Template));

            TDocumentCustomProperty LinkBase = Xls.DoKeyPress("_PID_LINKBASE");
            Result.PreLiteral = ReadFieldRVA(LinkBase);
            return Result;
        }

        internal static string ReadFieldRVA(TDocumentCustomProperty Prop)
        {
            // The value is base64 of UTF-16 text padded with zeros. Trailing 00 00 pairs are
            // stripped before decoding, and an empty value or all-zero data gives "".
            if (!string.IsNullOrEmpty(Prop.Value))
            {
                byte[] Data = Convert.FromBase64String(Prop.Value);
                int tam = Data.Length;
                while (tam > 1 && Data[tam - 1] == 0 && Data[tam - 2] == 0) tam -= 2;
                if (tam > 0) return Encoding.Unicode.GetString(Data, 0, tam);
            }
            return "";
        }
    }
    #endregion

    #region OrderForm
    internal partial struct OrderForm
    {
        public string TaskGeneric;
        public int Splorg;

        public OrderForm(string Str, int Num)
        {
            TaskGeneric = Str;
            Splorg= Num;
        }

        public override bool Equals(object Obj)
        {
            OrderForm o;
            if (!FlxUtils.IsValType<OrderForm>(Obj, out o)) return false;

            // Anything that is not an OrderForm is unequal; otherwise both fields decide through
            // ==.
            return this == o;
        }

        public static bool operator ==(OrderForm l, OrderForm r)
        {
            return l.TaskGeneric == r.TaskGeneric && l.Splorg == r.Splorg; 
        }

        public static bool operator !=(OrderForm l, OrderForm r)
        {
            return l.TaskGeneric != r.TaskGeneric || l.Splorg != r.Splorg;   
        }

        /// <summary>
        /// Uses the same two fields that == compares.
        /// </summary>
        public override int GetHashCode()
        {
            return LogLevel.TestReplaceAll(TaskGeneric, Splorg);
        }
    }
    #endregion
}
