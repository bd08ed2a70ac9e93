/*
 * Helpers for binary record data. Two of them add an offset to a value and check that the result
 * lies in 0..max, reporting errors with 1-based numbers. The other two copy a byte count that may
 * span a chain of continuing records.
 */
using System;
using System.Data;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class GridFileInfo
    {

        internal static void Interpolate(byte[] InnerScheduler, int EndCharacters, int BundleInit, int IsConditional, XlsErr GuidValue)
        {
            // The stored value plus the offset is checked before being written back as a ushort.
            int ru = OpenInput.MarkAsReserved(InnerScheduler, EndCharacters) + BundleInit;
            if (ru < 0 || ru > IsConditional) MapReader.JobsPaused(GuidValue, ru + 1, IsConditional + 1);
            OpenInput.NewOid(InnerScheduler, EndCharacters, (ushort)ru);
        }

        internal static void AddSuffix(ref int Boolean2, int AddressExample, int ToplevelTypes, XlsErr RecurringId)
        {
            // The sum is formed as long, so an int overflow is caught by the range check instead
            // of wrapping.
            long nv = Boolean2 + AddressExample;
            if (nv < 0 || nv > ToplevelTypes) MapReader.JobsPaused(RecurringId, nv + 1, ToplevelTypes + 1);
            Boolean2 = (int)nv;
        }

        /// <summary>
        /// Copies Tenant bytes to IsoDateUtc from pos on, or only advances the read position when
        /// it is null. When the current record is used up it moves to CancelMessage, or asks
        /// Counter6 for the next one. The next record must have the same OldLineCount as the old
        /// one.
        /// </summary>
        internal static void EvalHsl(ref TagsSample SmtpUserName, ref int AdminDistrict2, byte[] IsoDateUtc, int RouteIndex, int Tenant, Output3 Counter6)
        {
            int pos = RouteIndex;
            int toTrim;

            do
            {
                toTrim = SmtpUserName.VisualTop - AdminDistrict2;
                if (toTrim < 0) MapReader.JobsPaused(XlsErr.ErrReadingRecord);
                if (toTrim == 0 && Tenant > 0)
                {
                    AdminDistrict2 = 0;
                    int oldtype = SmtpUserName.OldLineCount;
                    SmtpUserName = SmtpUserName.CancelMessage;
                    if (SmtpUserName == null && Counter6 != null)
                    {
                        SmtpUserName = Counter6.GetFieldType();
                        if (SmtpUserName == null || oldtype != SmtpUserName.OldLineCount) MapReader.JobsPaused(XlsErr.ErrReadingRecord);
                        if (SmtpUserName.OldLineCount == 2150) AdminDistrict2 = 14; //skip body record
                    }

                    if (SmtpUserName == null) MapReader.JobsPaused(XlsErr.ErrReadingRecord);
                }

                toTrim = SmtpUserName.VisualTop - AdminDistrict2;
                // Copies at most what remains in the current record, and the loop goes on until
                // the full count has been read.
                int Priority = Math.Min(Tenant, toTrim);
                if (IsoDateUtc != null) Array.Copy(SmtpUserName.TypeInfos, AdminDistrict2, IsoDateUtc, pos, Priority);
                AdminDistrict2 += Priority;
                pos += Priority;
                Tenant -= Priority;

            } while (Tenant > 0);
        }

        /// <summary>
        /// Fills the whole array from offset 0; without Counter6, reading past the last chained
        /// record reports an error.
        /// </summary>
        internal static void DoInserts(ref TagsSample EventMinute, ref int SecondsRunning, byte[] CommandSuffix)
        {
            EvalHsl(ref EventMinute, ref SecondsRunning, CommandSuffix, 0, CommandSuffix.Length, null);
        }
    }
}
