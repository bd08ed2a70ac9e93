/*
 * SystemInit is an immutable record of seventeen values, set once in its constructor. UInt16Enum
 * remembers integer keys and answers whether a run of consecutive keys has all been seen.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	using FlexCel.Pdf;
	using FlexCel.XlsAdapter;

	internal class SystemInit
	{
		internal readonly int EndPoint;
		internal readonly int Alignment3;
		internal readonly int TheFolder;
		internal readonly int LastValue;

		internal readonly string CraPortTextBox;
		internal readonly bool Edited;
		internal readonly bool NotSpecified;
		internal readonly int TargetNames;
		internal readonly TUISize Controller;
		internal readonly TUIRectangle S2dLookupY;
		internal readonly TPointF Expected;
		internal readonly string AllStream;
		internal readonly string Int64Null;
		internal readonly string ConfirmAccept;
		internal readonly int BsonValueList;
		internal readonly THtmlImageFormat CFileName;
		internal readonly string Decimal64;

		internal SystemInit(
			int resultUrl,
			 int updateDelay,
			 int isConstructor,
			 int entityType,
			string usings,
			bool lastDocument,
			bool values,
			 int isBound,
			 TUISize releaseNotes,
		 TPointF bindName,
		TUIRectangle showExpander,
		 string rangeStop,
		string inSendBytes,
		string isSprite,
		int checkin,
		THtmlImageFormat isBsonDateTime,
		string abstract_)
		{
			EndPoint = resultUrl;
			Alignment3 = updateDelay;
			TheFolder = isConstructor;
			LastValue = entityType;
			CraPortTextBox = usings;
			Edited = lastDocument;
			NotSpecified = values;
			TargetNames = isBound;
			Controller = releaseNotes;
			S2dLookupY = showExpander;
			Expected = bindName;
			AllStream = rangeStop;
			Int64Null = inSendBytes;
			ConfirmAccept = isSprite;
			BsonValueList = checkin;
			CFileName = isBsonDateTime;
			Decimal64 = abstract_;
		}
	}

	internal class UInt16Enum
	{
		readonly Dictionary<int, bool> DelegateEqual = new Dictionary<int, bool>();
		/// <summary>
		/// Returns true only when every key from NotEnabled to NotEnabled + GroupResult - 1 is
		/// present; a count of zero or less also returns true. A missing key is recorded only for a
		/// run of one. On an empty map, CollectEvents(5, 1) returns false and stores 5, and a
		/// second call returns true; CollectEvents(5, 2) with 6 missing returns false and stores
		/// nothing.
		/// </summary>
		internal bool CollectEvents(int NotEnabled, int GroupResult)
		{
			for (int i = 0; i < GroupResult; i++)
				if (!DelegateEqual.ContainsKey(NotEnabled + i))
				{
					if (GroupResult == 1)
						DelegateEqual.Add(NotEnabled, true);
					return false;
				}

			return true;
		}
	}
}
