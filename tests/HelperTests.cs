/*
 * Tests PropGridHelper and PropGridSelObjBase against a shown grid. The checks cover lookup by
 * numeric id through nested children, clearing, toolbar button visibility and insertion,
 * depth-first row walking, selection, and read-only propagation. SelectSample rebuilds the shared
 * fixture for each test that calls it. The fixture is a group with id 7 holding a read-only child,
 * a read-only sibling, a free item in a second category, and a null entry in the selection list.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TalriTia.PropGrid.Tests
{
  public class HelperTests : GridTest
  {
    /// <summary>
    /// These fields stay null until SelectSample runs, so tests that use them must call it first.
    /// </summary>
    PropGridItemBase group, locked, inner, free;

    PropGridSelObjBase SelectSample()
    {
      group = new PropGridItemBase("a", "group", "d", 7);
      locked = new PropGridItemString("a", "locked", "d", 1);
      inner = new PropGridItemString("group", "inner", "d", 2);
      // free and inner share id 2; the lookup test expects the nested inner to be returned rather
      // than free.
      free = new PropGridItemString("b", "free", "d", 2);
      locked.SetReadOnly(true);
      inner.SetReadOnly(true);
      group.AddChild(inner);
      // The null entry is expected to be skipped, leaving three top-level properties.
      return Select(group, locked, null, free);
    }

    [Fact]
    public void SelectedObjectFindsNestedItemsAndClears()
    {
      var selObj = SelectSample();
      Assert.Equal(3, selObj.Properties.Count);
      Assert.Same(group, selObj.PropertyById(7));
      Assert.Same(inner, selObj.PropertyById(2));
      Assert.Null(selObj.PropertyById(3));

      selObj.ClearProperties();
      grid.Refresh();
      Assert.Empty(Rows());
    }

    [Fact]
    public void ToolbarButtonsShowHideAndInsert()
    {
      var strip = grid.Controls.OfType<ToolStrip>().Single();
      int count = strip.Items.Count;
      PropGridHelper.ShowToolStripButton(grid, 0, false);
      Assert.False(strip.Items[0].Available);
      PropGridHelper.ShowToolStripButton(grid, 0, true);
      Assert.True(strip.Items[0].Available);
      // Indices of -1 and count are out of range, and the test expects them to change no button at
      // all.
      PropGridHelper.ShowToolStripButton(grid, -1, false);
      PropGridHelper.ShowToolStripButton(grid, count, false);
      Assert.All(strip.Items.Cast<ToolStripItem>(), i => Assert.True(i.Available));

      var button = new ToolStripButton("mine");
      Assert.True(PropGridHelper.InsertToolStripButton(grid, 1, button));
      Assert.Same(button, strip.Items[1]);
      Assert.Equal(count + 1, strip.Items.Count);
    }

    [Fact]
    public void NavigationWalksAndSelectsItems()
    {
      Assert.Null(PropGridHelper.GetRoot(grid));
      SelectSample();
      Assert.Equal(GridItemType.Root, PropGridHelper.GetRoot(grid).GridItemType);
      // Category rows appear in the walk too, each followed depth-first by its items and their
      // children.
      Assert.Equal(new[] { "a", "group", "inner", "locked", "b", "free" }, Rows().Select(r => r.Label));

      // The test expects free to be chosen, skipping the group row and both read-only rows.
      PropGridHelper.SelectFirstEditable(grid);
      Assert.Same(free, grid.SelectedGridItem.PropertyDescriptor);
      Assert.True(PropGridHelper.SelectProperty(grid, inner));
      Assert.Same(inner, grid.SelectedGridItem.PropertyDescriptor);
      // An item that is not in the current selection cannot be selected, so the call returns
      // false.
      Assert.False(PropGridHelper.SelectProperty(grid, new PropGridItemString("a", "x", "d", 5)));
    }

    [Fact]
    public void SetAllReadOnlyReachesShownItems()
    {
      SelectSample();
      PropGridHelper.SetAllReadOnly(grid, false);
      Assert.False(locked.IsReadOnly || inner.IsReadOnly);
      PropGridHelper.SetAllReadOnly(grid, true);
      // After setting true, only the top-level items are checked.
      Assert.True(new[] { group, locked, free }.All(i => i.IsReadOnly));
    }
  }
}
