/*
 * An Aggregate-type report value that reads one cell from a table's GlobalData. GetPeopleXDoc
 * takes a table name, an optional row expression, a required column expression and an optional
 * fallback. The table is found in the DataBag chain, or created and linked in. Each output
 * evaluates the row, or uses the table's Counter4 when no row is given, and the column. It then
 * stores either the fallback or the table value in BlobIndex.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Report
{
	internal class Unsubscribe : CustomLanguage
	{
		#region Constructors
		protected Unsubscribe(string ImportFile, TOneCellValue SegueArgs, DataBag GuidString, Sprite StateRotation, Sprite HtmlEncoding, TRichString DesktopProperties, TValueType IfExistsAccess) : base(ImportFile, IfExistsAccess)
		{
			HresizeCursor = GuidString;
			NeverVerify = HtmlEncoding;
			Replies = StateRotation;
			ReturnTo = DesktopProperties;
		}
		
		#endregion

		internal static CustomLanguage GetPeopleXDoc(ExcelFile Quoted, TextEventArgs Formatters, int ParametersList, TOneCellValue StateRestore, TRichString PropertyDescription, TRichString DestinationColumnNames, DataBag Menus, FlexCelReport MessagesMissing)
		{
			TRichString[] args = new TRichString[4];
			ToUnixTime.GetFileStream(PropertyDescription, DestinationColumnNames, args, true);
			// The fourth slot may stay null; it becomes the fallback for out-of-range indexes.
			if (args[0] == null || args[1] == null || args[2] == null) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, PropertyDescription.ToString());
			string pName = args[0].ToString().Trim();
			string fy = args[1].ToString().Trim();
			string dpt = args[2].ToString().Trim();
			// The row text may be empty, which leaves the row Sprite null; the name and column
			// text must not be empty.
			if (pName.Length == 0 || dpt.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, PropertyDescription.ToString());
			DataBag dataVarForm = Menus;
            while (dataVarForm != null && !string.Equals(dataVarForm.IsEmptyTag, pName, StringComparison.CurrentCultureIgnoreCase)) dataVarForm = dataVarForm.WindowTitle;
			if (dataVarForm == null || dataVarForm.LocalType == null)
			{
				OpenIdButton _types = MessagesMissing.RuleFor(pName, pName);
				dataVarForm = new DataBag(ITemplateItem.AppendPolygon(MessagesMissing), _types.Passivate(Menus, MessagesMissing.StartMouseXY, MessagesMissing.Unresolved), Menus, new TXlsCellRange(1,1,1,1), pName, ExceptionData.LabelToCfNode, false, pName, false);
				if (Menus != null) Menus.IntoKeyword.BaseInvocation(dataVarForm);
			}
			Sprite position = string.IsNullOrEmpty(fy) ? null : new Sprite(fy, Quoted, Menus, MessagesMissing, Formatters);
            Sprite width = new Sprite(dpt, Quoted, Menus, MessagesMissing, Formatters);
            // The optional row Sprite becomes Replies and the column Sprite becomes NeverVerify,
            // matching the constructor's parameter order.
            return new Unsubscribe(Convert.ToString((string)PropertyDescription, CultureInfo.CurrentCulture), StateRestore, dataVarForm, position, width, args[3], TValueType.Aggregate);
		}

		protected override void OutputToJson(int PortNumber, int ApiKey, int AddProtections, int ConnectionString, IsExpression VerticalText)
		{
			VerticalText.DomainLength = PixAutoHide;
			GlobalData LocalType = HresizeCursor.LocalType;
			object RightIdent = Replies == null ? (object)(double)HresizeCursor.LocalType.Counter4 : Replies.GetTableOk(PortNumber, ApiKey, AddProtections, ConnectionString, VerticalText.MinLine, VerticalText.ProjectionId);
			// The row must come out as a double, so a text result raises ErrInvalidRow.
			// Convert.ToInt32 then rounds it, with halves going to even.
			if (!(RightIdent is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, RoundFixture.MakeTreeNode(RightIdent));
			int rowToUse = Convert.ToInt32(RightIdent, CultureInfo.CurrentCulture);
			int colToUse = -1;

			object colValue = NeverVerify.GetTableOk(PortNumber, ApiKey, AddProtections, ConnectionString, VerticalText.MinLine, VerticalText.ProjectionId);
			if (colValue is double)
				colToUse = Convert.ToInt32(colValue, CultureInfo.CurrentCulture);
			else colToUse = LocalType.BeginLoadState(RoundFixture.MakeTreeNode(colValue));

			// Out-of-range indexes give the fallback when one exists; without one, the read goes
			// ahead with the bad indexes. Both the row and the column bound exclude the last value.
			if (rowToUse < 0 || rowToUse >= LocalType.Lastname || colToUse < 0 || colToUse >= LocalType.Verifier)
			{
				if (ReturnTo != null)
				{
					VerticalText.BlobIndex = ReturnTo;
					return;
				}
			}
			
			VerticalText.BlobIndex = LocalType.LoadComments(rowToUse, colToUse);
		}
		
		/// <summary>
		/// The table bag; its LocalType is read again on every output.
		/// </summary>
		protected DataBag HresizeCursor;
		protected Sprite NeverVerify;
		private TRichString ReturnTo;

		protected Sprite Replies;
	}
}
