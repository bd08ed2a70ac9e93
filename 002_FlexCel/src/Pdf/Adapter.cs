/*
 * Writes the document information dictionary as its own object and builds the producer text that
 * the XMP writer in ListDependency also uses. TestNotSize takes a fresh object number and keeps it
 * in SvgContentType. It then writes the optional text entries, followed by the producer and the
 * creation date. PrepareForEmit is static, so the metadata code calls it without an instance.
 */
using System;

using FlexCel.Core;

using System.Drawing;using FlexCel.Render;using FlexCel.Drawing;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Text;



namespace FlexCel.Pdf
{	
	internal class Adapter : ReplayStorage
	{  
		/// <summary>
		/// Object number of the info dictionary; set before the object is opened and overwritten on
		/// every TestNotSize call.
		/// </summary>
		internal int SvgContentType;
		
		#region Write
		internal void TestNotSize(SimpleObjectC ResponseStatus, ArraySeq_bool CommandNames, TPdfProperties ScopeVariables, DateTime TrueExpression)
		{
            SvgContentType = CommandNames.VerifyToken();
      
      CV_fldattr.SetIsChecked(CommandNames, ResponseStatus, SvgContentType);
			ReplayStorage.InferWithType(ResponseStatus);
			// Title, Author, Subject, Keywords and Creator are each skipped when null or empty,
			// and each written entry is followed by FindModelType with an empty string.
			if (!string.IsNullOrEmpty(ScopeVariables.Title))
			{
				ReplayStorage.DeleteCalendar(ResponseStatus, TPdfToken.TitleName, ScopeVariables.Title);
				TableItem.FindModelType(ResponseStatus, "");
			}
			if (!string.IsNullOrEmpty(ScopeVariables.Author))
			{
				ReplayStorage.DeleteCalendar(ResponseStatus, TPdfToken.AuthorName, ScopeVariables.Author);
				TableItem.FindModelType(ResponseStatus, "");
			}
			if (!string.IsNullOrEmpty(ScopeVariables.Subject))
			{
				ReplayStorage.DeleteCalendar(ResponseStatus, TPdfToken.SubjectName, ScopeVariables.Subject);
				TableItem.FindModelType(ResponseStatus, "");
			}
			if (!string.IsNullOrEmpty(ScopeVariables.Keywords))
			{
				ReplayStorage.DeleteCalendar(ResponseStatus, TPdfToken.KeywordsName, ScopeVariables.Keywords);
				TableItem.FindModelType(ResponseStatus, "");
			}
			if (!string.IsNullOrEmpty(ScopeVariables.Creator))
			{
				ReplayStorage.DeleteCalendar(ResponseStatus, TPdfToken.CreatorName, ScopeVariables.Creator);
				TableItem.FindModelType(ResponseStatus, "");
			}
			string producer = PrepareForEmit();
       if (!string.IsNullOrEmpty(producer))
			{
				ReplayStorage.DeleteCalendar(ResponseStatus, TPdfToken.ProducerName, producer);
				TableItem.FindModelType(ResponseStatus, "");
			}
      				
			// CreationDate is written on every call, taken from TrueExpression through
			// LocationsBag.GetFileSet.
			ReplayStorage.ShowNodes(ResponseStatus, TPdfToken.CreationDateName, LocationsBag.GetFileSet(TrueExpression)); 
			ReplayStorage.ForwardEmail(ResponseStatus);
            CV_fldattr.TestBookmark(ResponseStatus);
		}

		public static string PrepareForEmit()
		{
			string producer = TPdfTokens.GetString(TPdfToken.Producer);
			producer += AssemblyHelper.GetFlexCelAssembly().GetName().Version.ToString();
			return producer;
		}
		#endregion
	}
}
