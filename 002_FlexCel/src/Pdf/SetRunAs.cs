/*
 * Base for PDF objects that take an object number from xref.GetAccessors when first needed and
 * then keep it. PushInstance starts writing under that number and InitResolver ends it, so
 * TestObject must run first or PushInstance gets -1.
 */
namespace FlexCel.Pdf {
    internal abstract class SetRunAs : SetValueReport {
        private int ObjectId = -1;

        internal SetRunAs() {
        }

        /// <summary>
        /// With skip set, returns -1 and allocates nothing. Otherwise the first call allocates a
        /// number and later calls return the same one.
        /// </summary>
        internal virtual int TestObject(ValueMapping stream, MetroImage xref, bool skip) {
            if (skip) return -1;
            if (ObjectId < 0)
                ObjectId = xref.GetAccessors();
            return ObjectId;
        }

        protected void PushInstance(ValueMapping stream, MetroImage xref) {
            QueryCommand.GetString(xref, stream, ObjectId);
            SetValueReport.Display(stream);
        }

        protected static void InitResolver(ValueMapping stream, MetroImage xref) {
            SetValueReport.FromEvent(stream);
            QueryCommand.GetUsername(stream);
        }

        internal virtual void RegisterLocal(ValueMapping stream) { }

        internal abstract void StubFile(ValueMapping stream, MetroImage xref, AudienceScope scope);
    }
}
