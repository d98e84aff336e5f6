/*
 * Drives PropGridXmlLayout.PropGridInitialize through a temporary file that holds both the LAYOUT
 * and VALUES sections. The test class acts as the converter: display text is "T_" plus the string
 * id, and a numeric id is the name's position in Ids plus one. The tests check a full layout with
 * categories, an expandable group and every value type, a set of inputs that must make
 * initialization return false, and a double with missing limits.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TalriTia.PropGrid.Tests
{
  public class XmlLayoutTests : GridTest, PropGridXmlLayout.IConverter
  {
    static readonly string[] Ids = { "Count", "Size", "Gain", "Path", "Title", "Freq", "Mode" };

    public string ToString(string sid) { return "T_" + sid; }
    /// <summary>
    /// IndexOf gives -1 for an unknown name, and in unchecked arithmetic (uint)-1 + 1 wraps to 0.
    /// "Gain" gives 2 + 1 = 3.
    /// </summary>
    public uint ToPropId(string pid) { return (uint)Array.IndexOf(Ids, pid) + 1; }

    bool Fill(string layout, string values, string rootLayout = "LAYOUT")
    {
      // The file is deleted in finally whether initialization returns or throws.
      string path = Path.GetTempFileName();
      try {
        File.WriteAllText(path, "<ROOT><LAYOUT>" + layout + "</LAYOUT><VALUES>" + values + "</VALUES></ROOT>");
        return PropGridXmlLayout.PropGridInitialize(grid, this, path, rootLayout, path, "VALUES");
      } finally {
        File.Delete(path);
      }
    }

    /// <summary>
    /// Size uses a lowercase type name and is still expected to load, so type names match
    /// regardless of case. Mode's val is an index into its choice list, so 2 selects "High".
    /// </summary>
    const string Values =
      "<Count type='PGPT_SINT64' min='-5' max='5' val='-3'/>" +
      "<Size type='pgpt_uint64' min='0' max='100' val='42'/>" +
      "<Gain type='PGPT_DOUBLE' min='0' max='2' val='1.5'/>" +
      "<Path type='PGPT_FILEPATH' filter='Text|*.txt' val='/tmp/a.txt'/>" +
      "<Title type='PGPT_STRING' val='hello'/>" +
      "<Freq type='PGPT_PREFSI' min='0' max='1e9' val='2500000' unit='Hz'/>" +
      "<Mode type='PGPT_ENUMEX' enum='Low|Mid|High' val='2'/>";

    [Fact]
    public void FillsCategoriesGroupsAndEveryType()
    {
      Assert.True(Fill(
        "<CATEGORY name='c1'><Count name='Count' desc='d'/><Size name='Size'/><Gain name='Gain'/>" +
        "<EXPANDABLE name='grp' desc='gd'><Path name='Path'/><Title name='Title'/></EXPANDABLE></CATEGORY>" +
        "<CATEGORY name='c2'><Freq name='Freq'/><Mode name='Mode'/></CATEGORY>", Values));

      var rows = Rows();
      Assert.Equal(new[] { "T_c1", "T_c2" },
        rows.Where(r => r.GridItemType == GridItemType.Category).Select(r => r.Label));
      // An EXPANDABLE element becomes a group item whose Childs hold the elements nested inside
      // it.
      var group = (PropGridItemBase)Row("T_grp").PropertyDescriptor;
      Assert.Equal(new[] { "T_Path", "T_Title" }, group.Childs.Cast<PropGridItemBase>().Select(c => c.DisplayName));
      // The desc attribute goes through the converter before the range text is appended.
      Assert.Equal("T_d [-5 : 5]", Row("T_Count").PropertyDescriptor.Description);

      Assert.Equal(-3L, Row("T_Count").Value);
      Assert.Equal(42UL, Row("T_Size").Value);
      Assert.Equal(1.5, Row("T_Gain").Value);
      Assert.Equal("Text|*.txt", ((PropGridItemFilePath)Row("T_Path").PropertyDescriptor).Filter);
      Assert.Equal("/tmp/a.txt", Row("T_Path").Value);
      Assert.Equal("hello", Row("T_Title").Value);
      Assert.Equal("2.5 MHz", Text(Row("T_Freq")));
      Assert.Equal("High", Row("T_Mode").Value);

      var selObj = (PropGridSelObjBase)grid.SelectedObject;
      // Every id from 1 to 7 must lead back to the property with the matching name.
      for (uint id = 1; id <= Ids.Length; id++) {
        Assert.Equal("T_" + Ids[id - 1], selObj.PropertyById(id).DisplayName);
      }
    }

    [Fact]
    public void BadInputGivesFalse()
    {
      const string layout = "<CATEGORY name='c'><Count name='n'/></CATEGORY>";
      Assert.True(Fill(layout, Values));

      // The inputs that must fail are: a missing file, an item outside any CATEGORY, the
      // unsupported type PGPT_BOOL, an empty values section, an unknown layout root, and a comment
      // node inside a category.
      Assert.False(PropGridXmlLayout.PropGridInitialize(grid, this, "missing.xml", "LAYOUT", "missing.xml", "VALUES"));
      Assert.False(Fill("<Count name='n'/>", Values));
      Assert.False(Fill(layout, "<Count type='PGPT_BOOL'/>"));
      Assert.False(Fill(layout, ""));
      Assert.False(Fill(layout, Values, "NOPE"));
      Assert.False(Fill("<CATEGORY name='c'><!-- note --><Count name='n'/></CATEGORY>", Values));
    }

    [Fact]
    public void MissingLimitsOfADoubleGiveZero()
    {
      // A CATEGORY without a name is accepted. A double with no val reads as 0, and a prefixed
      // item with no limits gets a maximum of 0.
      Assert.True(Fill("<CATEGORY><Gain name='g'/><Freq name='f'/></CATEGORY>",
        "<Gain type='PGPT_DOUBLE' max='2'/><Freq type='PGPT_PREFSI' unit='V'/>"));
      Assert.Equal(0.0, Row("T_g").Value);
      Assert.Equal(0.0, ((PropGridItemDouble)Row("T_f").PropertyDescriptor).MaxValue);
    }
  }
}
