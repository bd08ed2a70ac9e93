using System;
using FlexCel.Core;
using System.Reflection;
using ExcelRef = FlexCel.Core.XlsRef3d;
#if (MONOTOUCH || MONOMAC || ANDROID)
#else
using System.Drawing.Printing;
#endif
#if (WindowsCE)
using OpenNETCF.Drawing.Imaging;
using MissingType = System.Reflection.Missing;
#elif (PocketPC || COMPACTFRAMEWORK || SILVERLIGHT)
using MissingType = System.Object;
#else
using System.Drawing.Imaging;
using System.Resources;
using System.Security.Cryptography;

using MissingType = System.Reflection.Missing;
#endif

namespace FlexCel.Pdf
{
	internal class SimpleName : ASomethingDoer
	{
		#region Variables
		private AfterPipeline[] SYMBOLS;
		private AfterPipeline[] MessageText;
		private AfterPipeline[] LazyStorage;
		private GlobalData[] IsLocked;
		#endregion

		#region Methods
		internal void GetSetMethod(int HttpConflict)
		{
			SYMBOLS = new AfterPipeline[HttpConflict];
		}

		internal void HasParameters(int ClassOrder)
		{
			MessageText = new AfterPipeline[ClassOrder];
		}

		internal void RequestAsync(int IsAbstract)
		{
			LazyStorage = new AfterPipeline[IsAbstract];
		}

		internal void GetDatabase(int Localization, AfterPipeline IsResuming)
		{
			SYMBOLS[Localization] = IsResuming;
		}

		internal void IdForCall(int InsertionTime, AfterPipeline AllowDropOrder)
		{
			MessageText[InsertionTime] = AllowDropOrder;
		}

		internal void Compile(int InitCount, AfterPipeline ExamplePrefix)
		{
			LazyStorage[InitCount] = ExamplePrefix;
		}

		internal void MiDarkGreen(int SkillMode)
		{
			IsLocked = new GlobalData[SkillMode];
		}

		internal void SyncBookmarks(int MovedItems, GlobalData LifetimeEvent)
		{
			IsLocked[MovedItems] = LifetimeEvent;
		}
		#endregion

		public override bool DoRound(LogEventInfo RequiresSSL, YubikeyResult InStream, int HasAwait, SparkleSetup MainWindow, ushort IsStartTag)
		{
			int ClonedRouter;
			if (!this.IsKeyword(RequiresSSL, MainWindow, IsStartTag, out ClonedRouter)) return false;

			this.GetLuisResult(IsLocked, RequiresSSL, InStream, HasAwait, checked(ClonedRouter + 1), MainWindow);

			return true;
		}

		public override bool CreateTwo(LogEventInfo CompileUnits, YubikeyResult VirtualPaths, int ConcreteType, int[] NewImageWidth, int NextStatement, SparkleSetup Clauses, ushort IncludeLinks)
		{
			int NamespaceRouter;
			if (!this.IsKeyword(CompileUnits, Clauses, IncludeLinks, out NamespaceRouter)) return false;

			this.SetDependency(IsLocked, CompileUnits, VirtualPaths, ConcreteType, checked(NamespaceRouter + 1), NewImageWidth, NextStatement, Clauses);
			return true;
		}

		private bool IsKeyword(LogEventInfo HasGetHashCode, SparkleSetup HadErrors, ushort BookName, out int PendingInvite)
		{
			PendingInvite = -1;

			int j = 0;
			while (j < MessageText.Length)
			{
				PendingInvite = checked(PendingInvite + 1);
				if (HasGetHashCode.RShiftSByte(PendingInvite)) return false;
				ushort Idx = HasGetHashCode.AssertValid(PendingInvite);

				if (!HadErrors.AtomHat1(Idx, BookName))
				{
					if (MessageText[j].SetReadRole(Idx) < 0) return false;
					j = checked(j + 1);
				}
			}

			if (SYMBOLS != null)
			{
				int r = 0;
				j = 0;
				while (j < SYMBOLS.Length)
				{
					r = checked(r - 1);
					if (HasGetHashCode.RShiftSByte(r)) return false;
					ushort Idx = HasGetHashCode.AssertValid(r);

					if (!HadErrors.AtomHat1(Idx, BookName))
					{
						if (SYMBOLS[j].SetReadRole(Idx) < 0) return false;
						j = checked(j + 1);
					}
				}
			}

			if (LazyStorage != null)
			{
				int x = PendingInvite;
				j = 0;
				while (j < LazyStorage.Length)
				{
					x = checked(x + 1);
					if (HasGetHashCode.RShiftSByte(x)) return false;
					ushort Idx = HasGetHashCode.AssertValid(x);

					if (!HadErrors.AtomHat1(Idx, BookName))
					{
						if (LazyStorage[j].SetReadRole(Idx) < 0) return false;
						j = checked(j + 1);
					}
				}
			}
			return true;
		}
	}
}
