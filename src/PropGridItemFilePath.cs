/*
 * Holds a file path as a property grid item and lets the user pick it with a file dialog. The item
 * keeps the dialog caption, filter and owner window. Its constructor attaches an editor attribute,
 * so the grid asks PropGridPropFilePathEditor to handle edits. That editor reads the item back
 * from the context's property descriptor, gets a dialog from GetFileDialog, and returns the chosen
 * file name or else the old value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

namespace TalriTia.PropGrid
{
  /// <summary>
  /// File path's property grid item. 
  /// </summary>
  public class PropGridItemFilePath : PropGridItemBase
  {
    public bool OpenDialog = true;
    private string m_Filter;
    public string Filter
    {
      get { return m_Filter; }
    }
    private string m_Caption;
    public string Caption
    {
      get { return m_Caption; }
    }
    private Form m_Parent;
    public Form Parent
    {
      get { return m_Parent; }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="category">Simple (item) category</param>
    /// <param name="displayName">Item name</param>
    /// <param name="description">Item description</param>
    /// <param name="caption">File dialog caption</param>
    /// <param name="filter">File dialog filter</param>
    /// <param name="parent">File dialog parent window</param>
    public PropGridItemFilePath(string category, string displayName, string description, uint pid, 
                                string caption, string filter, Form parent) :
                                base(category, displayName, description, pid)
    {
      m_Filter = filter;
      m_Caption = caption;
      m_Parent = parent;
      m_Value = string.Empty;
      // Registering the editor makes the grid show a button that opens the modal dialog for this
      // property.
      AddAttribute(new EditorAttribute(typeof(PropGridPropFilePathEditor), typeof(System.Drawing.Design.UITypeEditor)));
    }
    /// <summary>
    /// Return file dialog instance. 
    /// Override this method if you need save dialog.
    /// </summary>
    public virtual FileDialog GetFileDialog()
    {
      if (OpenDialog) {
        return new OpenFileDialog();
      }
      return new SaveFileDialog();
    }
  }
  class PropGridPropFilePathEditor : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      PropGridItemFilePath item = context.PropertyDescriptor as PropGridItemFilePath;
      // A read-only item gets no edit button, while a descriptor of some other item type still
      // gets the modal style.
      if (item != null && item.IsReadOnly) {
        return UITypeEditorEditStyle.None;
      }
      return UITypeEditorEditStyle.Modal;
    }
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      PropGridItemFilePath item = context.PropertyDescriptor as PropGridItemFilePath;

      if (item != null) {
        FileDialog fdlg = item.GetFileDialog();
        if (fdlg != null) {

          // A null or empty filter leaves the dialog's own default filter in place.
          if (item.Filter != null && item.Filter.Length > 0) {
            fdlg.Filter = item.Filter;
          }
          fdlg.Title = item.Caption;

          DialogResult res = (item.Parent != null ? fdlg.ShowDialog(item.Parent) : fdlg.ShowDialog());
          // Cancel or any other result keeps the value that was passed in, so the property stays
          // unchanged.
          if (DialogResult.OK == res) {
            value = fdlg.FileName;
          }
          fdlg.Dispose();
        }
      }
      return value;
    }
  }
}
