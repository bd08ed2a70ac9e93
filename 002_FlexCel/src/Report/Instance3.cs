/*
 * Data holders for report entries, plus a helper that turns a cell expression into a number.
 * ArrayProvider and KubernetesSpec each store two cell expressions with their context.
 * ArrayProvider's static helper defers to KubernetesSpec.AsToggleValue, which evaluates an
 * expression with zero offsets and converts the result to double. GenericItem holds a list of
 * names, a value and a flag, and IsLoadAddress makes a flagged copy.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
#pragma warning disable 1591

    internal class ArrayProvider
    {
        internal DocumentType FoodOfGrocery;
        internal PluginFixture DbPathDescr;
        internal TOneCellValue Normalize;
        internal TOneCellValue FileSystemRaw;

        internal ArrayProvider(DocumentType documentType, PluginFixture fixture, TOneCellValue firstValue, TOneCellValue secondValue)
        {
            this.FoodOfGrocery = documentType;
            this.DbPathDescr = fixture;
            this.Normalize = firstValue;
            this.FileSystemRaw = secondValue;
        }

        internal static double GetFieldProps(ExcelFile xls, TOneCellValue value)
        {
            return KubernetesSpec.AsToggleValue(xls, value);
        }
    }

    internal class KubernetesSpec
    {
        internal SkillResponses RunningTime;
        internal SkillResponses Cloner;
        internal TOneCellValue Adress;
        internal TOneCellValue CModReqD;

        internal KubernetesSpec(SkillResponses first, SkillResponses second, TOneCellValue firstValue, TOneCellValue secondValue)
        {
            this.RunningTime = first;
            this.Cloner = second;
            this.Adress = firstValue;
            this.CModReqD = secondValue;
        }

        internal static double AsToggleValue(ExcelFile xls, TOneCellValue value)
        {
            if (value == null) return 0;

            TimerMessage result = new TimerMessage();
            result.WcfAccessToken = xls;
            value.OpenSCManager(0, 0, 0, 0, result);
            return Convert.ToDouble(result.Committed2, System.Globalization.CultureInfo.CurrentCulture);
        }
    }

    internal class GenericItem
    {
        internal string[] RecvAsyncs;
        internal object Extern;
        internal bool Saturation;
        public GenericItem(string[] names, object value)
        {
            this.RecvAsyncs = names;
            this.Extern = value;
            Saturation = false;
        }

        public GenericItem(string[] names, object value, bool flag)
        {
            this.RecvAsyncs = names;
            this.Extern = value;
            Saturation = flag;
        }

        /// <summary>
        /// Returns a new item with Saturation set to true and leaves this one unchanged. The names
        /// array is shared with the original, not copied.
        /// </summary>
        internal GenericItem IsLoadAddress()
        {
            return new GenericItem(this.RecvAsyncs, this.Extern, true);
        }
    }
}
