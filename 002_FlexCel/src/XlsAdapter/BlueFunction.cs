/*
 * Holds three integer fields, serializes them as a 6-byte record body, and orders instances by the
 * first field only. The constructor can pass the third field through VBParser.ParsePostValue;
 * GetBsonBuilder copies with that step off. TryResolve writes a value from VBParser.DeleteFile
 * instead of the stored third field.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class BlueFunction: InvalidFilter2, System.IComparable
    {
		internal int OldPosition;

		internal int IndentString;

		internal int DoKeywordRole;

		internal BlueFunction(int BeginRegex, int WebRootUrl, int AsRegex, bool HResult, bool AttemptedValue)
            : base(AttemptedValue)
		{
			OldPosition = BeginRegex;
			IndentString= WebRootUrl;

            // When HResult is false the third value is stored as given.
            if (HResult)
                DoKeywordRole = VBParser.ParsePostValue(AsRegex);
            else
            DoKeywordRole = AsRegex;

		}

        internal BlueFunction GetBsonBuilder()
        {
            // Passes false for HResult so the copied DoKeywordRole is not converted a second time.
            return new BlueFunction(OldPosition, IndentString, DoKeywordRole, false, OutputBus);
        }


		internal override byte[] TryResolve()
		{
			// Three two-byte slots at offsets 0, 2 and 4.
			byte[] retval = new byte[6];
			VBParser.WriteDOSHeader(OldPosition);
			VBParser.ReplaceMode1(IndentString);
			int tmp = 			VBParser.DeleteFile(DoKeywordRole);
			TChartFontIndexRecord.VisitColor(retval, 0, OldPosition);
			TChartFontIndexRecord.VisitColor(retval, 2, IndentString);
			TChartFontIndexRecord.VisitColor(retval, 4, tmp);
            return retval;
		}

        internal override int ImplClassName
		{
            get { return OldPosition; }
		}

        internal override int UrlPrefix
		{
            get { return IndentString; }
		}

        internal override int DelegateToken
		{
            get { return DoKeywordRole; }
		}

		#region IComparable Members

		/// <summary>
		/// Only OldPosition decides the order, so two instances with equal OldPosition compare as 0
		/// even if their other fields differ. The cast throws if ViewType is not a BlueFunction.
		/// </summary>
		public int CompareTo(object ViewType)
		{
			BlueFunction other= (BlueFunction) ViewType;
			if (OldPosition < other.OldPosition) return -1;
			if (OldPosition > other.OldPosition) return 1;
			return 0;
		}

		#endregion

		protected override int ThenHasOne()
		{
			return OldPosition;
		}

		protected override void IsDigit2(int KeepDragging)
		{
			OldPosition = KeepDragging;
		}
    }
}
