/*
 * A link annotation whose action is written as a separate object. The constructor keeps the link
 * text raw for Contents and also as a PDF string. ProcessPackage reserves the action's object
 * number; RenderContacts refers to it and TestCInt64Id then writes that object, so ProcessPackage
 * has to run before RenderContacts.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FlexCel.Core;
using System.Drawing;using FlexCel.Render;using FlexCel.Drawing;
namespace FlexCel.Pdf
{
	internal class TriggerEchoJob : SessionTypes
	{
		private readonly string FilenameRegex;
		private readonly string LineTree;
		/// <summary>
		/// Action object number; it stays 0 until ProcessPackage assigns it.
		/// </summary>
		private int VolatileInt;

		internal TriggerEchoJob(double Separator, double ReplayFrom, double Telescope, double DBPassword, string FormattingMode) : base(Separator, ReplayFrom, Telescope, DBPassword) 
		{
			// The text is ASCII-encoded and run through NotHandled.ForwardTo before being wrapped
			// in the OpenString and CloseString tokens.
			byte[] stream = NotHandled.ForwardTo(EncodingHelper.ASCII.GetBytes(FormattingMode));
			FilenameRegex = TPdfTokens.GetString(TPdfToken.OpenString) + EncodingHelper.ASCII.GetString(stream, 0, stream.Length) + TPdfTokens.GetString(TPdfToken.CloseString);
			LineTree = FormattingMode;
		}

		internal override int ProcessPackage(ArraySeq_bool AlwaysVisible)
		{
			base.ProcessPackage(AlwaysVisible);
			VolatileInt = AlwaysVisible.VerifyToken();
			return CommitSettings;
		}

		internal override void RenderContacts(SimpleObjectC TotalBytes, ArraySeq_bool SpaRoom6, GROUP_AFFINITY StorageSize)
		{
			GetDirectories(TotalBytes, SpaRoom6);
			ReplayStorage.CreateEventA(TotalBytes, TPdfToken.SubtypeName, TPdfToken.LinkName);
			ReplayStorage.ShowNodes(TotalBytes, TPdfToken.AName, CV_fldattr.GetNextBatch(VolatileInt));
			ReplayStorage.DeleteCalendar(TotalBytes, TPdfToken.ContentsName, LineTree);

			Compare(TotalBytes, SpaRoom6);
			TestCInt64Id(TotalBytes, SpaRoom6);
		}

		private void TestCInt64Id(SimpleObjectC MultiMedia, ArraySeq_bool Component2)
		{
			CV_fldattr.SetIsChecked(Component2, MultiMedia, VolatileInt);
			ReplayStorage.InferWithType(MultiMedia);

			// The action body is the LinkData format, filled with the wrapped string as its only
			// argument.
			TableItem.Authenticate(MultiMedia, string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.LinkData), FilenameRegex));
			ReplayStorage.ForwardEmail(MultiMedia);
			CV_fldattr.TestBookmark(MultiMedia);
		}
	}
}
