/*
 * Adds signed deltas to stored positions with range checks, and copies bytes across a chain of
 * WebApiConfig records. OnEndOpen moves through the chain by DataSet, falls back to a QSimAssert
 * source, and advances the caller's record and position by reference, so a later call resumes
 * where this one stopped.
 */
#region Using Directives
using System;

using FlexCel.Core;
using System.Drawing.Text;

#pragma warning disable 1591

#endregion
namespace FlexCel.XlsAdapter
{
    internal static class DateTimeEx
    {

        /// <summary>
        /// Example: a stored 10 plus CanTransform 5 with WatermarkColor 20 writes 15 back as a
        /// ushort; CanTransform -11 gives -1, which is reported as 0 against a limit of 21.
        /// </summary>
        internal static void EmitYieldBreak(byte[] MethodFlags, int ResponseText, int CanTransform, int WatermarkColor, XlsErr IsEmptyTag)
        {
            int l = FlexCel.Core.Preferences.CreateField(MethodFlags, ResponseText) + CanTransform;
            if (l < 0 || l > WatermarkColor)
            {
                XlsMessages.ThrowException(IsEmptyTag, l + 1, WatermarkColor + 1);
            }

            FlexCel.Core.Preferences.InsertAt(MethodFlags, ResponseText, (ushort)l);
        }

        /// <summary>
        /// Same check on a ref int: Iterators 3 plus LastExtent 4 within ContentMD5 10 leaves
        /// Iterators at 7.
        /// </summary>
        internal static void CreateWrapper(ref int Iterators, int LastExtent, int ContentMD5, XlsErr Attendee)
        {
            long ConfigValues = Iterators + LastExtent;
            if (ConfigValues < 0 || ConfigValues > ContentMD5)
            {
                XlsMessages.ThrowException(Attendee, ConfigValues + 1, ContentMD5 + 1);
            }
            Iterators = (int)ConfigValues;
        }

        internal static void OnEndOpen(ref WebApiConfig AppConfig, ref int OpeningBracket, byte[] OverloadedData, int IntoVariable, int AbsolutePath, QSimAssert Invoked)
        {
            int ScheduleState = IntoVariable;
            int AuxBufferLength = 0;
            do
            {
                AuxBufferLength = AppConfig.HasThis - OpeningBracket;
                if (AuxBufferLength < 0)
                {
                    XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
                }

                // Only a used-up record with bytes still owed moves on. A record from Invoked must
                // keep the old CorAppDomain.
                if (AuxBufferLength == 0 && AbsolutePath > 0)
                {
                    OpeningBracket = 0;
                    int OldAppDomain = AppConfig.CorAppDomain;
                    AppConfig = AppConfig.DataSet;
                    if (AppConfig == null && Invoked != null)
                    {
                        AppConfig = Invoked.EmitAttribute();
                        if (AppConfig == null || OldAppDomain != AppConfig.CorAppDomain)
                        {
                            XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
                        }

                        if (AppConfig.CorAppDomain == 2150) OpeningBracket = 14;
                    }
                    if (AppConfig == null)
                    {
                        XlsMessages.ThrowException(XlsErr.ErrReadingRecord);
                    }
                }

                AuxBufferLength = AppConfig.HasThis - OpeningBracket; //Indispensable here.

                int CopyLen = Math.Min(AbsolutePath, AuxBufferLength);
                // A null target just skips bytes. Example: HasThis 10, OpeningBracket 6 and
                // AbsolutePath 7 copy 4 bytes here and 3 from the next record.
                if (OverloadedData != null)
                {
                    Array.Copy(AppConfig.LogRecord, OpeningBracket, OverloadedData, ScheduleState, CopyLen);
                }
                OpeningBracket += CopyLen;
                ScheduleState += CopyLen;
                AbsolutePath -= CopyLen;
            } while (AbsolutePath > 0);
        }

        internal static void ToAssembly(ref WebApiConfig SmtpServer, ref int TenantName, byte[] CanAccept)
        {
            // Reads exactly CanAccept.Length bytes with no fallback source.
            OnEndOpen(ref SmtpServer, ref TenantName, CanAccept, 0, CanAccept.Length, null);
        }
    }
}
