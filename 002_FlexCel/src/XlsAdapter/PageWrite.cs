/*
 * Holds an integer id and a string and writes them in two binary layouts. One constructor reads
 * both from a byte array, with the string starting at offset 2; the other takes them as values and
 * reports a negative id or a null or over-255-character string. TestSelectMany writes the base
 * data, then a 0x1E marker and the string. TestMinKey writes record 0x41E holding the id and the
 * encoded string, and VisitTypeIs gives the size of that body. Equality and hashing use both
 * fields.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
		class PageWrite: ThreadIDHelper
		{
			readonly int subBundleId;

			readonly string imgSource;
			internal PageWrite (int nestedLevel, byte[] data)
			{
				subBundleId = QueryBinder.ChainMatches(data, 0);

				long read;
				ColorFixture.TestListOfT(true, data, 2, false, 0L, out imgSource, out read);
			}

            internal PageWrite(string buildIdName, int bundleClass, bool throwFormatError, string paramName)
            {
                // With throwFormatError true, a bad string is only reported to the trace when
                // tracing is on, and it is still stored; with false it goes to TryDequeue.
                if (buildIdName == null || buildIdName.Length > 255)
                {
                    if (throwFormatError)
                    {
                        if (FlexCelTrace.MenuBar)
                        {
                            string name = buildIdName == null ? "" : buildIdName;
                            FlexCelTrace.Defiddler(new FlexCel.Core.TRecoveryInvalidFormat(MonoSymbolFile.CloseElement(XlsErr.RecoveryInvalidFormat), paramName, name));
                        }
                    }
                    else
                    {
                        MonoSymbolFile.TryDequeue(XlsErr.ErrInvalidFormatStringLength, buildIdName);
                    }
                }

                if (bundleClass < 0)
                {
                    MonoSymbolFile.TryDequeue(XlsErr.ErrInvalidFormatId);
                }

                this.subBundleId = bundleClass;
                this.imgSource = buildIdName;
            }

			internal int TypeParsers
			{
				get
				{
					return subBundleId;
				}
			}

			internal string Expiry
			{
				get
				{
					return imgSource;
				}
			}

            internal override void TestSelectMany(StreamAccess Sx, int Tp, ResponseTypes dtpBinary)
            {
                // Accepted ids run from 0 to 0x17E inclusive.
                if (subBundleId < 0 || subBundleId > 0x17E)
                {
                    MonoSymbolFile.TryDequeue(XlsErr.ErrInvalidFormatId);
                }
				
				base.TestSelectMany(Sx, Tp, dtpBinary);

				Sx.AddTypeMember(0x1E);
				Sx.WriteComment(Expiry);
			}

			protected override ThreadIDHelper FinilizeStatus(TwoSettings Twoings)
			{
				// The copy passes throwFormatError false, so an invalid string reaches TryDequeue
				// during copying.
				return new PageWrite(imgSource, subBundleId, false, "");
			}

            internal override void TestMinKey(XrdElement nRecords, UnCheckedExpr bwIgnored, int bodyMapObjectId)
			{
				if (subBundleId < 0 || subBundleId > 0x17E)
				{
					MonoSymbolFile.TryDequeue(XlsErr.ErrInvalidFormatId);
				}

                MutexProtector s = new MutexProtector(ToolBarItem.StateReadOnly, Expiry, null, false);
				byte[] data = new byte[s.GenAccess()];
				s.TestLightness(data, 0);

				// The length counts the id write plus the encoded string; e.g. a 10-byte string
				// gives 12, matching VisitTypeIs.
				nRecords.CreateBrowser(0x41E, (ushort)(data.Length + 2));
				nRecords.WriteSByte((ushort)subBundleId);
				nRecords.MatchStloc(data,  0, data.Length);
			}

			internal override int VisitTypeIs()
			{
                MutexProtector s = new MutexProtector(ToolBarItem.StateReadOnly, Expiry, null, false);
				return 2 + s.GenAccess();
			}

			internal override int InitMainMenu()
			{
				return 4 + VisitTypeIs();
			}

			internal override int DbConnection
			{
				get { return 0x41E; }
			}
			#region Overrides of Object
            public override bool Equals(object MyTemplateClass)
            {
                PageWrite info = MyTemplateClass as PageWrite;
                if (info == null) 
					return false;
                
                // Strings compare ordinally with ==, so two null strings with the same id are
                // equal.
                return
                    info.imgSource == imgSource &&
                    info.subBundleId == subBundleId;
            }

			public override int GetHashCode()
			{
                // A null imgSource hashes as 0.
                return InstanceOption.EvaluateTest(new int[] { subBundleId, imgSource == null ? 0 : imgSource.GetHashCode() });
			}
			#endregion

        }
}
