/*
 * Classifies a string once, at construction. ValidateCache sets Tokens.Visitor if any character
 * fails EnumeratorSeq.TestNullKey, and Tokens.DelegateType if any passes
 * WindowsNewLine.ResizeImage; IsAddOn and IsLoaded expose these two flags. Only with DelegateType
 * does ResizeCanvas rebuild ShowTasks and fill both arrays; otherwise ShowTasks is the string
 * itself and the arrays are null.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal struct JobBuilder
		{
		public readonly string FunctionName;

		public string ShowTasks;
		public WeirdType[] CloseTypes;
		public WeirdType[] MetaField;
		public Tokens RegexGreedy;

		public JobBuilder(string IsMetaData)
		{
			FunctionName = IsMetaData;

			RegexGreedy = ValidateCache(IsMetaData); 
			if ((RegexGreedy & Tokens.DelegateType) != 0)
			{
				ShowTasks = WindowsNewLine.ResizeCanvas(IsMetaData, out CloseTypes, out MetaField);
			}
			else
			{
				ShowTasks = FunctionName;
				CloseTypes = null;
				MetaField = null;
			}
		}

		public bool IsAddOn
		{
			get
			{
				return (RegexGreedy & Tokens.Visitor) != 0;
			}
		}

		public bool IsLoaded
		{
			get
			{
				return (RegexGreedy & Tokens.DelegateType) != 0;
			}
		}

		private static Tokens ValidateCache(string OutputCache)
		{
			Tokens ret = Tokens.UsingScopes;

			for (int i = 0; i < OutputCache.Length; i++)
			{
				if (!EnumeratorSeq.TestNullKey(OutputCache[i])) ret |= Tokens.Visitor;
				if (WindowsNewLine.ResizeImage(OutputCache[i])) ret |= Tokens.DelegateType;

				// Scanning stops as soon as the flags equal Tokens.AnalyzedEvent; an empty string
				// yields just Tokens.UsingScopes.
				if (ret == Tokens.AnalyzedEvent) return ret;
			}

			return ret;
		}
		}
	}
