/*
 * Keeps an ordered list of WagePerson entries and passes each PDF-writing step to every one of
 * them in list order. AddDocument gathers the numbers the entries report into one string,
 * AppRelative and OnDomainUnload forward calls, and DrawGradient and TestVersion12 look only at
 * the first BsonType entry found.
 */
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf
{
	internal class ExpectedMail
	{
		private readonly List<WagePerson> ErrorText;

		internal ExpectedMail()
		{
			ErrorText = new List<WagePerson>();
		}

		internal int LastDocument
		{
			get{return ErrorText.Count;}
		}

		/// <summary>
		/// Entries that return a negative number are left out and the rest are joined with single
		/// spaces. If none remains the result is empty, even for wrapped output; otherwise it is
		/// wrapped in array tokens unless isDefinition is set.
		/// </summary>
		internal string AddDocument(AddNoiseEffect pdf, StringPair tm, bool isDefinition)
		{
			StringBuilder sb = new StringBuilder();
			int last = LastDocument;
			for (int i = 0; i < last; i++)
			{
				int ref1 = ErrorText[i].CmdWhere(pdf, tm, isDefinition);
				if (ref1 >= 0)
				{
					if (sb.Length > 0) sb.Append(" ");
					sb.Append(MvxTraceLevel.FromMember(ref1));
				}
			}

			if (sb.Length == 0) return string.Empty;

			if (isDefinition) return sb.ToString();

			return SizeOf.CreateMiniNode(TPdfToken.OpenArray) + sb.ToString() + SizeOf.CreateMiniNode(TPdfToken.CloseArray);
		}

        internal void AppRelative(AddNoiseEffect pdf, StringPair tm, SparkleConfig docHashtable)
        {
            int last = LastDocument;
            for (int i = 0; i < last; i++) ErrorText[i].GetNext(pdf, tm, docHashtable);
        }

        internal void OnDomainUnload(AddNoiseEffect dict)
        {
            int last = LastDocument;
            for (int i = 0; i < last; i++) ErrorText[i].AllJobs(dict);
        }

        internal void FormatLocation(WagePerson s)
		{
			ErrorText.Add(s);
		}

		internal bool DrawGradient()
		{
			foreach(WagePerson s in ErrorText)
			{
				if (s is BsonType) 
					return true;
			}
			return false;
        }

        internal int TestVersion12(AddNoiseEffect pdf, StringPair tm)
        {
            foreach (WagePerson s in ErrorText)
            {
                BsonType sisV = s as BsonType;
                if (sisV != null)
                    return sisV.ReplaceSelect(pdf, tm);
            }
            // -1 means the list holds no BsonType entry.
            return -1;
        }
	}
}
