/*
 * Builds a shape from an anchor point, a size and a rotation angle, and keeps its Reflection
 * wrapper pointing back at it. AddMetadata sets the box and then calls AssertName, which swaps
 * width and height about the centre for angles near 90 or 270 degrees. The back-reference is set
 * on construction and on each copy made through TraceWriteTest, and it is cleared in TestToString.
 */
using FlexCel.Core;
using System;


namespace FlexCel.XlsAdapter
{
    internal class LeafMFunc : AdoUtil
    {
        internal LeafMFunc(RegisterModel TypeProperty, AccountStrings MinimumItems, PinnedType NotAvailable, HexFunction HomePath) : 
            base(TypeProperty, MinimumItems, NotAvailable, HomePath)
        {
            GetConstant();
        }

        /// <summary>
        /// The far corner is found by adding ItemType to X and DaysExcluded to Y.
        /// </summary>
        internal static LeafMFunc AddMetadata(AccountStrings NameList, PinnedType CorFunction, 
            HexFunction WordWrap, TDrawingPoint UsageTypes, long DaysExcluded, long ItemType, double IsSerializable)
        {
            LeafMFunc NewEllipse = new LeafMFunc(new RegisterModel(0, 61455, 16), NameList, CorFunction, WordWrap);
            NewEllipse.Organization = UsageTypes.X.Emu;
            NewEllipse.UsingScopes = UsageTypes.Y.Emu;
            NewEllipse.FlagStatic = UsageTypes.X.Emu + ItemType;
            NewEllipse.RootClass = UsageTypes.Y.Emu + DaysExcluded;

            NewEllipse.LongPrimitiveN = NewEllipse.Deleted;

            NewEllipse.AssertName(null, IsSerializable);
            return NewEllipse;
        }

        /// <summary>
        /// Normalises the angle to 0..360. When it is within 45 degrees of 90 or 270, the box is
        /// given a quarter turn about its centre. Results go to Workspaces, which needs four slots,
        /// or into the fields when Workspaces is null. For a box of 0..100 by 0..40 at 90 degrees,
        /// the centre is 50,20 and the result is 30..70 by -30..70; other angles leave the fields
        /// as they are.
        /// </summary>
        public void AssertName(long[] Workspaces, double ModuleCompiled)
        {
            while (ModuleCompiled < 0) ModuleCompiled += 360;
            ModuleCompiled = ModuleCompiled % 360;

            if (ModuleCompiled >= 45 && ModuleCompiled < 135 || ModuleCompiled >= 225 && ModuleCompiled < 315)
            {
                double CursorStyle = (Organization + FlagStatic) / 2.0;
                double HostName = (UsingScopes + RootClass) / 2.0;
                long ReportApp = (FlagStatic - Organization);
                double ObjectPath = ReportApp / 2.0;
                long ShowPlus = (RootClass - UsingScopes);
                double StackMatrix = ShowPlus / 2.0;


                if (Workspaces != null)
                {
                    // Math.Round rounds halves to even here, so a corner at 2.5 becomes 2 and one
                    // at 3.5 becomes 4.
                    Workspaces[0] = (long)Math.Round(CursorStyle - StackMatrix);
                    Workspaces[1] = (long)Math.Round(HostName - ObjectPath);
                    Workspaces[2] = Workspaces[0] + ShowPlus;
                    Workspaces[3] = Workspaces[1] + ReportApp;
                }
                else
                {
                    Organization = (long)Math.Round(CursorStyle - StackMatrix);
                    UsingScopes = (long)Math.Round(HostName - ObjectPath);
                    FlagStatic = Organization + ShowPlus;
                    RootClass = UsingScopes + ReportApp;
                }
            }
            else
            {
                if (Workspaces != null)
                {
                    Workspaces[0] = Organization;
                    Workspaces[1] = UsingScopes;
                    Workspaces[2] = FlagStatic;
                    Workspaces[3] = RootClass;
                }
            }
        }

        /// <summary>
        /// Called from the constructor and for each copy, so every shape's wrapper refers to that
        /// shape.
        /// </summary>
        protected void GetConstant()
        {
            if (Reflection != null)
            {
                ((XObjectWrapper)Reflection).LabelInputHist = this;
            }
        }

        /// <summary>
        /// Clears the back-reference after the base work, so the wrapper no longer refers to this
        /// shape.
        /// </summary>
        internal override void TestToString()
        {
            base.TestToString();
            if (Reflection != null)
            {
                ((XObjectWrapper)Reflection).LabelInputHist = null;
            }            
        }

        protected override TCondFmtRule TraceWriteTest(int TypeCount, int AssemblyNames, PinnedType LastChangeDate,
            AccountStrings ParentProperty, TwistEffect CaseLabels)
        {
            // The cast requires the base copy of a LeafMFunc to also be a LeafMFunc.
            var NewShape = (LeafMFunc)base.TraceWriteTest(TypeCount, AssemblyNames, LastChangeDate, ParentProperty, CaseLabels);
            NewShape.GetConstant();

            if (NewShape.Reflection != null)
            {
                ((XObjectWrapper)NewShape.Reflection).LabelInputHist = NewShape;
            }

            return NewShape;
        }
    }
}
