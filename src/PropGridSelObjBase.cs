using System;
using System.Collections;
using System.ComponentModel;

namespace TalriTia.PropGrid
{
  /// <summary>
  /// CustomTypeDescriptor derived class. Using this one we can set arbitrary list
  /// of properties into Property Grid and categorize them.
  /// </summary>
  public class PropGridSelObjBase : CustomTypeDescriptor
  {
    /// <summary>
    /// The list holds PropGridItemBase instances; GetProperties copies them into a
    /// PropertyDescriptor array, so anything else added to it makes that copy throw.
    /// </summary>
    protected ArrayList m_Properties = new System.Collections.ArrayList();
    /// <summary>
    /// Get list of properties in this object.
    /// </summary>
    public ArrayList Properties
    {
      get { return m_Properties; }
    }

    /// <summary>
    /// Add property to selected object.
    /// </summary>
    /// <param name="property">Input, property to add</param>
    public void AddProperty(PropGridItemBase property)
    {
      // Null items are dropped here, which lets creators return null without breaking the list.
      if (property != null) {
        m_Properties.Add(property);
      }
    }

    /// <summary>
    /// Clear all properties in list.
    /// </summary>
    public void ClearProperties()
    {
      m_Properties.Clear();
    }

    /// <summary>
    /// Find property by ID in this selected object.
    /// </summary>
    /// <param name="pid">Input, property ID</param>
    /// <returns>Found property instance</returns>
    public PropGridItemBase PropertyById(uint pid)
    {
      return PropertyById(pid, m_Properties);
    }
    private static PropGridItemBase PropertyById(uint pid, ArrayList properties)
    {
      // The search is depth-first in insertion order, so when IDs repeat the first match wins, and
      // a parent is checked before its children.
      foreach (PropGridItemBase item in properties) {
        if (item.ID == pid) {
          return item;
        }
        if (item.Childs != null) {
          PropGridItemBase child = PropertyById(pid, item.Childs);
          if (child != null) {
            return child;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Attribute filters are ignored; the grid always receives every top-level item.
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
      return GetProperties();
    }
    /// <summary>
    /// Implements the selected object property descriptors method.
    /// </summary>
    /// <returns>Selected object instance</returns>
    public override PropertyDescriptorCollection GetProperties()
    {
      // Only top-level items are listed; children of groups are reached through the group items
      // themselves.
      PropertyDescriptor[] props = new PropertyDescriptor[m_Properties.Count];
      m_Properties.CopyTo(props, 0);
      return new PropertyDescriptorCollection(props);
    }
    public override object GetPropertyOwner(PropertyDescriptor pd)
    {
      // This object is the owner of every descriptor, because the values live in the descriptors
      // and not in a separate component.
      return this;
    }

  }
}
