/*
 * Small value types for token handling: Sentiment140 pairs a ushort with an Input3, and
 * TypeRefProps classifies a member name by its characters, storing the result of
 * ResultValue.TestUtc and its two arrays when the LastRead flag is found.
 */
using FlexCel.Core;
using System.Runtime.CompilerServices;

namespace FlexCel.Pdf
{
	internal struct Sentiment140
	{
		public ushort LastPrepareId;
		public Input3 MapCount;
		
		public Sentiment140(ushort lastPrepareId, int state)
		{
			this.LastPrepareId = lastPrepareId;
			MapCount = new Input3(state);
		}

		public Sentiment140(ushort LastPrepareId, Input3 s)
		{
			this.LastPrepareId = LastPrepareId;
			MapCount = s;

		}
	}

	internal struct TypeRefProps
	{
		public readonly string Ldsflda;
		public string AllowContinue;
		public ParseException[] StringObj;
		public ParseException[] TheData;
		public ClassWithTitle NewCredentials;

		/// <summary>
		/// Without LastRead, AllowContinue is the name itself and both arrays stay null.
		/// </summary>
		public TypeRefProps(string memberName)
		{
			Ldsflda = memberName;
			NewCredentials = TestMethods(memberName);

			if ((NewCredentials & ClassWithTitle.LastRead) != 0)
				AllowContinue = ResultValue.TestUtc(memberName, out StringObj, out TheData);
			else
			{
				AllowContinue = Ldsflda;
				StringObj = null;
				TheData = null;
			}
		}

		public bool IsExplicitRole
		{
			get
			{
				return (NewCredentials & ClassWithTitle.ExplicitRole) != 0;
			}
		}

		public bool IsLastRead
		{
			get
			{
				return (NewCredentials & ClassWithTitle.LastRead) != 0;
			}
		}

		/// <summary>
		/// Starts from Compound, ORs in ExplicitRole for each character Type1Point2.SortChildren
		/// rejects and LastRead for each one ResultValue.SetFloatMode accepts, and stops early once
		/// the flags equal DialogId.
		/// </summary>
		private static ClassWithTitle TestMethods(string logonUsers)
		{
			ClassWithTitle ret = ClassWithTitle.Compound;
			for (int i = 0; i < logonUsers.Length; i++)
			{
				if (!Type1Point2.SortChildren(logonUsers[i]))
					ret = ret | ClassWithTitle.ExplicitRole;

				if (ResultValue.SetFloatMode(logonUsers[i]))
					ret = ret | ClassWithTitle.LastRead;

				if (ret == ClassWithTitle.DialogId)
					return ret;
			}
			return ret;
		}
	}
}
