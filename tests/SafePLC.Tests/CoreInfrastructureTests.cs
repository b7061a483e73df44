using SafePLC.Core.UndoFw;
using Xunit;

namespace SafePLC.Tests
{
    // UndoRoot.Current is one for the process, so the undo tests must not run in parallel.
    [Collection("UndoRoot")]
    public class UndoCollectionTests
    {
        // Collections made with (false, false) touch neither the document-dirty nor the
        // compilation-dirty flag, so no document has to be open.
        private static UndoObservableCollection<string> NewCollection()
        {
            // UndoRoot.Current is shared by the whole process, so it is cleared first. Otherwise
            // Undo could reach commands left by an earlier test.
            UndoRoot.Current.Clear();
            UndoRoot.Current.IsUndoEnabled = true;
            return new UndoObservableCollection<string>(false, false);
        }

        [Fact]
        public void EditingAListIsUndoneAndRedoneOneCommandAtATime()
        {
            var list = NewCollection();

            // Each NewUndoCommand starts one undo step. Every change up to the next call belongs
            // to that step.
            Undo.NewUndoCommand("add");
            list.Add("a");
            list.Add("b");
            list.Add("c");
            Undo.NewUndoCommand("edit");
            list.Remove("b");
            list[0] = "A";
            // ["A", "c"] becomes ["c", "A"].
            list.Move(1, 0);

            Assert.Equal(new[] { "c", "A" }, list);

            // One Undo reverts the remove, the set and the move of "edit" together.
            UndoRoot.Current.Undo();
            Assert.Equal(new[] { "a", "b", "c" }, list);

            UndoRoot.Current.Undo();
            Assert.Empty(list);

            UndoRoot.Current.Redo();
            UndoRoot.Current.Redo();
            Assert.Equal(new[] { "c", "A" }, list);
        }

        [Fact]
        public void ClearingIsRecordedItemByItemSoUndoBringsEveryItemBack()
        {
            var list = NewCollection();
            Undo.NewUndoCommand("fill");
            list.Add("x");
            list.Add("y");

            Undo.NewUndoCommand("clear");
            // Undo must bring back both items in their old order.
            list.Clear();
            Assert.Empty(list);

            UndoRoot.Current.Undo();
            Assert.Equal(new[] { "x", "y" }, list);
        }

        [Fact]
        public void ChangesWhileUndoIsDisabledAreNotRecorded()
        {
            var list = NewCollection();
            // Changes made with undo off, as while loading, leave nothing that Undo could revert.
            UndoRoot.Current.IsUndoEnabled = false;
            list.Add("loaded");
            UndoRoot.Current.IsUndoEnabled = true;

            Assert.False(UndoRoot.Current.CanUndo);
            Assert.Equal(new[] { "loaded" }, list);
        }
    }

    [Collection("UndoRoot")]
    public class UndoFieldChangeTests
    {
        private class Holder
        {
            private int _value;

            public int Value
            {
                get { return _value; }
                set
                {
                    // This form names the field by an expression. SetForBackup and SetDiscardable
                    // name it by a string.
                    Undo.OnChangingField(this, () => _value, _value, value, false, false);
                    _value = value;
                }
            }

            public void SetForBackup(int value)
            {
                Undo.OnChangingField(this, "_value", _value, value, false, false, forBackupOnly: true);
                _value = value;
            }

            public void SetDiscardable(int value)
            {
                Undo.OnChangingField(this, "_value", _value, value, false, false, discardCommand: true);
                _value = value;
            }
        }

        public UndoFieldChangeTests()
        {
            UndoRoot.Current.Clear();
            UndoRoot.Current.IsUndoEnabled = true;
        }

        [Fact]
        public void AFieldNamedByExpressionIsRestoredByUndo()
        {
            var holder = new Holder();
            Undo.NewUndoCommand("set");
            holder.Value = 5;

            UndoRoot.Current.Undo();

            Assert.Equal(0, holder.Value);
        }

        [Fact]
        public void AChangeForBackupOnlyIsNoUndoStep()
        {
            var holder = new Holder();
            Undo.NewUndoCommand("backup");
            holder.SetForBackup(7);

            Assert.False(UndoRoot.Current.CanUndo);
            Assert.Equal(7, holder.Value);
        }

        [Fact]
        public void ADiscardableChangeOpensNoCommandOfItsOwnButJoinsAnOpenOne()
        {
            var holder = new Holder();
            // No command is open, so this change becomes no undo step.
            holder.SetDiscardable(3);
            Assert.False(UndoRoot.Current.CanUndo);

            Undo.NewUndoCommand("set");
            holder.Value = 4;
            // This change joins "set", so one Undo reverts both 4 and 9, back to 3.
            holder.SetDiscardable(9);
            UndoRoot.Current.Undo();

            Assert.Equal(3, holder.Value);
        }
    }
}
