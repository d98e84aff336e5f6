/*
 * Defines a property grid item whose value starts as white; everything else comes from the shared
 * base item.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;

namespace TalriTia.PropGrid
{
  /// <summary>
  /// Color's property grid item.
  /// </summary>
  public class PropGridItemColor : PropGridItemBase
  {
    public PropGridItemColor(string category, string displayName, string description, uint pid) : 
      base(category, displayName, description, pid)
    {
      m_Value = Color.White;
    }
  }
}
