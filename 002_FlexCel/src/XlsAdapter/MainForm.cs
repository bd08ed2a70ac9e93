/*
 * Gives each full name a unique short name and remembers it, so asking again for the same full
 * name returns the same answer. New short names get a numeric suffix from a counter shared across
 * calls.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MainForm
	{
		internal string AskTaskContent(string AChange, string APtgName, string AValidName, bool IsUsed)
		{
			Qtz205Job Returnvalue;
			// A known full name returns its stored name. IsUsed can set the used mark but never
			// clears it.
			if (ResultsBox.TryGetValue(APtgName, out Returnvalue))
			{
				if (IsUsed) Returnvalue.Mismatch = IsUsed;
				return Returnvalue.DialogId;
			}

			// The proposed name already belongs to another full name, so a numbered name is
			// generated instead.
			foreach (Qtz205Job DialogResult in ResultsBox.Values)
			{
				if (DialogResult.DialogId == AValidName) 
				{
					return GenVarValue(AChange, APtgName, IsUsed);
				}
			}

			ResultsBox.Add(APtgName, new Qtz205Job(AValidName, IsUsed));
			return AValidName;
		}

		internal bool SetIsUsed(string N)
		{
			Qtz205Job Val;
			if (!ResultsBox.TryGetValue(N, out Val)) return false;
            return Val.Mismatch;
		}

		/// <summary>
		/// Returns a Name for the ptg, appending a number to the last string.
		/// </summary>
		internal string GenVarValue(string NewName, string FullPath, bool IsUsed)
		{
			Qtz205Job Val;
			if (ResultsBox.TryGetValue(FullPath, out Val))
			{
				if (IsUsed) Val.Mismatch = IsUsed;
				return Val.DialogId;
			}

            while (QueueMonitor < Int32.MaxValue)
            {
				// The counter is incremented before use and never reset. The first name made from
				// "Col" is "Col1", and if that already exists the next try is "Col2".
				QueueMonitor++;
				string ValidName = NewName + QueueMonitor.ToString(System.Globalization.CultureInfo.InvariantCulture);
				if (!NameExists(ValidName))
				{
					ResultsBox.Add(FullPath, new Qtz205Job(ValidName, IsUsed));
					return ValidName;
				}
			}

			FlxMessages.ThrowException(FlxErr.ErrInternal, new object[0]);
			return "";
 		}

		#region Privates
        private Dictionary<string, Qtz205Job> ResultsBox = new Dictionary<string, Qtz205Job>();
        private int QueueMonitor = 0;

		private bool NameExists(string AName)
		{
			foreach (Qtz205Job Job in ResultsBox.Values)
			{
				if (Job.DialogId == AName) return true;
			}
			return false;
		}
		#endregion
	}	
}
