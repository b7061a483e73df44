using System;
using System.Linq.Expressions;

namespace SafePLC.Core.UndoFw
{
    /// <summary>
    /// Entry points for recording changes; every call is ignored while undo or redo is running or
    /// undo is disabled, so replayed changes are never recorded again.
    /// </summary>
    static class Undo
    {
        public static void NewUndoCommand(string idsCommandName)
        {
            if (UndoRoot.Current.IsUndoingOrRedoing || !UndoRoot.Current.IsUndoEnabled)
                return;

            UndoRoot.Current.NewUndoCommand(idsCommandName);
        }

        public static void BeginCommandBatch(string idsCommandBatchName)
        {
            if (UndoRoot.Current.IsUndoingOrRedoing || !UndoRoot.Current.IsUndoEnabled)
                return;

            UndoRoot.Current.BeginCommandBatch(idsCommandBatchName);
        }


        /// <summary>
        /// Returns false when the call is ignored; otherwise returns whatever the undo root reports
        /// for closing the batch.
        /// </summary>
        public static bool EndCommandBatch(string idsCommandBatchName = null)
        {
            if (UndoRoot.Current.IsUndoingOrRedoing || !UndoRoot.Current.IsUndoEnabled)
                return false;

            return UndoRoot.Current.EndCommandBatch(idsCommandBatchName);
        }

        #region Change methods


        /// <summary>
        /// Records a property change under the property name, with the old and new value kept for
        /// undo and redo.
        /// </summary>
        public static void OnChangingProperty(object instance, string propertyName, object oldValue, object newValue, bool makeDocumentDirty = true, bool makeCompilationDirty = true)
        {
            if (UndoRoot.Current.IsUndoingOrRedoing || !UndoRoot.Current.IsUndoEnabled)
                return;

            UndoRoot.Current.AddChange(instance, propertyName, new UndoPropertyChange(oldValue, newValue), makeDocumentDirty, makeCompilationDirty);
        }

        /// <summary>
        /// Raise event that some field has been changed and save field new and old value for undo and redo.
        /// </summary>
        /// <param name="instance">The object that contains modified field.</param>
        /// <param name="fieldName">The name of modified field.</param>
        /// <param name="oldValue">Old field value.</param>
        /// <param name="newValue">New field value.</param>
        /// <param name="makeDocumentDirty">When set to true - mark document is dirty after changes</param>
        /// <param name="makeCompilationDirty">When set to true - mark document for recompilation after changes</param>
        /// <param name="undoAndSave">When set to true - the change is an undo step and always marks the document dirty, so it is saved.</param>
        /// <param name="forBackupOnly">When set to true - no undo step is recorded; only the document is marked dirty (when makeDocumentDirty), so the value is kept by the next save.</param>
        /// <param name="discardCommand">When set to true - the change joins an open undo command only; with none open it is not recorded, instead of opening a "Selection" command of its own.</param>
        public static void OnChangingField(object instance, string fieldName, object oldValue, object newValue, bool makeDocumentDirty = true, bool makeCompilationDirty = true,
            bool undoAndSave = false, bool forBackupOnly = false, bool discardCommand = false)
        {
            if (UndoRoot.Current.IsUndoingOrRedoing || !UndoRoot.Current.IsUndoEnabled)
                return;

            if (forBackupOnly)
            {
                if (makeDocumentDirty)
                    MarkDocumentDirty();
                return;
            }

            if (discardCommand && UndoRoot.Current.UndoStackTop == null)
                return;

            UndoRoot.Current.AddChange(instance, fieldName, new UndoFieldChange(oldValue, newValue), makeDocumentDirty || undoAndSave, makeCompilationDirty);
        }

        /// <summary>
        /// As OnChangingField, with the field named by an expression such as () => _name, so a
        /// renamed field cannot leave a stale name behind.
        /// </summary>
        public static void OnChangingField<T>(object instance, Expression<Func<T>> field, object oldValue, object newValue, bool makeDocumentDirty = true, bool makeCompilationDirty = true)
        {
            OnChangingField(instance, GetMemberName(field), oldValue, newValue, makeDocumentDirty, makeCompilationDirty);
        }

        private static void MarkDocumentDirty()
        {
            if (SafePlcApi.Current?.Main?.Document != null)
                SafePlcApi.Current.Main.Document.IsDocumentDirty = true;
        }

        private static string GetMemberName<T>(Expression<Func<T>> member)
        {
            Expression body = member.Body;
            // A value-type field boxed to object arrives wrapped in a conversion.
            if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
                body = unary.Operand;
            MemberExpression memberExpression = body as MemberExpression;
            if (memberExpression == null)
                throw new ArgumentException("The expression must name a field or property, as in () => _field.", nameof(member));
            return memberExpression.Member.Name;
        }

        #endregion
    }
}
