// Stand-in for the Welririx framework (which cannot be had): the web controls that views declare with the wx
// tag prefix, and the states that the applets read from them.
namespace Welririx.UI.Web.Controls
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using Welririx.Core;
  using Welririx.Core.Business;
  using Welririx.UI.ControlHelpers;
  using Welririx.UI.Web;
  using Welririx.UI.WebControls;

  public class ViewControl
  {
    public string ID { get; set; }
    /// <summary>CompListId.Property for a value control; the CompList id of a grid's collection; a path for a column.</summary>
    public string Bind { get; set; }
    /// <summary>The applet's method that the control raises.</summary>
    public string Rule { get; set; }
    public string Text { get; set; } = "";
    public bool Enabled { get; set; } = true;
    public bool ReadOnly { get; set; }
    public List<ViewControl> Children { get; } = new List<ViewControl>();
    public View View { get; internal set; }
    public virtual object Value { get => null; set { } }
  }

  public class EditBox : ViewControl
  {
    public override object Value { get => Text; set => Text = Converter.CastToString(value); }
  }

  public class CheckBox : ViewControl
  {
    public bool Checked { get; set; }
    public override object Value { get => Checked; set => Checked = Convert.ToBoolean(value); }
  }

  public class Button : ViewControl { }
  public class GroupBox : ViewControl { }
  public class Splitter : ViewControl { }
  public class NavigationBar : ViewControl { }
  public class SearchGridLayout : ViewControl { }

  /// <summary>Holds the view that SwapView puts in it.</summary>
  public class UserControlContainer : ViewControl
  {
    public View Content { get; set; }
  }

  public class MenuCommand : ViewControl
  {
    public MenuCommand() { }
    public MenuCommand(string displayText, string rule) { Text = displayText; Rule = rule; }
    /// <summary>The access id a user needs to be offered the command; 0 for none.</summary>
    public int ViewAccessId { get; set; }
  }

  public class MenuCommandCollection : List<MenuCommand> { }

  public class TreeNodeWeb : ViewControl
  {
    public TreeNodeWeb() { }
    public TreeNodeWeb(string id, string text) { ID = id; Text = text; }
    public string IconUrl { get; set; }
    /// <summary>Set when the node has no children to ask for.</summary>
    public bool NoMoreNodes { get; set; }
    public MenuCommandCollection ContextMenu { get; } = new MenuCommandCollection();
  }

  public class TreeSelectionState
  {
    /// <summary>The node that the user expanded, selected or opened a context menu on.</summary>
    public string ActionNodeId { get; set; }
  }

  public class Tree : ViewControl
  {
    public string ExpandRule { get; set; }
    public string SelectRule { get; set; }
    public TreeSelectionState Selection { get; } = new TreeSelectionState();
    public override object Value { get => Selection; set { } }

    public TreeNodeWeb FindNode(string id) => Nodes(Children).FirstOrDefault(n => n.ID == id);

    static IEnumerable<TreeNodeWeb> Nodes(List<ViewControl> nodes) =>
      nodes.OfType<TreeNodeWeb>().SelectMany(n => new[] { n }.Concat(Nodes(n.Children)));
  }

  public class GridColumn : ViewControl { }

  public class Grid : ViewControl
  {
    public Grid() { State = new GridState(this); }

    /// <summary>The path of an item (or result column) that keys a row.</summary>
    public string DataKey { get; set; }
    public string AddRule { get; set; }
    public string DeleteRule { get; set; }
    public GridState State { get; }
    public List<GridState.GridRow> Rows { get; } = new List<GridState.GridRow>();
    /// <summary>The row last added or edited.</summary>
    public GridState.GridRow CurrentRow { get; set; }
    public List<GridColumn> Columns => Children.OfType<GridColumn>().ToList();
    public override object Value { get => State; set { } }

    public GridState.GridRow NewRow(Func<GridColumn, object> value)
    {
      GridState.GridRow row = new GridState.GridRow();
      foreach (GridColumn column in Columns) row.Cells.Add(new GridState.GridCell(column, value(column)));
      row.Key = row.Cells.Cast<GridState.GridCell>().FirstOrDefault(c => c.Column.Bind == DataKey)?.Value;
      return row;
    }

    /// <summary>Reads the rows again from the bound collection of the applet's CompList.</summary>
    public void LoadRows()
    {
      Rows.Clear();
      CurrentRow = null;
      if (View.Applet.CompList.GetByID(Bind) is IEnumerable items)
        foreach (object item in items) Rows.Add(NewRow(c => PropertyPath.Get(item, c.Bind)));
    }

    /// <summary>Shows the rows of a search, whose columns are named by the column paths.</summary>
    public void Show(System.Data.DataTable table)
    {
      Rows.Clear();
      foreach (System.Data.DataRow row in table.Rows)
        Rows.Add(NewRow(c => table.Columns.Contains(c.Bind) && !(row[c.Bind] is DBNull) ? row[c.Bind] : null));
    }
  }

  /// <summary>What the user did with a grid: rows added, updated, deleted and selected.</summary>
  public class GridState
  {
    readonly Grid grid;

    public GridState(Grid grid) { this.grid = grid; }

    public string ID => grid.ID;
    public GridRowCollection AddedRows { get; } = new GridRowCollection();
    public GridRowCollection UpdatedRows { get; } = new GridRowCollection();
    public GridRowCollection SelectedRows { get; } = new GridRowCollection();
    public ArrayList DeletedKeys { get; } = new ArrayList();
    public object SelectedKey => SelectedRows.Count > 0 ? SelectedRows[0].Key : null;

    /// <summary>With reload, shows the rows of the bound collection again.</summary>
    public void Refresh(bool reload)
    {
      if (reload) grid.LoadRows();
    }

    public class GridRow
    {
      public GridCellCollection Cells { get; } = new GridCellCollection();
      public object Key { get; set; }
    }

    public class GridCell
    {
      object value;

      public GridCell(GridColumn column, object value) { Column = column; this.value = value; }

      public GridColumn Column { get; }
      /// <summary>Set when the user or the applet changed the value.</summary>
      public bool Changed { get; private set; }
      public object Value { get => value; set { this.value = value; Changed = true; } }
    }
  }

  /// <summary>The code-behind base of a page; its commands change the page's controls.</summary>
  public class Page : System.Web.UI.Page
  {
    public View View { get; internal set; }

    public T Find<T>(string id) where T : ViewControl => View.AllControls.OfType<T>().FirstOrDefault(c => c.ID == id);

    public Result AddCommand(Command command) => command.Execute(this);
  }
}

namespace Welririx.UI.WebControls
{
  using System.Collections;
  using System.Linq;
  using Welririx.UI.Web.Controls;

  public class GridRowCollection : CollectionBase
  {
    public GridState.GridRow this[int index] => (GridState.GridRow)List[index];
    public void Add(GridState.GridRow row) => List.Add(row);
  }

  public class GridCellCollection : CollectionBase
  {
    /// <summary>The cell of the column with that ID, or null.</summary>
    public GridState.GridCell this[string columnId] => List.Cast<GridState.GridCell>().FirstOrDefault(c => c.Column.ID == columnId);
    public void Add(GridState.GridCell cell) => List.Add(cell);
  }
}
