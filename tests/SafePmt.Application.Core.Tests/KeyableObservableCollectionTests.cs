using System;
using SafePmt.Application.Core.Common;
using SafePmt.Application.Core.Infrastructure;
using Xunit;

public class KeyableObservableCollectionTests
{
    private class Keyed : IKeyable
    {
        public string Key { get; set; }
    }

    [Fact]
    public void AKeyableCollectionRejectsASecondItemWithTheSameKey()
    {
        // Items given to the constructor also count when checking for duplicates.
        var items = new KeyableObservableCollection<Keyed>(new[] { new Keyed { Key = "a" } });
        items.Add(new Keyed { Key = "b" });
        Assert.Equal("b", items["b"].Key);
        // An unknown key gives null, not an exception.
        Assert.Null(items["c"]);
        Assert.Throws<InvalidOperationException>(() => items.Add(new Keyed { Key = "a" }));
        // Replacing by index is checked too, and "b" is already at index 1.
        Assert.Throws<InvalidOperationException>(() => items[0] = new Keyed { Key = "b" });
        // The failed add and the failed replace leave the collection unchanged.
        Assert.Equal(2, items.Count);
    }
}
