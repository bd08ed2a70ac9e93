/*
 * Writes the document information dictionary and builds the producer string shared with the XMP
 * metadata. AssertSingle reserves a fresh id and keeps it in AllOperations. It writes Title,
 * Author, Subject, Keywords, Creator and Producer only when each is non-empty, and CreationDate
 * always.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class FindByTask : NamingStyle
    {
        #region Fields
        /// <summary>
        /// Id of the information object, replaced by a newly reserved id on each AssertSingle call
        /// and readable afterwards.
        /// </summary>
        internal int AllOperations;
        #endregion

        #region Public Methods
        internal void AssertSingle(AbstractParser pw, LayerActions objStm, TPdfProperties docProps, DateTime valueDateTime)
        {

            AllOperations = objStm.JValueEquals();
            Refund.EndBreakLease(objStm, pw, AllOperations);

            NamingStyle.GetPort(pw);

            if (docProps.Title != null && docProps.Title.Length > 0)
            {
                NamingStyle.GetProxy(pw, TPdfToken.TitleName, docProps.Title);
                ChaserCaughtUp.EmitDispose(pw, ""); 
            }

            if (docProps.Author != null && docProps.Author.Length > 0)
            {
                NamingStyle.GetProxy(pw, TPdfToken.AuthorName, docProps.Author);
                ChaserCaughtUp.EmitDispose(pw, "");
            }

            if (docProps.Subject != null && docProps.Subject.Length > 0)
            {
                NamingStyle.GetProxy(pw, TPdfToken.SubjectName, docProps.Subject);
                ChaserCaughtUp.EmitDispose(pw, "");
            }

            if (docProps.Keywords != null && docProps.Keywords.Length > 0)
            {
                NamingStyle.GetProxy(pw, TPdfToken.KeywordsName, docProps.Keywords);
                ChaserCaughtUp.EmitDispose(pw, "");
            }

            if (docProps.Creator != null && docProps.Creator.Length > 0)
            {
                NamingStyle.GetProxy(pw, TPdfToken.CreatorName, docProps.Creator);
                ChaserCaughtUp.EmitDispose(pw, "");
            }


            // The same text used for the XMP Producer and softwareAgent, so the dictionary and the
            // metadata agree.
            string producer = ReadComment(); 
            if (producer != null && producer.Length > 0)
            {
                NamingStyle.GetProxy(pw, TPdfToken.ProducerName, producer);
                ChaserCaughtUp.EmitDispose(pw, "");
            }



            // Written for every document, from the date passed in.
            NamingStyle.WriteName(pw, TPdfToken.CreationDateName, TPdfDate.FormatDate(valueDateTime));
            
            
            NamingStyle.AddParameter(pw);

            Refund.SpeedTest(pw);

        }

        public static string ReadComment()
        {
            string s = CommandBinder.GetAccessToken(TPdfToken.Producer);
            s += FlexCel.Core.FieldBinder.NumberComplex().GetName().Version.ToString();
            return s;
        }
        #endregion

    }
}
