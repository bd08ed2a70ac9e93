/*
 * Looks at a record kind and sends each of three kinds to its own handler, passing only the value.
 * Any other kind returns without action. The position argument is not read.
 */
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using FlexCel.Core;

namespace FlexCel.Render{
    internal class LeafModifier {
        public void ReadNode(byte[] data, Action2 callback) {
            
        }
        private static void DecodeBlob(InvokeExpr recordType, long position, int value) {
            switch (recordType) {
                case InvokeExpr.Contacts:
                    ReadMethodBody(value);
                    return;
                case InvokeExpr.Generic:
                    AssertMap(value);
                    return;
                case InvokeExpr.MacroRecorder:
                    FromJsonBytes(value);
                    return;
            }
        }
        private static void ReadMethodBody(int value) {
        }
        private static void AssertMap(int value) {
        }
        private static void FromJsonBytes(int value) {
        }
    }
}
