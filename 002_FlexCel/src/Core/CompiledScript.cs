using System;
using System.Collections.Generic;
#if(HAVESYSTEMDRAWING)
using System.Windows.Forms;
#else
#if(HAVESKIA)
#endif
#endif

namespace FlexCel.Core
{
	internal static class CompiledScript
	{
		private static Dictionary<string, Health> ListContainers()
		{
			Dictionary<string, Health> result = new Dictionary<string, Health>();
			foreach (TShapePresetGuideType guideType in Address.CreateStore(typeof(TShapePresetGuideType)))
			{
				string guideName = Extract(guideType);
				result.Add(guideName, new Health(guideName, new SystemAccount(guideType, 1, 1)));
			}
			return result;
		}

		private static string Extract(TShapePresetGuideType ExpectedTag)
		{
			return Address.MultipleTypes(typeof(TShapePresetGuideType), ExpectedTag).Substring(3);
		}

		internal static bool TryReadNext(string OpenConnection, out Health UseRegex)
		{
			double suffixFactor, prefixFactor;
			string baseName;
			GetAssociation(OpenConnection, out baseName, out prefixFactor, out suffixFactor);

			if (!NoEdit.TryGetValue(baseName, out UseRegex)) return false;

			if (suffixFactor != 1 || prefixFactor != 1)
				UseRegex = new Health(OpenConnection, new SystemAccount(((SystemAccount)UseRegex.Alignment1).IgnoreReturn, prefixFactor, suffixFactor));

			return true;
		}

		private static void GetAssociation(string MaxHistory, out string DataUnitType, out double ViewModelPath, out double ServiceUris)
		{
			ViewModelPath = 1;
			ServiceUris = 1;
			DataUnitType = string.Empty;
			int start = 0;
			if (MaxHistory.Length > 0)
			{
				if (MaxHistory[0] == '-' || MaxHistory[0] == '+') start++;
				while (start < MaxHistory.Length && char.IsDigit(MaxHistory[start])) start++;
			}
			if (start >= MaxHistory.Length) return;

			int end = MaxHistory.Length - 1;
			for (; end >= 0; end--)
			{
				if (!char.IsDigit(MaxHistory[end])) break;
			}
			if (end < start) return;

			if (start > 0) ViewModelPath = Convert.ToInt32(MaxHistory.Substring(0, start), System.Globalization.CultureInfo.InvariantCulture);
			if (end < MaxHistory.Length - 1) ServiceUris = Convert.ToInt32(MaxHistory.Substring(end + 1), System.Globalization.CultureInfo.InvariantCulture);
			DataUnitType = MaxHistory.Substring(start, 1 + end - start);
		}


		private static readonly Dictionary<string, Health> NoEdit = ListContainers();
	}
}
