/*
 * Keeps the fill patterns in a list with a reference count per slot, plus a map from pattern to
 * index so that equal patterns share one slot. Slots 0 and 1 are reserved for a no-pattern fill
 * and a Gray16 fill: ToUrlPart fills them first whatever it is given, and GetJson makes sure both
 * exist. AcceptsHtml finds or adds a pattern, and ApplyNavigator replaces one in place or
 * redirects to a shared slot. IsCorlib moves a reference from a duplicate slot to the slot the map
 * points at.
 */
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	#region ZHardLateTypes
	internal class ReturnStrings
	{
		private readonly List<TFlxFillPattern> fGetFileNames;
		private readonly Dictionary<TFlxFillPattern, int> fRoot; 
		/// <summary>
		/// Reference count per slot, kept in step with fGetFileNames by every add.
		/// </summary>
		private readonly FlexCel.Core.RevisionInfo ABEqual;

		#region Constructors
		internal ReturnStrings()
		{
			fGetFileNames = new List<TFlxFillPattern>();
			fRoot = new Dictionary<TFlxFillPattern, int>();
			ABEqual = new FlexCel.Core.RevisionInfo();
		}
		#endregion

		internal void GetJson()
		{
			if (Count <= 0)
			{
				TFlxFillPattern fp = new TFlxFillPattern();
				fp.Pattern = TFlxPatternStyle.None;
				ToUrlPart(fp);
			}
			if (Count <= 1)
			{
				TFlxFillPattern fp = new TFlxFillPattern();
				fp.Pattern = TFlxPatternStyle.Gray16;
				ToUrlPart(fp);
			}
		}

		internal int ApplyNavigator(int index, TFlxFillPattern fp)
		{
			// A slot used at most once and not reserved is overwritten in place; the old map entry
			// is removed only if it still points here, because an equal pattern elsewhere may own
			// it.
			if (ABEqual[index] <= 1 && index > 1)
			{
				TFlxFillPattern oldValue = fGetFileNames[index];
				if (fRoot.TryGetValue(oldValue, out var oldIndex) && oldIndex == index) fRoot.Remove(oldValue);

				fGetFileNames[index] = fp;
				fRoot[fp] = index;
				ABEqual[index] = 1;
				return index;
			}

			// Otherwise the shared slot is used. Example: if slot 5 has count 3 and fp equals slot
			// 2, slot 2 goes up by one, slot 5 drops to 2, and 2 is returned.
			int indx = AcceptsHtml(fp);
			if (indx != index) ABEqual[index]--;
			return indx;
		}

		internal TFlxFillPattern this[int index]
		{
			get { return fGetFileNames[index]; }
		}

		public int Count{get {return fGetFileNames.Count;}}

		public void ToUrlPart(TFlxFillPattern formatsTypeName)
		{
			if (fGetFileNames.Count == 0)
			{
				TFlxFillPattern fpNone = new TFlxFillPattern();
				fpNone.Pattern = TFlxPatternStyle.None;
				fpNone.FgColor = TExcelColor.Automatic;
				fpNone.BgColor = TExcelColor.FromAutomatic(TAutomaticColor.DefaultBackground);
				fGetFileNames.Add(fpNone);
				fRoot[fpNone] = fGetFileNames.Count - 1;
			}
			else if (fGetFileNames.Count == 1)
			{
				TFlxFillPattern fpGray16 = new TFlxFillPattern();
				fpGray16.Pattern = TFlxPatternStyle.Gray16;
				fGetFileNames.Add(fpGray16);
				fRoot[fpGray16] = fGetFileNames.Count - 1;

			}
			else
			{
				fGetFileNames.Add(formatsTypeName);
				fRoot[formatsTypeName] = fGetFileNames.Count - 1;
			}

			ABEqual.Add(1);
		}

		public int AcceptsHtml(TFlxFillPattern fp)
		{
			if (fp.Pattern == TFlxPatternStyle.Gradient && fp.Gradient == null) XlsMessages.ThrowException(XlsErr.ErrNullGradient);
			if (fRoot.TryGetValue(fp, out var value))
			{
				ABEqual[value]++;
				return value;
			}

			// The list stores a clone of fp, and the new slot starts with a count of 1.
			fGetFileNames.Add(fp.Clone());
			fRoot[fp] = fGetFileNames.Count - 1;
			ABEqual.Add(1);
			return fGetFileNames.Count - 1;
			}

		internal int IsCorlib(int index)
		{
			// Reserved slots come back unchanged.
			if (index <= 1) return index;
			TFlxFillPattern oldValue = fGetFileNames[index];
			if (fRoot.TryGetValue(oldValue, out var value))
			{
				if (value != index)
				{
					if (ABEqual[index] > 0) ABEqual[index]--;
					ABEqual[value]++;
					return value;
				}
			}
			return index;
			}
		}
	#endregion

}
