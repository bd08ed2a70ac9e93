using System.Text;
using FlexCel.Core;
using System.Runtime.CompilerServices;
using System.IO;

namespace FlexCel.Render
{
#if MONOTOUCH
	[Preserve(AllMembers = true)]
#endif
	internal class ChainsawTarget
	{
		internal ExcelFile FieldMarshals;
		internal string PopAll;
		internal int Opcode;
		internal TXlsCellRange[] IsSingleProc;
		internal TObjectIndex LerpColors;
		internal bool Registrations;

		#region Constructors
		internal ChainsawTarget(ExcelFile xls, string fileName, int mode, TXlsCellRange[] printRange, TObjectIndex saveCommand, bool flag)
		{
			FieldMarshals = xls;
			PopAll = fileName;
			Opcode = mode;
			IsSingleProc = printRange;
			LerpColors = saveCommand;
			Registrations = flag;
		}
		#endregion

		#region Private Methods
		internal AnyEnumerable TDivEx(TextWriter tw)
		{
			AnyEnumerable Result = new AnyEnumerable(tw, PopAll);
			return Result;
		}

		#endregion
	}

	internal class AnyEnumerable
	{
		public string XmlIdentifier;
		public TextWriter ErrorHandlers;

		public AnyEnumerable()
		{
		}

		public AnyEnumerable(TextWriter tw, string xmlFileName)
		{
			XmlIdentifier = xmlFileName;
			ErrorHandlers = tw;
		}

		public System.Text.Encoding IfMatch
		{
			get {return ErrorHandlers.Encoding;}
		}

		#region Internal Methods
		internal void SetChildByRole()
		{
			if (ErrorHandlers != null) ErrorHandlers.Dispose();
			ErrorHandlers = null;
		}
		#endregion

	}
}
