/*
 * Bundles the state used while rendering an export. The constructor creates fresh per-cell and
 * per-sheet collections and stores the sheet selector, font event handler and default color it is
 * given. It leaves Extensions and TotalFileSize null.
 */
using System; using System.Collections.Generic; using System.Text; using System.IO; using FlexCel.Core; using System.Reflection; using System.Drawing;using System.Drawing.Drawing2D; using System.Linq; using System.Linq.Expressions; using System.Diagnostics; using System.Drawing.Imaging; using System.Runtime.InteropServices; namespace FlexCel.Render { 
		internal class ToolBoxPad
		{
				internal ModelWithGuid DwMajor;
				internal IconBarManager HttpVerbMask;
				internal HomeModule Locations;
				internal FubuOwinHost ColumnDecProp2;
				internal InsertCommand RemovedIn3;
				internal ChildModel Folders;
				internal TCssInformation FlushLocker;
				internal TSheetSelector OAKLEY768;
				internal IHtmlFontEvent DataChunkBulk;
				internal TUIColor DoubleOBjN;
				internal Model6 EmptyRopeNode;
				internal ListDependency Extensions;
				internal OpenCommand TotalFileSize;
				public ToolBoxPad(TCssInformation ThreadStack, TSheetSelector EventLog, IHtmlFontEvent Selected, TUIColor DefaultAccents)
				{
						OAKLEY768 = EventLog;
						DwMajor = new ModelWithGuid();
						HttpVerbMask = new IconBarManager();
						Locations = new HomeModule();
						ColumnDecProp2 = new FubuOwinHost();
						RemovedIn3 = new InsertCommand();
						DataChunkBulk = Selected;
						// A null CSS argument is replaced by an empty TCssInformation(null, null),
						// so FlushLocker is non-null after construction and its ParamDef can
						// always be read below.
						if (ThreadStack == null)
						{
								FlushLocker = new TCssInformation(null, null);
						}
						else
						{
								FlushLocker = ThreadStack;
						}
						Folders = FlushLocker.ParamDef;
						DoubleOBjN = DefaultAccents;
						EmptyRopeNode = new Model6();
				}
		}
}
