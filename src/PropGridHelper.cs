/*
 * Adjusts a WinForms PropertyGrid from outside. It shows, hides or inserts buttons on the grid's
 * first ToolStrip child, and moves the splitter and resizes the help pane through non-public
 * members found by reflection. The item-walking helpers start from the root above the current
 * selection, collect items depth-first, and act on those whose descriptor is a PropGridItemBase.
 * If the grid has no selected item, they find nothing.
 */
namespace TalriTia.PropGrid {

public static class PropGridHelper {

	/// <summary>
	/// A grid without a tool strip, or a position outside the strip's item range, is ignored
	/// silently.
	/// </summary>
	public static void ShowToolStripButton(System.Windows.Forms.PropertyGrid grid, int pos, bool show) {
		System.Windows.Forms.ToolStrip tStrip = GetToolStrip(grid);
		if (tStrip != null && pos >= 0 && pos < tStrip.Items.Count)
			tStrip.Items[pos].Visible = show;
	}

	/// <summary>
	/// Returns false only when no tool strip exists; butPos is not checked here, so its allowed
	/// range is that of ToolStripItemCollection.Insert.
	/// </summary>
	public static bool InsertToolStripButton(System.Windows.Forms.PropertyGrid propGrid, int butPos, System.Windows.Forms.ToolStripButton button) {
		System.Windows.Forms.ToolStrip tStrip = GetToolStrip(propGrid);
		if (tStrip == null)
			return false;

		tStrip.Items.Insert(butPos, button);
		return true;
	}

	/// <summary>
	/// Returns the first direct child control that is a ToolStrip, or null.
	/// </summary>
	private static System.Windows.Forms.ToolStrip GetToolStrip(System.Windows.Forms.PropertyGrid propGrid) {
		foreach (System.Windows.Forms.Control ctrl in propGrid.Controls) {
			System.Windows.Forms.ToolStrip tStrip = ctrl as System.Windows.Forms.ToolStrip;
			if (tStrip != null)
				return tStrip;
		}

		return null;
	}

	/// <summary>
	/// Reads the grid's non-public "gridView" field and calls its non-public "MoveSplitterTo" with
	/// x; any exception, including a member not being found, becomes false.
	/// </summary>
	public static bool MoveSplitter(System.Windows.Forms.PropertyGrid propGrid, int x) {
		try {
			object gridView = typeof(System.Windows.Forms.PropertyGrid).InvokeMember("gridView",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetField,
				null, propGrid, null);

			gridView.GetType().InvokeMember("MoveSplitterTo",
				System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod,
				null, gridView, new object[] { x });

		} catch (System.Exception) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Sets Lines on every child whose runtime type is named "DocComment", then sets the non-public
	/// "userSized" field declared on that type's base class to true. A reflection failure returns
	/// false; a grid without such a child returns true.
	/// </summary>
	public static bool ResizeHelp(System.Windows.Forms.PropertyGrid propGrid, int nNumLines) {
		try {
			System.Reflection.PropertyInfo sizeProperty = propGrid.GetType().GetProperty("Controls");
			System.Windows.Forms.Control.ControlCollection controls =
				(System.Windows.Forms.Control.ControlCollection)sizeProperty.GetValue(propGrid, null);

			foreach (System.Windows.Forms.Control c in controls) {
				System.Type t = c.GetType();
				if ("DocComment" != t.Name)
					continue;

				sizeProperty = t.GetProperty("Lines");
				sizeProperty.SetValue(c, nNumLines, null);

				System.Reflection.FieldInfo fi = t.BaseType.GetField("userSized",
					System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				fi.SetValue(c, true);
			}

		} catch (System.Exception) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Bounds suffix for descriptions, e.g. 0 and 10 give " [0 : 10]".
	/// </summary>
	internal static string RangeToStr(object min, object max) {
		return " [" + min.ToString() + " : " + max.ToString() + "]";
	}

	/// <summary>
	/// Climbs Parent links from the selected item to the top; null when nothing is selected, which
	/// makes every caller below do nothing.
	/// </summary>
	public static System.Windows.Forms.GridItem GetRoot(System.Windows.Forms.PropertyGrid grid) {
		if (grid.SelectedGridItem == null)
			return null;

		System.Windows.Forms.GridItem parent = grid.SelectedGridItem;
		while (parent.Parent != null)
			parent = parent.Parent;

		return parent;
	}

	/// <summary>
	/// Appends in depth-first pre-order without clearing childs; a null parent means the root of
	/// the current selection.
	/// </summary>
	public static void GetChilds(System.Windows.Forms.PropertyGrid grid, System.Windows.Forms.GridItem parent, bool recursive, ref System.Collections.Generic.List<System.Windows.Forms.GridItem> childs) {
		if (parent == null)
			parent = GetRoot(grid);

		if (parent == null)
			return;

		foreach (System.Windows.Forms.GridItem child in parent.GridItems) {
			childs.Add(child);
			if (recursive)
				GetChilds(grid, child, recursive, ref childs);
		}
	}

	public static bool SelectProperty(System.Windows.Forms.PropertyGrid grid, PropGridItemBase prop) {
		// Refresh rebuilds the grid items so they match the current descriptors before the search.
		grid.Refresh();

		System.Collections.Generic.List<System.Windows.Forms.GridItem> childs = new System.Collections.Generic.List<System.Windows.Forms.GridItem>();
		GetChilds(grid, null, true, ref childs);

		foreach (System.Windows.Forms.GridItem child in childs) {
			PropGridItemBase toSelect = child.PropertyDescriptor as PropGridItemBase;
			// Reference comparison: the item must carry exactly this descriptor instance.
			if (null != toSelect && prop == toSelect) {
				child.Select();
				return true;
			}
		}

		return false;
	}

	public static void SelectFirstEditable(System.Windows.Forms.PropertyGrid grid) {
		grid.Refresh();

		System.Collections.Generic.List<System.Windows.Forms.GridItem> childs = new System.Collections.Generic.List<System.Windows.Forms.GridItem>();
		GetChilds(grid, null, true, ref childs);

		foreach (System.Windows.Forms.GridItem child in childs) {
			PropGridItemBase toSelect = child.PropertyDescriptor as PropGridItemBase;
			// Items with a non-null Childs list count as containers and are skipped, even after
			// ClearChilds has left that list empty.
			if (null != toSelect && !toSelect.IsReadOnly && toSelect.Childs == null) {
				grid.Select();
				child.Select();
				return;
			}
		}
	}

	public static void SetAllReadOnly(System.Windows.Forms.PropertyGrid grid, bool readOnly) {
		grid.Refresh();
		System.Collections.Generic.List<System.Windows.Forms.GridItem> childs = new System.Collections.Generic.List<System.Windows.Forms.GridItem>();
		GetChilds(grid, null, true, ref childs);

		// Nested descriptors are reached too, because the list was collected recursively.
		foreach (System.Windows.Forms.GridItem child in childs) {
			PropGridItemBase toSelect = child.PropertyDescriptor as PropGridItemBase;
			if (null != toSelect)
				toSelect.SetReadOnly(readOnly);
		}
	}
}

}
