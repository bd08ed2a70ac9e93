using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using FlexCel.Core;
using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Pdf;

namespace FlexCel.Render
{
#if MONOTOUCH
	[Preserve(AllMembers = true)]
#endif
#if(WPF)
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
#else
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
#endif
	//This is a hash table that can have more than one value for each key.
	internal class Envelope : Dictionary<long,TDataLabelRenderer[]>
	{
		public void DoCommute(int n, int m, TDataLabelRenderer v)
		{
			long Key = MTA2STA.EmbedResources(n, m);

			TDataLabelRenderer[] Values;
			if(TryGetValue(Key, out Values))
			{
				TDataLabelRenderer[] NewValues = new TDataLabelRenderer[Values.Length + 1];
				Array.Copy(Values, 0, NewValues, 0, Values.Length);
				NewValues[Values.Length] = v;

				Values = NewValues;
			}
			else
			{
				Values = new TDataLabelRenderer[1] {v};
			}

			this[Key] = Values;
		}

		public bool RunUndo(int Row, int Col, int RowCount, int ColCount, out TDataLabelRenderer[,][] Result)
		{
			Result = null;
			for (int r = 0; r < RowCount; r++)
			{
				for (int c = 0; c < ColCount; c++)
				{
					TDataLabelRenderer[] CF;
					if (TryGetValue(MTA2STA.EmbedResources(Row + r, Col + c), out CF))
					{
						if (Result == null)
						{
							Result = new TDataLabelRenderer[RowCount, ColCount][];
						}
						Result[r, c] = CF;
					}
				}
			}
			return (Result != null);
		}
	}

#if MONOTOUCH
	[Preserve(AllMembers = true)]
#endif
	internal class SetRunAs
	{
		internal THeaderAndFooterPos Incoming;
		internal string StatsLock;
		internal string DwSize;
		internal bool TOffset;
		internal THtmlImageFormat Hashing;
		internal SetRunAs(THeaderAndFooterPos position, string firstText, bool flag, THtmlImageFormat imageFormat, string secondText)
		{
			Incoming = position;
			StatsLock = firstText;
			TOffset = flag;
			Hashing = imageFormat;
			DwSize = secondText;
		}
	}

	internal class OutputTarget : Dictionary<BecomeSlave, TXlsNamedRange>
	{
		#region Internal Methods
		internal void TestSetWrapped(ExcelFile xls, TXlsCellRange addr)
		{
			for (int i = xls.NamedRangeCount; i > 0; i--)
			{
				TXlsNamedRange xnr = xls.GetNamedRange(i);
				if ((xnr.SheetIndex == xls.ActiveSheet) &&
					!xnr.BuiltIn &&
					(xnr.Top >= addr.Top) && (xnr.Top <= addr.Bottom) && (xnr.Left >= addr.Left) && (xnr.Left <= addr.Right)) this[new BecomeSlave(xnr.Top, xnr.Left)] = xnr;
			}
		}
		#endregion

	}


	//Antoher way to see equality of formats. Must ignore indent.
#if MONOTOUCH
	[Preserve(AllMembers = true)]
#endif
	internal class Clipper : IEqualityComparer<TFlxFormat>
	{
		#region IEqualityComparer<TFlxFormat> Members

		public bool Equals(TFlxFormat x, TFlxFormat y)
		{
			if (x.FillPattern.Pattern == TFlxPatternStyle.Solid)
			{
				if (y.FillPattern.Pattern != TFlxPatternStyle.Solid) return false;
				if (x.FillPattern.FgColor != y.FillPattern.FgColor) return false;
			}
			else
			{
				if (y.FillPattern.Pattern == TFlxPatternStyle.Solid) return false;
				if ((x.FillPattern.Pattern == TFlxPatternStyle.None) != (y.FillPattern.Pattern == TFlxPatternStyle.None)) return false;
				if (x.FillPattern.BgColor != y.FillPattern.BgColor) return false;
			}
			
			if (x.Font.Color != y.Font.Color) return false;
			if (x.Font.Size20 != y.Font.Size20) return false;
			if (x.Font.Style != y.Font.Style) return false;
			if (x.Font.Name != y.Font.Name) return false;
			if (x.HAlignment != y.HAlignment) return false;
			if (x.VAlignment != y.VAlignment) return false;
			if (x.WillWrap != y.WillWrap) return false;
			return true;
		}

		public int GetHashCode(TFlxFormat obj)
		{
			return DockContainer.IsSpecified(
				obj.FillPattern.Pattern == TFlxPatternStyle.Solid ? obj.FillPattern.FgColor : obj.FillPattern.BgColor,
				obj.Font.Color,
				obj.Font.Size20,
				((int)obj.Font.Style),
				obj.Font.Name,
				((int)obj.HAlignment),
				((int)obj.VAlignment),
				(obj.WillWrap));
		}

		#endregion
	}

#if MONOTOUCH
	[Preserve(AllMembers = true)]
#endif
	internal class ScopeVariable : ICloneable
	{
		internal double BtnClose;
		internal TUISmoothingMode MaxSize;
		internal TUIInterpolationMode Reason;
		internal bool ValidHmac;
		internal TImageNaming CreatorMaps;
		internal TUIColor BinFolder;
		internal bool NextStatement;

		internal ScopeVariable()
		{
			BinFolder = TUIColor.Empty;
		}

		#region ICloneable Members

		public object Clone()
		{
			return new ScopeVariable()
			{
				BtnClose = this.BtnClose,
				MaxSize = this.MaxSize,
				Reason = this.Reason,
				ValidHmac = this.ValidHmac,
				CreatorMaps = this.CreatorMaps,
				BinFolder = this.BinFolder,
				NextStatement = this.NextStatement
			};
		}

		#endregion
	}

#if MONOTOUCH
	[Preserve(AllMembers = true)]
#endif
	internal class MinimalCorlib : IDisposable
	{
		private bool WriteAs;
		internal TUIImage HandlerSource;

		#region Constructors
		internal MinimalCorlib(TUIImage image, bool ownsImage)
		{
			HandlerSource = image;
			WriteAs = ownsImage;
		}

		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			if (WriteAs && HandlerSource != null) HandlerSource.Dispose();
			HandlerSource = null;
			GC.SuppressFinalize(this);
		}

		#endregion


	}

#if MONOTOUCH
	[Preserve(AllMembers = true)]
#endif
	internal abstract class InstallHost
	{
		#region Abstract methods
		protected abstract void InheritsFrom(Stream stream);
		#endregion

		/// <summary>
		/// Save the content to a file with protection against locked files.
		/// </summary>
		/// <param name="allowLocked">When true, a sharing violation is logged instead of thrown.</param>
		/// <param name="overwrite">When true, an existing file is overwritten.</param>
		/// <param name="fileName">File to write.</param>
		internal void NewObject(bool allowLocked, bool overwrite, string fileName)
		{
			bool StartedWriting = false;

			try
			{
				FileMode  mode = FileMode.CreateNew;
				if (overwrite) mode = FileMode.Create;

				using (Stream stream = new FileStream(fileName, mode, FileAccess.Write, FileShare.None))
				{
					StartedWriting = true;
					InheritsFrom(stream);
				}
			}
			catch (IOException ex)
			{
				if (!allowLocked || !overwrite) throw;
				if (StartedWriting) throw; //if we already started writing, we can not continue opening another file.
				if (!PushNegation.RevertToSelf()) throw;

				//only a sharing violation is logged, any other error is thrown.
				if (SetAlias(ex)) throw;

				if (FlexCelTrace.AccessorFirst) FlexCelTrace.GetMetaInfo(new THtmlSaveSharingViolationError(ex.Message, fileName));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Runtime.InteropServices.Marshal.GetHRForException(System.Exception)"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal static bool SetAlias(IOException ex)
		{
			int HResult = 0;
			try
			{
				HResult = System.Runtime.InteropServices.Marshal.GetHRForException(ex);
			}
			catch (System.Security.SecurityException)
			{	
			}
			
			return !(HResult == unchecked((int)0x80070020));
		}
	}

#if MONOTOUCH
	[Preserve(AllMembers = true)]
#endif
	internal class ModuleRefProps : IPdfTagActions
	{
		List<int> DataSlot = new List<int>();
		LATextReader TheContentType;
		EqualityUnit IsLeaf;

		int BufferPool = -1;
		int AsyncState;
		bool PrepareTimeout;
		bool HttpPost;
		FlexCel.Core.TSheetType PeakWorkingSet;
	 
		public ModuleRefProps(bool option)
		{
			HttpPost = option;
		}

		#region IPdfTagActions Members

		public void TagsInPage(int pageTag, IPdfPageTagger painter)
		{
			if (BufferPool <= 0) BufferPool = painter.GetObjectIds(1);
			if (IsLeaf == null)
			{
				int documentTag = painter.GetObjectIds(1);
				int columnCount = (AsyncState - 1) / GradientTool.ParseDateIso(HttpPost) + 1;
				if (columnCount < 1) columnCount = 1;
				int sheetsTag = PeakWorkingSet == FlexCel.Core.TSheetType.Chart ? -1 : painter.GetObjectIds((int)columnCount);
				int rowsTag = painter.GetObjectIds(AsyncState);
				IsLeaf = new EqualityUnit(documentTag, sheetsTag, columnCount, rowsTag, AsyncState, HttpPost, PeakWorkingSet);
			}

			if (TheContentType != null)
			{
				TheContentType.AssertMotion(IsLeaf, painter);
				TheContentType = null;
			}

			if (PrepareTimeout)
			{
				IsLeaf.EndMethod(BufferPool, painter);
				DataSlot.Add(IsLeaf.CallFilters);
				IsLeaf = null; 
				PrepareTimeout = false;
			}
		}

#if MONOTOUCH
#pragma warning disable 0169 //MonoTouch executes the next lines at compile time, so it thinks the warning are true.
#endif
		public void TagsTeardown(IPdfTeardownTagger tagger)
		{
			if (BufferPool < 0) return; //never opened
			if (IsLeaf != null)
			{
				IsLeaf.EndMethod(BufferPool, tagger);
				DataSlot.Add(IsLeaf.CallFilters);
			}

			tagger.AddStructTag(BufferPool, -1, DataSlot, "Workbook", null);
		}
#if MONOTOUCH
#pragma warning restore 0169
#endif

		public void DefineRoles(IPdfRoleTag pdfDoc)
		{
			pdfDoc.AddRole("Chart", "Figure");
			pdfDoc.AddRole("Chartsheet", "Sect");
			pdfDoc.AddRole("Diagram", "Figure");
			pdfDoc.AddRole("Dialogsheet", "Sect");
			pdfDoc.AddRole("Macrosheet", "Sect");
			pdfDoc.AddRole("TextBox", "Art");
			pdfDoc.AddRole("Workbook", "Document");
			pdfDoc.AddRole("Worksheet", "Sect");
		}

		#endregion

		#region Internal Methods
		internal void NoSemiColon3()
		{
			PrepareTimeout = true;
		}

		internal void FindCycles(TSheetType sheetType, int count)
		{
			AsyncState = count;
			PeakWorkingSet = sheetType;
		}

		internal void ClearInternal(int id, string name, InternalType type)
		{
			NameConflict2();
			TheContentType.WriteRVA(id, name, type);
		}

		void NameConflict2()
		{
			if (TheContentType == null) TheContentType = new LATextReader();
		}

		internal void RawUrl(int artType, int groupType, int tokenType)
		{
			NameConflict2();
			TheContentType.SendFile(artType, groupType, tokenType);
		}

		#endregion
	}
}
