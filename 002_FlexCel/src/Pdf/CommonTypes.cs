/*
 * Collects the annotations of one page and drives them in two passes. CheckEnough calls
 * FinalizeResult on each annotation so each takes its object numbers. It returns those numbers
 * plus whatever the Launchpad adds as one array, or an empty string when both are empty. GetHandle
 * must come afterwards, since each annotation's CalculateJDate writes objects under the numbers
 * taken in the first pass.
 */
using System.Collections.Generic;
using System.Text;
namespace FlexCel.Pdf
{
	internal class CommonTypes
	{
		private readonly List<SystemHeaders> Executed;

		internal CommonTypes()
		{
            Executed = new List<SystemHeaders>();
		}
		
		private int Categories
		{
			get {return Executed.Count;}
		}

		internal bool GetChunk(Launchpad FilterString, int WindowSettings, int AsBytes)
		{
			// Any stored annotation is enough; the Launchpad is asked only when the list is empty.
			if (Categories > 0) return true;
			return FilterString.InfoMessage(WindowSettings, AsBytes);
		}

		internal string CheckEnough(BaseSource TravelTime, AnyActionMatch COMPLETED, Launchpad Question, int BoolProperty, int IsZero)
		{
			StringBuilder Result = new StringBuilder();

			int Count = Categories;
			for (int i = 0; i < Count; i++)
			{
				int Disposed = Executed[i].FinalizeResult(COMPLETED);
				if (i>0) Result.Append(' ');
                Result.Append(TagController.SwitchOverBool(Disposed));
			}

			string Lengths = Question.TryCacheChunk(TravelTime, COMPLETED, BoolProperty, IsZero);
			if (Lengths.Length > 0)
			{
				Result.Append(' ');
				Result.Append(Lengths);
			}

            if (Result.Length == 0) return string.Empty;
			return TPdfTokens.GetString(TPdfToken.OpenArray) + Result + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

        internal void GetHandle(BaseSource PROMPT, AnyActionMatch BusinessPhones, OneRowTable AllLanguages)
		{
			int Count = Categories;
			for (int i = 0; i < Count; i++)
			{
				Executed[i].CalculateJDate(PROMPT, BusinessPhones, AllLanguages);
			}
		}

        internal void InsertLayer(SystemHeaders Questions)
        {
            Executed.Add(Questions);
        }
	}
}
