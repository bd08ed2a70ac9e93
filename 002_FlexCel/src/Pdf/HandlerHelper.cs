using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds a list of characters, and it's respective actual text.
    /// </summary>
    internal class NewDelegate
    {
		private readonly Dictionary<ushort, double>EnqueuedKeys;
		private const int Participants = 1000;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public NewDelegate()
		{
			EnqueuedKeys = new Dictionary<ushort, double>();
		}

		/// <summary>
		/// Sets a character and its actual text. If the character was already set, it is not changed.
		/// </summary>
		/// <param name="Decorator">Unicode index of a character.</param>
		/// <param name="NextActionTime">Actual text index of the character. 
		/// The default value is 1000.</param>
		public void AsWrite(ushort Decorator, double NextActionTime)
		{
			// The first value set for a character wins, and later calls for the same character are
			// ignored.
			if (EnqueuedKeys.ContainsKey(Decorator)) return;
			EnqueuedKeys[Decorator] = NextActionTime;
		}

		/// <summary>
		/// Default value for ActualTextIndex.
		/// </summary>
		public int GetDatabase()
		{
			return Participants;
		}


		/// <summary>
		/// Returns a list of characters and its respective ActualText number.
		/// </summary>
		public string ResetColor()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(TPdfTokens.GetString(TPdfToken.OpenArray));

			// Keys are sorted because ranges and arrays below are only valid over ascending,
			// consecutive character codes.
			TimeoutHandler keys = new TimeoutHandler(EnqueuedKeys.Keys);
			keys.Sort();

			if (keys.Count > 0)
			{
				int previous = Convert.ToInt32(EnqueuedKeys[keys[0]], CultureInfo.InvariantCulture);
				int count = 0;
				int pos = Convert.ToInt32(keys[0]);
				bool InArray = false;
				bool declared = false;

				// The loop runs one past the end, so the last pending run gets written out.
				for (int i = 1; i <= keys.Count; i++) //will add another key at the end, to ensure all gets dumped.
				{
					ushort current = i == keys.Count ? keys[i - 1] : keys[i]; 
					int iactualtext = Convert.ToInt32(EnqueuedKeys[current]);
					if (iactualtext != previous || i == keys.Count)
					{
						// A run longer than one character whose values are all the same is written
						// as a range, "first last value".
						if (count + 1 < i)
						{
							if (InArray) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
							InArray = false;
							// Runs that use the default value 1000 are left out, so only
							// characters with a set value are listed.
							if (previous != Participants)
							{
								int add = 1;
								// On the extra final pass, current is the last key itself rather
								// than the key after the run, so nothing is subtracted.
								if (i == keys.Count) add = 0;
								sb.Append(PartitionKind.FileHandler((object)pos) + " " + PartitionKind.FileHandler(Convert.ToInt32(current - add).ToString() + " "));
								sb.Append(previous.ToString() + TPdfTokens.NewLine);
							}
						}
						else 
						{
							// Single characters are grouped into "start [v1 v2 ...]" arrays, and a
							// new array is opened only when the codes stop being consecutive.
							if (!declared)
							{
								if (InArray) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
								InArray = false;
								sb.Append(Convert.ToInt32(pos).ToString() + " " + TPdfTokens.GetString(TPdfToken.OpenArray));
								InArray = true;
							}
							else
							{
								sb.Append(' ');
							}
							sb.Append(previous);
						}

						// For example, keys 65 and 66 give declared = true, so 66 joins the array
						// that 65 started.
						declared = (pos + 1 == current);
						pos = current;
						count = i;
						previous = iactualtext;
					}
				}
				if (InArray) sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.NewLine);
			}

			sb.Append(TPdfTokens.GetString(TPdfToken.CloseArray));

			return sb.ToString();
		}
	}

	internal class ConstantTable
    {
		internal Dictionary<int, int> ExactArity = new Dictionary<int, int>();

		internal int[] PopulateForm()
		{
			// Values must be a dense set of indexes from 0 to Count - 1, or the writes below go
			// out of range.
			int[] ret = new int[ExactArity.Count];
			foreach (int a in ExactArity.Keys)
			{
				ret[ExactArity[a]] = a;
			}
			return ret;
		}

		internal bool LineDown2(int WhenEmpty)
		{
			return ExactArity.ContainsKey(WhenEmpty);
		}

		public int MinCount
		{
			get{return ExactArity.Count;}
		}

		internal bool GetPEKind(int Unlucky, out int Shopping)
		{
			return ExactArity.TryGetValue(Unlucky, out Shopping);
		}

		internal void RemoveRange(int NamedProperty, int ErrorText)
		{
			// Dictionary.Add throws if the key is already present, so each key can be registered
			// only once.
			ExactArity.Add(NamedProperty, ErrorText);
		}
		internal void NotEmpty(int Variadic, int SQLite, ActivityEx EventHubName)
        {
			RemoveRange(Variadic, SQLite);
            BoolObjNull.PromptToLogin(SQLite, EventHubName);
        }
        internal ModelType BoolObjNull = new ModelType();

		/// <summary>
		/// Returns 0 when the table is empty or every key is negative.
		/// </summary>
		internal int SetupPut()
        {
			int ret = 0;
			foreach (int a in ExactArity.Keys)
			{
				if (a > ret) ret = a;
			}
			return ret;
        }


		internal void GetFunctions(MySqlDialect ByStreams)
		{
			foreach(int a in ExactArity.Keys)
            {
				ByStreams.Add((uint)a);
            }
		}
	}
}
