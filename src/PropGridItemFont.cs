/*
 * Defines a property grid item for a font, starting as 10-point Arial; everything else comes from
 * the base item.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace TalriTia.PropGrid
{
  /// <summary>
  /// Font's property grid item.
  /// </summary>
  public class PropGridItemFont : PropGridItemBase
  {
    public PropGridItemFont(string category, string displayName, string description, uint pid) :
      base(category, displayName, description, pid)
    {
      m_Value = new Font("Arial", 10.0f);
    }
  }
}
