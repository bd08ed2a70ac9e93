/*
 * Writes the PDF document information dictionary and keeps its object id in Package. The title,
 * author, subject, keywords and creator entries are written only when non-empty. The producer is a
 * token text followed by the executing assembly's version, and the creation date comes from the
 * local clock at the moment of writing.
 */
using System;
using FlexCel.Core;
using System.Drawing.Drawing2D;
using System.Reflection;

namespace FlexCel.Pdf
{
    internal class Application : WritePrepares
    {
        internal int Package;

        internal void TestBitmap(PersonModel tw, Identifier os, TPdfProperties docProperties)
        {
            // The id allocated here is stored in Package and is also the one used to open the
            // object.
            Package = os.AddToSelf(tw);
            Manifest.HasView(tw, Package);

            WritePrepares.TestJoinConfig(tw);
            if (docProperties.Title != null && docProperties.Title.Length > 0) WritePrepares.BuildArc(tw, TPdfToken.TitleName, docProperties.Title);
            if (docProperties.Author != null && docProperties.Author.Length > 0) WritePrepares.BuildArc(tw, TPdfToken.AuthorName, docProperties.Author);
            if (docProperties.Subject != null && docProperties.Subject.Length > 0) WritePrepares.BuildArc(tw, TPdfToken.SubjectName, docProperties.Subject);
            if (docProperties.Keywords != null && docProperties.Keywords.Length > 0) WritePrepares.BuildArc(tw, TPdfToken.KeywordsName, docProperties.Keywords);
            if (docProperties.Creator != null && docProperties.Creator.Length > 0) WritePrepares.BuildArc(tw, TPdfToken.CreatorName, docProperties.Creator);
            
            string producer = OrderStatus.CheckIt(TPdfToken.Producer);
            producer += Assembly.GetExecutingAssembly().GetName().Version.ToString();
            if (producer != null && producer.Length > 0) WritePrepares.BuildArc(tw, TPdfToken.ProducerName, producer);
            
            // DateTime.Now is local time, so the stored date depends on the machine's time zone.
            DateTime now = DateTime.Now;
            WritePrepares.LoadResources(tw, TPdfToken.CreationDateName, PhoneNumber.Array2(now));
            WritePrepares.CompleteItem(tw);
            Manifest.PrintString(tw);
        }
    }
}
