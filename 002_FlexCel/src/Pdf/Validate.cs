using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Allows to add items to a list.
	/// </summary>
	/// <remarks>
	/// It performs the array values compression. For example, when flushing instead of /Widths[16 7 0 17 7 0] it would flush /Widths [16 17 7 0]. Note that
	/// this does not work with duplicate array items.
	/// </remarks>
	internal class Validate
	{
		//Because this is a hashtable, all items must be different. When values are the same we use compression to represent this.

		private Dictionary<ushort, double> OnStage;
		/// <summary>
		/// Width that ranges leave out, most likely the default width.
		/// </summary>
		private const int PipelineKey = 1000; 
		public Validate()
		{
			OnStage = new Dictionary<ushort, double>();
		}

		public void OnConnection(ushort MethodDefSig, double DataSource)
		{
			// Keeps the first width added for a glyph; later ones are ignored.
			if (OnStage.ContainsKey(MethodDefSig))
				return;
			
			OnStage[MethodDefSig] = DataSource;
		}

		public int PutUser()
		{
			return  PipelineKey;
		}
				
		public string ValidateFloat()
		{

			StringBuilder Result = new StringBuilder();
			Result.Append(Subscriptions.FixupElement(TPdfToken.OpenArray));

			Derived keys = new Derived(OnStage.Keys);

			keys.Sort();
			// An empty table gives "[]".
			if (keys.Count <= 0)
			{
				Result.Append(Subscriptions.FixupElement(TPdfToken.CloseArray));
				return Result.ToString();
			}

			int LastValue = Convert.ToInt32(OnStage[keys[0]], CultureInfo.InvariantCulture);

			int FirstRunKey = 0;
			int FirstRun = Convert.ToInt32(keys[0]);
			bool AddSpace = false;
			bool OpenArray = false;
			// Runs one step past the end, so the last run gets flushed.
			for (int i = 1; i <= keys.Count; i++)
			{
				ushort Key = i == keys.Count? keys[i - 1] : keys[i];

				int CurrentValue = Convert.ToInt32(OnStage[Key]);

				if (CurrentValue != LastValue || i == keys.Count)
				{
					// Two or more glyphs in a row with the same width use the "first last width"
					// form.
					if (FirstRunKey + 1 < i) //many in a row
					{
						if (OpenArray)
							Result.Append(Subscriptions.FixupElement(TPdfToken.CloseArray)+ Subscriptions.MdPinvokeImpl); //close prev array

						OpenArray = false;
						if (LastValue != PutUser())
						{
							// The last key is part of the run, while in other cases the key
							// belongs to the next run.
							int Decr = 1; //The last one should never be decremented by 1.
							if (i == keys.Count)
								Decr = 0;

							Result.Append(CascadeMode.GetBase(FirstRun) + " " + CascadeMode.GetBase(Convert.ToInt32(Key - Decr) + " "));
							Result.Append(LastValue + Subscriptions.MdPinvokeImpl);
						}

					}
					else
					{
						// Single widths are added to the open array when the key follows the
						// previous one; otherwise a new "key [" group starts.
						if (!AddSpace)
						{
							if (OpenArray)
								Result.Append(Subscriptions.FixupElement(TPdfToken.CloseArray)+ Subscriptions.MdPinvokeImpl); //close prev array

							OpenArray = false;
							Result.Append(Convert.ToInt32(FirstRun) + " " + Subscriptions.FixupElement(TPdfToken.OpenArray));
							OpenArray = true;
						}
						else
							Result.Append(" ");

						Result.Append(LastValue);
					}

					AddSpace = FirstRun + 1 == Key;
					FirstRun = Key;
					FirstRunKey = i;
					LastValue = CurrentValue;
				}
			}
			if (OpenArray)
				Result.Append(Subscriptions.FixupElement(TPdfToken.CloseArray) + Subscriptions.MdPinvokeImpl); //close prev array

			Result.Append(Subscriptions.FixupElement(TPdfToken.CloseArray));

			return Result.ToString();
		}
	}
}
