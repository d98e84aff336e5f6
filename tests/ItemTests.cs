/*
 * Checks each item type on a live grid: numeric ranges and the range text added to descriptions,
 * decimal parsing that works under any culture, SI-prefix formatting and parsing, fixed choice
 * lists, enum values, file dialog editors, the color and font converters, and groups with
 * children. Most checks go through the row's own converter, using the Text and Type helpers, the
 * same way the grid does. Where a test changes global state, such as the thread culture, it
 * restores that state afterwards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TalriTia.PropGrid.Tests
{
  public class ItemTests : GridTest
  {
    [Fact]
    public void NumbersKeepOnlyConvertibleValuesInRange()
    {
      // The unsigned item's minimum is 1, not 0, so that 0 can serve as an out-of-range value
      // below.
      var items = new PropGridItemBase[] {
        new PropGridItemSInt64("c", "s", "d", 1, -5, 5),
        new PropGridItemUInt64("c", "u", "d", 2, 1, 5),
        new PropGridItemDouble("c", "f", "d", 3, -5, 5),
      };
      var selObj = Select(items);
      // The description gets " [min : max]" appended, built from the limits given to the
      // constructor.
      Assert.Equal("d [-5 : 5]", Row("s").PropertyDescriptor.Description);
      Assert.Equal("d [1 : 5]", Row("u").PropertyDescriptor.Description);
      Assert.Equal("d [-5 : 5]", Row("f").PropertyDescriptor.Description);

      // 4 is accepted. 6 is above the maximum, -6 or 0 is below the minimum, and "x" cannot be
      // converted, so all three are rejected. The value stays 4 and the handler fires exactly
      // once.
      foreach (var item in items) {
        int changes = 0;
        item.AddValueChanged(selObj, (o, e) => changes++);
        item.SetValue(selObj, 4);
        Assert.Equal(4.0, Convert.ToDouble(item.GetValue(selObj)));
        item.SetValue(selObj, 6);
        item.SetValue(selObj, item is PropGridItemUInt64 ? 0 : -6);
        item.SetValue(selObj, "x");
        Assert.Equal(4.0, Convert.ToDouble(item.GetValue(selObj)));
        Assert.Equal(1, changes);
      }
    }

    [Fact]
    public void DoubleTakesDotAndCommaUnderEitherCulture()
    {
      Select(new PropGridItemDouble("c", "f", "d", 1, 0, 10));
      // The culture is saved and restored in finally, so a failing assertion does not leave de-DE
      // set for later tests.
      var saved = Thread.CurrentThread.CurrentCulture;
      try {
        foreach (var culture in new[] { "en-US", "de-DE" }) {
          Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
          // Under both cultures, either "." or "," must be read as the decimal separator.
          Type(Row("f"), "1.5");
          Assert.Equal(1.5, Row("f").Value);
          Type(Row("f"), "2,5");
          Assert.Equal(2.5, Row("f").Value);
        }
      } finally {
        Thread.CurrentThread.CurrentCulture = saved;
      }
    }

    [Fact]
    public void PrefixSIShowsAndParsesPrefixedValues()
    {
      var item = new PropGridItemPrefixSI("c", "si", "d", 1, 0.001, 1e7, "Hz");
      Select(item);
      // The limits 0.001 and 1e7 are shown with prefixes as 1 mHz and 10 MHz.
      Assert.Equal("d [1 mHz : 10 MHz]", item.Description);
      item.SetValue(2500000.0);
      // 2500000 is scaled by mega to 2.5 and printed with the unit.
      Assert.Equal("2.5 MHz", Text(Row("si")));
      Type(Row("si"), "4.7 kHz");
      Assert.Equal(4700.0, Row("si").Value);
    }

    [Fact]
    public void PrefixRules()
    {
      Select(new PropGridItemPrefixSI("c", "si", "d", 1, -1e9, 1e9, "F"));
      var row = Row("si");
      var conv = row.PropertyDescriptor.Converter;
      var ctx = (ITypeDescriptorContext)row;
      // The prefix is applied even when the unit text differs, as in "2 mV" for a farad item,
      // which gives 2e-3. A lone "m" with no unit after it is not taken as milli, so "5 m" gives
      // 5. Text without a number, such as "kHz", gives 0.
      Assert.Equal(2e6, conv.ConvertFromString(ctx, "2 MHz"));
      Assert.Equal(2e-3, conv.ConvertFromString(ctx, "2 mV"));
      Assert.Equal(5.0, conv.ConvertFromString(ctx, "5 m"));
      Assert.Equal(0.0, conv.ConvertFromString(ctx, "kHz"));
      // Zero and values from 1 up to below 1000 get no prefix; a negative value keeps its sign, so
      // -0.0047 becomes -4.7 mF.
      Assert.Equal("0 F", conv.ConvertToString(ctx, 0.0));
      Assert.Equal("-4.7 mF", conv.ConvertToString(ctx, -0.0047));
      Assert.Equal("12 F", conv.ConvertToString(ctx, 12.0));
    }

    [Fact]
    public void EnumExOffersTheArrayAndTracksTheSelection()
    {
      var choices = new[] { "Low", "Mid", "High" };
      var exclusive = new PropGridItemEnumEx("c", "x", "d", 1, choices, true);
      var free = new PropGridItemEnumEx("c", "y", "d", 2, choices, false);
      Select(exclusive, free);

      var ctx = (ITypeDescriptorContext)Row("x");
      var conv = Row("x").PropertyDescriptor.Converter;
      // A new item starts on the first choice.
      Assert.Equal("Low", Row("x").Value);
      Assert.Equal(choices, conv.GetStandardValues(ctx).Cast<string>());
      // An exclusive list means the grid accepts only the listed choices and no free text.
      Assert.True(conv.GetStandardValuesExclusive(ctx));
      Assert.False(conv.GetStandardValuesExclusive((ITypeDescriptorContext)Row("y")));

      Assert.Equal(2, exclusive.GetItemIndex("High"));
      Assert.Equal(-1, exclusive.GetItemIndex("None"));
      // Valid indices run from 0 to Length-1; 3 and -1 are refused and leave the selection at 1.
      Assert.True(exclusive.SetSelectedItem(1));
      Assert.Equal(1, exclusive.GetSelectedItem());
      Assert.False(exclusive.SetSelectedItem(3));
      Assert.False(exclusive.SetSelectedItem(-1));
      Assert.Equal(1, exclusive.GetSelectedItem());
      // With no choices there is no first entry, so the value is an empty string.
      Assert.Equal("", new PropGridItemEnumEx("c", "z", "d", 3, new string[0], true).Value);
    }

    [Fact]
    public void EnumShowsTheEnumsOwnValues()
    {
      Select(new PropGridItemEnum("c", "e", "d", 1, DockStyle.Fill));
      var row = Row("e");
      Assert.Equal("Fill", Text(row));
      // The standard values are every DockStyle value, in Enum.GetValues order.
      Assert.Equal(Enum.GetValues(typeof(DockStyle)).Cast<object>(),
        row.PropertyDescriptor.Converter.GetStandardValues((ITypeDescriptorContext)row).Cast<object>());
    }

    [Fact]
    public void FilePathOffersADialogUnlessReadOnly()
    {
      var item = new PropGridItemFilePath("c", "p", "d", 1, "Pick", "Text|*.txt", form);
      Select(item);
      var ctx = (ITypeDescriptorContext)Row("p");
      var editor = (UITypeEditor)item.GetEditor(typeof(UITypeEditor));
      // Modal gives the row an ellipsis button that opens the dialog.
      Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(ctx));
      Assert.IsType<OpenFileDialog>(item.GetFileDialog());
      item.OpenDialog = false;
      // OpenDialog switches between an open dialog and a save dialog.
      Assert.IsType<SaveFileDialog>(item.GetFileDialog());
      item.SetReadOnly(true);
      // The same editor instance reports None once the item is read-only, so the button
      // disappears.
      Assert.Equal(UITypeEditorEditStyle.None, editor.GetEditStyle(ctx));
    }

    [Fact]
    public void ColorAndFontUseTheGridsConverters()
    {
      Select(new PropGridItemColor("c", "col", "d", 1), new PropGridItemFont("c", "font", "d", 2));
      // The item defaults are White for the color and size 10 for the font.
      Assert.Equal("White", Text(Row("col")));
      Type(Row("col"), "Red");
      Assert.Equal(Color.Red, Row("col").Value);

      Assert.Equal(10f, ((Font)Row("font").Value).Size);
      // The font is round-tripped through its display text with only the size changed.
      Type(Row("font"), Text(Row("font")).Replace("10", "12"));
      Assert.Equal(12f, ((Font)Row("font").Value).Size);
    }

    [Fact]
    public void GroupShowsItsChildrenUnderIt()
    {
      var group = new PropGridItemBase("c", "g", "d", 1);
      group.AddChild(new PropGridItemString("g", "a", "d", 3));
      group.AddChild(new PropGridItemString("g", "b", "d", 4));
      // The null child is expected to be ignored, so only a and b appear under the group.
      group.AddChild(null);
      var empty = new PropGridItemBase("c", "empty", "d", 2);
      empty.ClearChilds();
      Select(group, empty);
      Assert.False(Row("empty").Expandable);
      // A group row shows "..." as its value text.
      Assert.Equal("...", Text(Row("g")));
      Assert.True(Row("g").Expandable);
      Assert.Equal(new[] { "a", "b" }, Row("g").GridItems.Cast<GridItem>().Select(r => r.Label));
    }
  }
}
