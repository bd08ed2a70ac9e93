/*
 * Writes one ExtGState, and an optional soft mask, to a PDF stream. CreateCommand and AcceptsAny
 * write the state's name into content. CreateCommand reserves an object number through
 * LineCurveTool.ReleaseAll on first use. GetItem later writes the dictionary under that number
 * and, when BlendOp has mask text, a second Form XObject holding it.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class NodeEvent: IComparable
	{
		/// <summary>
		/// Appended to the GStatePrefix token to form the name that TypExpression returns.
		/// </summary>
		private int OctalInteger;
		/// <summary>
		/// Object number of the state. It stays 0 until CreateCommand reserves one, and GetItem
		/// writes under whatever value it holds.
		/// </summary>
		private int Adress;

		/// <summary>
		/// A null ShowModuleName means no mask, so GetItem skips both the SMask entry and the form
		/// object.
		/// </summary>
		private UserInfo BlendOp;

		/// <summary>
		/// Written as the BBox value of the mask form.
		/// </summary>
		private string ClientCallback;
		/// <summary>
		/// Object number of the mask form, reserved in GetItem only when mask text exists.
		/// </summary>
		private int DefaultSchema;

		/// <summary>
		/// Written divided by 255.0, so 255 gives 1 and 51 gives 0.2.
		/// </summary>
		private int MaxGeneration;

		//For sorting

		private TPdfToken ReadAs;

		public void AcceptsAny(SimpleSource VimTextBuffer)
		{
			ProfileFields.GetLogoutUrl(VimTextBuffer, TypExpression + " " + ThingService.ScrollToLine(TPdfToken.Commandgs));
		}

		public void CreateCommand(SimpleSource PrefixText, LineCurveTool Conference)
		{
			ProfileFields.CacheLongTime(PrefixText, TypExpression + " ");

			// The number is reserved once and later calls reuse it, so every reference names the
			// same object.
			if (Adress <= 0) Adress = Conference.ReleaseAll();

			SnToolTask.BaseTestMethod(PrefixText, Adress);
		}

		public string TypExpression
		{
			get
			{
				return ThingService.ScrollToLine(TPdfToken.GStatePrefix) + OctalInteger.ToString(CultureInfo.InvariantCulture);
			}
		}

		public void GetItem(SimpleSource Flags64, LineCurveTool ArgumentTypes)
		{
			SnToolTask.Distinct(ArgumentTypes, Flags64, Adress);
			RecordedEvent.ReadInt64(Flags64);
			RecordedEvent.BindProperties(Flags64, TPdfToken.TypeName, TPdfToken.ExtGStateName);
			RecordedEvent.TestSetup(Flags64, ReadAs, LoggedEndpoint.DoBigTest(MaxGeneration / 255.0));

			if (BlendOp.ShowModuleName != null)
			{
				// Reserved here so the G entry of the SMask dictionary can refer to the form
				// before the form itself is written.
				DefaultSchema = ArgumentTypes.ReleaseAll();
				ProfileFields.GetLogoutUrl(Flags64, ThingService.ScrollToLine(TPdfToken.SMaskName));
				RecordedEvent.ReadInt64(Flags64);
				RecordedEvent.BindProperties(Flags64, TPdfToken.TypeName, TPdfToken.MaskName);
				RecordedEvent.BindProperties(Flags64, TPdfToken.SName, TPdfToken.LuminosityName);
				ProfileFields.CacheLongTime(Flags64, ThingService.ScrollToLine(TPdfToken.GName) + " ");
				SnToolTask.BaseTestMethod(Flags64, DefaultSchema);
				RecordedEvent.AddWorkspace(Flags64);
			}

			RecordedEvent.AddWorkspace(Flags64);
			SnToolTask.GetImageBytes(Flags64);

			// The form is written after this object's output ends, as its own object under
			// DefaultSchema.
			if (BlendOp.ShowModuleName != null)
			{
				GetURL(Flags64, ArgumentTypes);
			}
		}

		public void GetURL(SimpleSource IsUnmanaged, LineCurveTool Uppercase)
		{
			SnToolTask.Distinct(Uppercase, IsUnmanaged, DefaultSchema);
			RecordedEvent.ReadInt64(IsUnmanaged);
			RecordedEvent.StartScript(IsUnmanaged, TPdfToken.LengthName, BlendOp.ShowModuleName.Length);
			RecordedEvent.BindProperties(IsUnmanaged, TPdfToken.TypeName, TPdfToken.XObjectName);
			RecordedEvent.BindProperties(IsUnmanaged, TPdfToken.SubtypeName, TPdfToken.FormName);
			RecordedEvent.TestSetup(IsUnmanaged, TPdfToken.BBoxName, ClientCallback);

			ProfileFields.GetLogoutUrl(IsUnmanaged, ThingService.ScrollToLine(TPdfToken.GroupName));
			RecordedEvent.ReadInt64(IsUnmanaged);
			RecordedEvent.BindProperties(IsUnmanaged, TPdfToken.CSName, TPdfToken.DeviceGrayName);
			RecordedEvent.BindProperties(IsUnmanaged, TPdfToken.SName, TPdfToken.TransparencyName);
			RecordedEvent.AddWorkspace(IsUnmanaged);

			// The callback's returned string becomes the Resources value. Without a callback, no
			// Resources entry is written.
			if (BlendOp.NewNode != null)
			{
				ProfileFields.GetLogoutUrl(IsUnmanaged, ThingService.ScrollToLine(TPdfToken.ResourcesName));
				RecordedEvent.ReadInt64(IsUnmanaged);

				ProfileFields.CacheLongTime(IsUnmanaged, BlendOp.NewNode(IsUnmanaged, Uppercase));
				RecordedEvent.AddWorkspace(IsUnmanaged);
			}

			RecordedEvent.AddWorkspace(IsUnmanaged);

			InvalidLogger.ProjectFields(IsUnmanaged);
			ProfileFields.CacheLongTime(IsUnmanaged, BlendOp.ShowModuleName);

			InvalidLogger.SumAggregate(IsUnmanaged);

			SnToolTask.GetImageBytes(IsUnmanaged);
		}

		/// <summary>
		/// Orders states by alpha, then by the alpha operator token, then by mask content and bounding box. Entries
		/// that compare equal can share one state. A non-NodeEvent always sorts first.
		/// </summary>
		public int CompareTo(object Repeatinterval)
		{
			NodeEvent Def = Repeatinterval as NodeEvent;
			if (Def == null) return -1;
			// OctalInteger, Adress and the NewNode callback are never compared. Ordinal
			// String.Compare sorts a null mask text before any text.
			int Result = MaxGeneration.CompareTo(Def.MaxGeneration);
			if (Result != 0) return Result;
			Result = ReadAs.CompareTo(Def.ReadAs);
			if (Result != 0) return Result;
			Result = String.Compare(BlendOp.ShowModuleName, Def.BlendOp.ShowModuleName, StringComparison.Ordinal);
			if (Result != 0) return Result;
			Result = String.Compare(ClientCallback, Def.ClientCallback, StringComparison.Ordinal);
			if (Result != 0) return Result;

			return 0;
		}

		public NodeEvent(int ExtentWidth, int Counter7, TPdfToken IsEmptyElement, UserInfo SequenceID, string ItemType)
		{
			OctalInteger = ExtentWidth;
			MaxGeneration = Counter7;
			ReadAs = IsEmptyElement;
			BlendOp = SequenceID;
			ClientCallback = ItemType;
		}

	}
}
