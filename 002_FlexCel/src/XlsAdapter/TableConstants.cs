/*
 * Implements a drawing record that holds a shape's bounds as left (VarName), top (WinExe), right
 * (File2Contents) and bottom (Noconstruct), and links itself to its owning TShapeContainer as
 * ObjectArray on construction or copy. InitObj1 builds the record from a corner point, a height
 * and a width, then adjusts it for rotation. ReadElementEnd swaps width and height about the
 * centre for angles near 90 or 270 degrees, either in place or into a caller's array.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.XlsAdapter
{
internal class TableConstants: NewsSkillState
{
    internal TableConstants (TDrawingRecordHeader fieldsInitSettings, TDrawingGroupCache nonVirtMethod, TDrawingContext methodRefEntity, TContainerRecord constructorOwner):
        base(fieldsInitSettings, nonVirtMethod, methodRefEntity, constructorOwner)
    {
        AddBehavior();
    }

    internal static TableConstants InitObj1(TDrawingGroupCache propGetType, TDrawingContext anfPropType, TContainerRecord anfArrayType, TDrawingPoint initValuesStack, long acelleratorOut, long arrayType, double r)
    {
        // Right is left plus arrayType, and bottom is top plus acelleratorOut, so arrayType acts
        // as the width and acelleratorOut as the height.
        TableConstants c = new TableConstants(new TDrawingRecordHeader(0, 61455, 16), propGetType, anfPropType, anfArrayType);
        c.VarName = initValuesStack.X.Emu;
        c.WinExe = initValuesStack.Y.Emu;
        c.File2Contents = c.VarName + arrayType;
        c.Noconstruct = c.WinExe + acelleratorOut;
			
        c.ExtensionsOnly = c.OsFlavor; 
			
        c.ReadElementEnd(null, r);
        return c;
    }	

    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    public void ReadElementEnd(long[] point, double rotationAngle)
    {
        // Negative angles are normalised first (-90 becomes 270), and %= then folds large angles
        // into range (450 becomes 90).
        while (rotationAngle < 0)
            rotationAngle+= 360;

        rotationAngle %= 360;
        // Within 45 to 135 or 225 to 315 degrees, the box is turned a quarter around its centre.
        // For example, (0,0)-(100,40) at 90 degrees has its centre at (50,20), and it becomes
        // (30,-30)-(70,70).
        if ((rotationAngle >= 45  && rotationAngle < 135) || (rotationAngle >= 225 && rotationAngle < 315))
        {
            double ox = (double)(VarName + File2Contents)/2;
            double oy = (double)(WinExe + Noconstruct)/2;

            long w = File2Contents - VarName;
            double hw = (double)w/2;

            long h = Noconstruct - WinExe;
            double hh = (double)h/2;
            // With an array, the result goes into point[0..3] and the stored bounds stay
            // unchanged; without one, the bounds themselves are rewritten.
            if (point != null)
            {
				
                point[0] = (long) Math.Round(ox - hh);
                point[1] = (long) Math.Round(oy - hw);
                point[2] = point[0] + h;
                point[3] = point[1] + w;

            }
            else
            {
                VarName = (long) Math.Round(ox - hh);
                WinExe = (long) Math.Round(oy - hw);

                File2Contents = VarName + h;
                Noconstruct = WinExe + w;
            }
        }
        else
            if (point != null)
            {
                point[0] = VarName;
                point[1] = WinExe;
                point[2] = File2Contents;
                point[3] = Noconstruct;
            }
    }
        
    protected void AddBehavior()
    {
        //This is not the best OO desing. A better approach would be using the strategy pattern.
        //But we do not want to have one object for every array, so we will add the behavior
        //dynamically.
			
        if (TheContentType != null)
            ((TShapeContainer)TheContentType).ObjectArray = this;
    }

    internal override void Close2()
    {
        base.Close2();

        // Detaches from the container after the base close, provided the container still exists.
        if (TheContentType != null)
            ((TShapeContainer)TheContentType).ObjectArray = null;
    }


    protected override TDrawingRecord GetTestBitmap(int hashCode, int cS, TDrawingContext mClassNames, TDrawingGroupCache lastCreated, TCopyContext method)
    {
        TableConstants cbi = (TableConstants)base.GetTestBitmap(hashCode, cS, mClassNames, lastCreated, method);
        // The copy registers itself on its own container, so the copy's container points to the
        // copy and not to the source.
        cbi.AddBehavior();

        if (cbi.TheContentType != null)
            ((TShapeContainer)cbi.TheContentType).ObjectArray = cbi;

        return cbi;
    }


}
}
