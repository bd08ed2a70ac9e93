/*
 * Base for PDF function objects that share FunctionType, Domain and Range. Write emits these
 * common entries, then calls ReadValue so a subclass adds its own dictionary entries, and calls
 * FinishWriting after the dictionary closes. Equality and hashing go by content, so functions with
 * matching type and arrays compare equal. The object id is reserved once and then reused.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Pdf
{
	#region Tint Function
	internal abstract class TintFunction : IComparable
	{
        protected readonly int Ftype;
		public int ObjId;
        protected double[] Domain;
        protected double[] Range;
		
		protected abstract void ReadValue(PdfStream val, PdfWriter writer, bool isInteger);

		protected TintFunction(int ftype, double[] domain, double[] range)
		{
            Ftype = ftype;
            this.Domain = domain;
            this.Range = range;
		}

        #region IComparable Members

        /// <summary>
        /// Orders by function type, then Domain, then Range; subclasses override this to compare
        /// their own fields.
        /// </summary>
        public virtual int CompareTo(object other)
        {
            TintFunction tf = other as TintFunction;
            if (tf == null) return 1;

            int res = Ftype.CompareTo(tf.Ftype);
            if (res != 0) return res;

            res = ArrayComparer.CompareArrays(Domain, tf.Domain);
            if (res != 0) return res;

            res = ArrayComparer.CompareArrays(Range, tf.Range);
            if (res != 0) return res;

            return 0;
        }

        #endregion

        /// <summary>
        /// Equality is defined through CompareTo, so overrides of CompareTo also change Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (CompareTo(obj) == 0);
        }

        /// <summary>
        /// Hashes the array contents, so two equal-content arrays give the same hash.
        /// </summary>
        protected static int GetHashCode(double[] array)
        {
            if (array == null) return 0;
            int res = 17;
            unchecked
            {
                // Example: for [0, 1] the result is (17*31 + h0)*31 + h1; unchecked lets it wrap
                // instead of overflowing.
                foreach (double d in array) res = res * 31 + d.GetHashCode();
            }
            return res;
        }

        public override int GetHashCode()
        {
            return HashCoder.GetHash(new int[] { Ftype.GetHashCode(), GetHashCode(Domain), GetHashCode(Range) });
        }

        public void Write(PdfStream val, PdfWriter writer, bool isInteger)
        {
            GetObjId(writer);
            ObjectWriter.BeginObj(writer, val, ObjId);
            PdfDict.WriteStart(val);

            PdfDict.WriteIntProp(val, TPdfToken.FunctionTypeName, this.Ftype);
            if (this.Domain != null) PdfDict.WriteProp(val, TPdfToken.DomainName, PdfNumber.GetArray(Domain, true));
            if (this.Range != null) PdfDict.WriteProp(val, TPdfToken.RangeName, PdfNumber.GetArray(Range, true));

            ReadValue(val, writer, isInteger);

            PdfDict.WriteEnd(val);
            // Runs after the dictionary is closed but before EndObj, so a subclass can write
            // content that follows the dictionary.
            FinishWriting(val, writer, isInteger);
            ObjectWriter.EndObj(val);
        }

        protected virtual void FinishWriting(PdfStream val, PdfWriter writer, bool isInteger)
        {
        }

		internal void GetObjId(PdfWriter writer)
        {
            // Zero means unassigned; later calls keep the first id.
            if (ObjId == 0) ObjId = writer.NextObj();
        }
	}
    #endregion
}
