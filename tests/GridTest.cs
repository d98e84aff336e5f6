using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalriTia.PropGrid.Tests
{
  /// <summary>
  /// A shown form with a docked PropertyGrid, as a caller sets it up; disposed after each test.
  /// </summary>
  public abstract class GridTest : IDisposable
  {
    protected readonly Form form = new Form();
    protected readonly PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };

    protected GridTest()
    {
      form.Controls.Add(grid);
      form.Show();
    }

    public void Dispose()
    {
      form.Dispose();
    }

    protected PropGridSelObjBase Select(params PropGridItemBase[] items)
    {
      var selObj = new PropGridSelObjBase();
      foreach (var item in items) {
        selObj.AddProperty(item);
      }
      grid.SelectedObject = selObj;
      return selObj;
    }

    /// <summary>The grid's rows, depth-first, as PropGridHelper walks them.</summary>
    protected List<GridItem> Rows()
    {
      var rows = new List<GridItem>();
      PropGridHelper.GetChilds(grid, null, true, ref rows);
      return rows;
    }

    protected GridItem Row(string label)
    {
      return Rows().Single(r => r.GridItemType == GridItemType.Property && r.Label == label);
    }

    /// <summary>The text the grid shows for a row, through the row's own converter.</summary>
    protected static string Text(GridItem row)
    {
      return row.PropertyDescriptor.Converter.ConvertToString((ITypeDescriptorContext)row, row.Value);
    }

    /// <summary>Sets text typed into a row, as the grid does: converter, then SetValue.</summary>
    protected void Type(GridItem row, string text)
    {
      var pd = row.PropertyDescriptor;
      pd.SetValue(grid.SelectedObject, pd.Converter.ConvertFromString((ITypeDescriptorContext)row, text));
    }
  }
}
