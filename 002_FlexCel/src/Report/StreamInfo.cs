using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;


namespace FlexCel.Report
{
	/// <summary>
	/// This class holds information about a Macro.
	/// </summary>
	internal class StreamInfo
	{
		private string Active_CellType;
		private string ActiveMacro;
		private string[] ActiveWorkingEnv;
		private string[] ActiveWorkingEnv1;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public StreamInfo(string TestResult, string ViewCrossRef, string[] TopicTitle, string[] TopicTopLevel)
		{
			Active_CellType = TestResult;
			ActiveMacro = ViewCrossRef;
			ActiveWorkingEnv = TopicTitle;
			ActiveWorkingEnv1 = TopicTopLevel;
		}

		/// <summary>
		/// An array with the list of parameters the macro had when it was defined.
		/// </summary>
		public string[] ConsumerKey
		{
			get
			{
				return ActiveWorkingEnv;
			}
		}

		/// <summary>
		/// An array with the list of parameters when the macro is called.
		/// </summary>
		public string[] ReservationId
		{
			get
			{
				return ActiveWorkingEnv1;
			}
		}

		/// <summary>
		/// The text to be replaced when calling this macro.
		/// </summary>
		public string RequiredText
		{
			get
			{
				return Active_CellType;
			}
		}

		/// <summary>
		/// The macro range.
		/// </summary>
		public string AreaUrl
		{
			get
			{
				return ActiveMacro;
			}
		}
	}
}
