using System;
using System.Xml;
using System.Windows.Forms;

namespace TalriTia.PropGrid
{
  /// <summary>
  /// This class initialize a System.Windows.Forms.PropertyGrid 
  /// class filling this one with categories and properties.
  /// The data for filling is extracted from two (in general) xml
  /// files. One, layout of PropertyGrid's items (layout) and another
  /// contain values of properties (values). These two files could be one.
  /// rootNodeLayout and rootNodeValues specify root (parent) nodes from 
  /// which the search for properties will be provided.
  /// </summary>
  public static class PropGridXmlLayout
  {
    /// <summary>
    /// PropGridItemBase's human readable strings conversion interface.
    /// </summary>
    public interface IConverter
    {
      /// <summary>
      /// Search for human readable string to be show as name and 
      /// description in PropertyGrid.
      /// </summary>
      /// <param name="sid">String id</param>
      /// <returns>String</returns>
      string ToString(string sid); 
      /// <summary>
      /// Get property ID from its representing string.
      /// </summary>
      /// <param name="pid">Property ID string</param>
      /// <returns>Numerical property ID</returns>
      uint ToPropId(string pid);
    }
    private enum PROPTYPE
    {
      PGPT_NONE     = 0,
      PGPT_SINT64   = 1,
      PGPT_UINT64   = 2,
      PGPT_DOUBLE   = 3,
      PGPT_FILEPATH = 4,
      PGPT_STRING   = 5,
      PGPT_PREFSI   = 6,
      PGPT_ENUMEX   = 7
    };

    /// <summary>
    /// Initialize a PropertyGrid.
    /// </summary>
    /// <param name="grid">Input, PropertyGrid instance to be initialized</param>
    /// <param name="converter">Input, PropGridItemBase's human readable string converter</param>
    /// <param name="pathLayout">Input, path to layout xml configuration file</param>
    /// <param name="rootNodeLayout">Input, name of root node of layout configuration file</param>
    /// <param name="pathValues">Input, path to values xml configuration file</param>
    /// <param name="rootNodeValues">Input, name of root node of values configuration file</param>
    /// <returns>true - success, false - error</returns>
    public static bool PropGridInitialize(PropertyGrid grid,
                                  IConverter converter,
                                  string pathLayout, string rootNodeLayout,
                                  string pathValues, string rootNodeValues)
    {
      XmlDocument xmll = Load(pathLayout);
      // When both paths are the same string the layout document is reused as the values document,
      // so the file is read and parsed only once.
      XmlDocument xmlv = (pathLayout == pathValues ? xmll : Load(pathValues));
      // Arguments are checked only after loading, so an unreadable file and a null grid or
      // converter give the same false result.
      if (grid == null || converter == null || xmll == null || xmlv == null) {
        return false;
      }
      // Only direct children of the document element are searched, so each root node name must
      // name an immediate child of the top element.
      XmlNode nodel = GetChildNode(xmll.DocumentElement, rootNodeLayout);
      XmlNode nodev = GetChildNode(xmlv.DocumentElement, rootNodeValues);
      if (nodel == null || nodev == null) {
        return false;
      }
      PropGridSelObjBase selObj = new PropGridSelObjBase();
      // The selection object is attached before it is filled; on a later failure the grid keeps a
      // partly filled object and the method still returns false.
      grid.SelectedObject = selObj;
      // Every child of the layout root must be a CATEGORY element; a comment or whitespace node
      // here also makes initialization fail.
      foreach (XmlNode category in nodel.ChildNodes) {
        if (false == PropGridAddCategory(selObj, converter, category, nodev)) {
          return false;
        }
      }
      grid.Refresh();
      return true;
    }
    private static XmlNode GetChildNode(XmlNode parent, string nodeName)
    {
      // A null parent yields null instead of throwing, so a missing values document element
      // reaches the null check in the caller.
      if (parent != null)
      foreach (XmlNode node in parent.ChildNodes) {
        if (node.Name == nodeName) {
          return node;
        }
      }
      return null;
    }
    private static XmlDocument Load(string path)
    {
      try {
        XmlDocument xml = new XmlDocument();
        // With no resolver, external entities and DTDs referenced by the file are not fetched
        // while loading.
        xml.XmlResolver = null;
        xml.Load(path);
        return xml;
      } catch(Exception) {
      }
      return null;
    }
    private static string GetNodeAttribute(XmlNode node, string name)
    {
      // A node without attributes, such as a comment or text node, has a null Attributes
      // collection and gives null here.
      if (node.Attributes != null)
      foreach (XmlAttribute attr in node.Attributes) {
        if(attr.Name == name) {
          return attr.Value;
        }
      }
      return null;
    }
    private static string GetName(IConverter converter, XmlNode node)
    {
      string n = GetNodeAttribute(node, "name");
      // A missing attribute gives an empty string without consulting the converter.
      if (n == null) return string.Empty;
      return converter.ToString(n);
    }
    private static string GetDescription(IConverter converter, XmlNode node)
    {
      string desc = GetNodeAttribute(node, "desc");
      if (desc == null) return string.Empty;
      return converter.ToString(desc);
    }
    private static void GetMinMaxVal(XmlNode node, ref double min, ref double max, ref double val)
    {
      string str = GetNodeAttribute(node, "min");
      // A missing or unparsable attribute leaves the value at zero, because TryParse writes zero
      // on failure.
      double.TryParse(PropGridItemDouble.AdjustDecimalSeparator(str ?? string.Empty), out min);

      str = GetNodeAttribute(node, "max");
      double.TryParse(PropGridItemDouble.AdjustDecimalSeparator(str ?? string.Empty), out max);

      str = GetNodeAttribute(node, "val");
      double.TryParse(PropGridItemDouble.AdjustDecimalSeparator(str ?? string.Empty), out val);
    }
    private static PROPTYPE GetType(IConverter converter, XmlNode node)
    {
      try {
        string s = GetNodeAttribute(node, "type");
        // The type attribute is matched case-insensitively against the enum names, so
        // "pgpt_double" and "PGPT_DOUBLE" both work; numeric text such as "3" also parses.
        return (PROPTYPE)Enum.Parse(typeof(PROPTYPE), s, true);
      } catch(Exception) {
        // A missing attribute or an unknown name ends up here, which makes the property fail to
        // load.
        return PROPTYPE.PGPT_NONE;
      }
    }
    private static uint GetPropertyId(IConverter converter, XmlNode node)
    {
      // The property ID comes from the element name of the value node, not from an attribute.
      return converter.ToPropId(node.Name);
    }
    private static bool PropGridAddCategory(PropGridSelObjBase selObj, IConverter converter, XmlNode category, XmlNode nodeValues)
    {
      // Any non-CATEGORY child aborts the whole grid initialization, not only this category.
      if (category == null || category.Name != "CATEGORY") {
        return false;
      }
      string name = GetName(converter, category);
      foreach (XmlNode prop in category.ChildNodes) {
        if (false == PropGridAddProp(selObj, converter, prop, name, null, nodeValues)) {
          return false;
        }
      }
      return true;
    }
    private static bool PropGridAddProp(PropGridSelObjBase selObj, IConverter converter, XmlNode property, string category, PropGridItemBase expandable, XmlNode values)
    {
      if (property == null) {
        return false;
      }
      string name = GetName(converter, property);
      string desc = GetDescription(converter, property);
      PropGridItemBase item = null;

      // An EXPANDABLE element with no children is treated as an ordinary property and looked up in
      // the values node.
      if (property.ChildNodes.Count > 0 && "EXPANDABLE" == property.Name) {
        // The group item gets ID 0, so a search for ID 0 may return a group instead of a leaf.
        item = new PropGridItemBase(category, name, desc, 0);
        foreach (XmlNode subprop in property.ChildNodes) {
          // Children of a group are given the group's display name as their category.
          if (false == PropGridAddProp(selObj, converter, subprop, name, item, values)) {
            return false;
          }
        }
      } else {
        // Values are looked up only among direct children of the values root by the layout
        // element's name; if none matches, the property fails to load.
        XmlNode nodeval = GetChildNode(values, property.Name);
        if (nodeval == null) {
          return false;
        }
        uint pid = GetPropertyId(converter, nodeval);
        PROPTYPE type = GetType(converter, nodeval);
        if (PROPTYPE.PGPT_SINT64 == type) {
          item = CreateSInt64(nodeval, category, name, desc, pid);
        } else if (PROPTYPE.PGPT_UINT64 == type) {
          item = CreateUInt64(nodeval, category, name, desc, pid);
        } else if (PROPTYPE.PGPT_DOUBLE == type) {
          item = CreateDouble(nodeval, category, name, desc, pid);
        } else if (PROPTYPE.PGPT_FILEPATH == type) {
          item = CreateFilePath(nodeval, category, name, desc, pid);
        } else if (PROPTYPE.PGPT_STRING == type) {
          item = CreateString(nodeval, category, name, desc, pid);
        } else if (PROPTYPE.PGPT_PREFSI == type) {
          item = CreatePrefixSI(nodeval, category, name, desc, pid);
        } else if (PROPTYPE.PGPT_ENUMEX == type) {
          item = CreateEnumEx(nodeval, category, name, desc, pid);
        } else  {
          return false;
        }
      }
      // A property inside a group is attached only to that group, not to the top-level list.
      if (expandable != null) {
        expandable.AddChild(item);
      } else {
        selObj.AddProperty(item);
      }
      return true;
    }
    private static PropGridItemBase CreateSInt64(XmlNode propValue, string category, string name, string desc, uint pid)
    {
      // Unparsable or missing limits are zero, so a node with no min and max accepts only zero.
      long min = 0; long.TryParse(GetNodeAttribute(propValue, "min"), out min);
      long max = 0; long.TryParse(GetNodeAttribute(propValue, "max"), out max);
      long val = 0; long.TryParse(GetNodeAttribute(propValue, "val"), out val);
      PropGridItemBase item = new PropGridItemSInt64(category, name, desc, pid, min, max);
      // The value passes through the item's SetValue, so a value outside min and max may be
      // dropped.
      item.SetValue(val);
      return item;
    }
    private static PropGridItemBase CreateUInt64(XmlNode propValue, string category, string name, string desc, uint pid)
    {
      ulong min = 0; ulong.TryParse(GetNodeAttribute(propValue, "min"), out min);
      ulong max = 0; ulong.TryParse(GetNodeAttribute(propValue, "max"), out max);
      ulong val = 0; ulong.TryParse(GetNodeAttribute(propValue, "val"), out val);
      PropGridItemBase item = new PropGridItemUInt64(category, name, desc, pid, min, max);
      item.SetValue(val);
      return item;
    }
    private static PropGridItemBase CreateDouble(XmlNode propValue, string category, string name, string desc, uint pid)
    {
      double min = 0; double max = 0; double val = 0;
      GetMinMaxVal(propValue, ref min, ref max, ref val);
      PropGridItemBase item = new PropGridItemDouble(category, name, desc, pid, min, max);
      item.SetValue(val);
      return item;
    }
    private static PropGridItemBase CreateFilePath(XmlNode propValue, string category, string name, string desc, uint pid)
    {
      string filter = GetNodeAttribute(propValue, "filter");
      PropGridItemBase item = new PropGridItemFilePath(category, name, desc, pid, null, filter, null);
      item.SetValue(GetNodeAttribute(propValue, "val") ?? string.Empty);
      return item;
    }
    private static PropGridItemBase CreateString(XmlNode propValue, string category, string name, string desc, uint pid)
    {
      PropGridItemBase item = new PropGridItemString(category, name, desc, pid);
      item.SetValue(GetNodeAttribute(propValue, "val"));
      return item;
    }
    private static PropGridItemBase CreatePrefixSI(XmlNode propValue, string category, string name, string desc, uint pid)
    {
      double min = 0; double max = 0; double val = 0;
      GetMinMaxVal(propValue, ref min, ref max, ref val);
      PropGridItemBase item = new PropGridItemPrefixSI(category, name, desc, pid, min, max, GetNodeAttribute(propValue, "unit"));
      item.SetValue(val);
      return item;
    }
    private static PropGridItemBase CreateEnumEx(XmlNode propValue, string category, string name, string desc, uint pid)
    {
      string enums = GetNodeAttribute(propValue, "enum");
      if (enums == null) {
        // Returning null here still lets the caller report success, and AddProperty then skips the
        // null item.
        return null;
      }
      // Choices are separated by '|', so "Low|Mid|High" gives three entries.
      PropGridItemEnumEx item = new PropGridItemEnumEx(category, name, desc, pid, enums.Split('|'), true);
      int val = 0; int.TryParse(GetNodeAttribute(propValue, "val"), out val);
      // The stored value is an index into the choices, with zero (the first choice) when the
      // attribute is missing or unparsable.
      item.SetSelectedItem(val);
      return item;
    }
  }
}
