// Stand-in for the Welririx framework (which cannot be had): the applet bases. An applet keeps its components in
// CompList, its state values in the user's session, and its open views: the page, a modal page and popups.
namespace Welririx.UI.Web
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using Welririx.Core;
  using Welririx.UI.ControlHelpers;
  using Welririx.UI.Web.Controls;
  using Welririx.UI.Web.Events;

  public class ComponentList
  {
    readonly Dictionary<string, object> components = new Dictionary<string, object>();

    public object GetByID(string id) => id != null && components.TryGetValue(id, out object component) ? component : null;
    public void Add(object component, string id) => components[id] = component;
  }

  public class VisualContext
  {
    public VisualContext(string instanceId, Hashtable session) { InstanceId = instanceId; Session = session; }

    public string InstanceId { get; }
    public Hashtable Session { get; }
    /// <summary>The control that raised the current rule.</summary>
    public string SourceID { get; set; }
  }

  public abstract class VisualApplet
  {
    static int instances;
    EventDelegate closed;

    public User CurrentUser { get; private set; }
    public VisualContext VContext { get; private set; }
    public ComponentList CompList { get; } = new ComponentList();
    public string DefaultTitle { get; set; }
    public bool IsClean { get; set; }
    public View MainView { get; private set; }
    public View ModalView { get; private set; }
    /// <summary>The popup applet open over this one.</summary>
    public VisualApplet Child { get; private set; }
    public VisualApplet Parent { get; private set; }
    public Page Page => MainView?.CodeBehind as Page;
    /// <summary>The folder of the views: the folder the applet's assembly was loaded from (before any shadow copy).</summary>
    public string PagePath => Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath);
    protected virtual string PageUrl => null;

    public IEnumerable<View> OpenViews => new[] { MainView, ModalView }.Where(v => v != null);

    /// <summary>Opens the applet for the user: SetDefaultValues, then the InitView overload that fits the arguments.</summary>
    public Result Open(User user, params object[] args)
    {
      CurrentUser = user;
      VContext = new VisualContext(GetType().Name + "#" + ++instances, user.Session);
      Result result = SetDefaultValues();
      if (!result.IsSuccess) return result;
      var candidates = GetType().GetMethods().Where(m => m.Name == "InitView" && m.GetParameters().Length == args.Length)
        .OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string)));
      foreach (MethodInfo method in candidates)
      {
        object[] values = new object[args.Length];
        try
        {
          for (int i = 0; i < args.Length; i++) values[i] = Converter.CastTo(args[i], method.GetParameters()[i].ParameterType);
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException) { continue; }
        return Invoke(method, values);
      }
      return Result.Fail("No InitView of " + GetType().Name + " takes " + args.Length + " such arguments.");
    }

    /// <summary>Closes the applet; a popup hands the state of its grid to its parent's delegate.</summary>
    public Result Close(GridState state)
    {
      CleanUpStateSettings();
      if (Parent == null) return Result.Success;
      Parent.Child = null;
      return closed == null ? Result.Success : closed(state);
    }

    /// <summary>Calls the applet's public method of that name, without arguments.</summary>
    public Result RaiseRule(string name)
    {
      MethodInfo method = name == null ? null : GetType().GetMethod(name, Type.EmptyTypes);
      return method == null ? Result.Fail("No rule " + name + " in " + GetType().Name + ".") : Invoke(method);
    }

    Result Invoke(MethodInfo method, params object[] args)
    {
      try { return method.Invoke(this, args) as Result ?? Result.Success; }
      catch (TargetInvocationException e) { throw e.InnerException; }
    }

    /// <summary>Saves a grid: each deleted key to its DeleteRule, that key first; its added rows to its AddRule or AddGridRows; its updated rows to UpdateGridRows.</summary>
    public Result SaveGrid(Grid grid)
    {
      GridState state = grid.State;
      Result result = Result.Success;
      foreach (object key in state.DeletedKeys.ToArray())
      {
        state.DeletedKeys.Remove(key);
        state.DeletedKeys.Insert(0, key);
        result += RaiseRule(grid.DeleteRule);
      }
      if (state.AddedRows.Count > 0) result += grid.AddRule != null ? RaiseRule(grid.AddRule) : AddGridRows(state);
      if (state.UpdatedRows.Count > 0) result += UpdateGridRows(state, grid.Bind);
      state.DeletedKeys.Clear();
      state.AddedRows.Clear();
      state.UpdatedRows.Clear();
      return result;
    }

    protected virtual Result SetDefaultValues() => Result.Success;
    public virtual Result InitView() => SetViewPage(PageUrl);
    protected virtual Result InitialLoad() => Result.Success;
    protected virtual void CleanUpStateSettings() { }

    protected virtual Result AddGridRows(GridState grid) => Result.Fail("Grid " + grid.ID + " has no rule that adds rows.");

    protected virtual Result UpdateGridRows(GridState grid, string name) => UpdateGridRows(grid);

    /// <summary>Writes the changed cells of the updated rows into the components of the grid's collection and updates them.</summary>
    protected virtual Result UpdateGridRows(GridState grid)
    {
      Grid control = FindControl(grid.ID) as Grid;
      Result result = Result.Success;
      foreach (GridState.GridRow row in grid.UpdatedRows)
      {
        var item = (CompList.GetByID(control.Bind) as IEnumerable)?.OfType<Core.Business.IBusinessComponent>()
          .FirstOrDefault(i => Equals(PropertyPath.Get(i, control.DataKey), row.Key));
        if (item == null) return Result.Fail("No row " + row.Key + " in " + control.Bind + ".");
        foreach (GridState.GridCell cell in row.Cells)
          if (cell.Changed) result += item.SetProperty(cell.Column.Bind, cell.Value);
        result += item.Update();
      }
      return result;
    }

    public string GetStateValueKey(string key) => VContext.InstanceId + "." + key;
    public void SaveStateValue(string key, object value) => VContext.Session[GetStateValueKey(key)] = value;
    public object GetStateValue(string key) => VContext.Session[GetStateValueKey(key)];
    public void ClearStateValue(string key) => VContext.Session.Remove(GetStateValueKey(key));

    public object NewComponent(string name, User user) => ServerApplication.NewComponent(name, null, user);
    public object NewComponent(string name) => NewComponent(name, CurrentUser);

    public void OpenMessageBox(string text) => CurrentUser.Messages.Add("message: " + text);
    public void OpenErrorBox(Exception e) => CurrentUser.Messages.Add("error: " + e.Message);
    public void SetValidationMessage(string target, string text) => CurrentUser.Messages.Add("validation " + target + ": " + text);

    public Result SetViewPage(string url)
    {
      MainView = ViewLoader.Load(this, url, DefaultTitle);
      return InitialLoad();
    }

    public Result OpenModalWindow(string url, int width, int height, string title)
    {
      ModalView = ViewLoader.Load(this, url, title);
      return InitialLoad();
    }

    /// <summary>Copies the modal's bound controls into the components, closes it and calls the applet's method.</summary>
    public Result CloseModalView(string method)
    {
      if (ModalView == null) return Result.Fail("No modal view is open.");
      ViewLoader.Save(ModalView);
      ModalView = null;
      return method == null ? Result.Success : RaiseRule(method);
    }

    /// <summary>A cancel button's rule: closes the modal without saving its controls.</summary>
    public Result CancelModalView()
    {
      ModalView = null;
      return Result.Success;
    }

    public Result SwapView(string container, string url, out CmdSwapView swapView)
    {
      swapView = new CmdSwapView(container, url);
      return Page.AddCommand(swapView);
    }

    public Result CallChildApplet(string name, EventDelegate callback, object[] args)
    {
      VisualApplet child = NewComponent(name) as VisualApplet;
      if (child == null) return Result.Fail("No applet " + name + ".");
      child.Parent = this;
      child.closed = callback;
      Child = child;
      return child.Open(CurrentUser, args);
    }

    public ViewControl FindControl(string id) => Find(id, false);

    ViewControl Find(string id, bool containing) =>
      OpenViews.SelectMany(v => v.AllControls).FirstOrDefault(c => c.ID != null && (containing ? c.ID.Contains(id) : c.ID == id));

    /// <summary>The control's full name, or null when no open view has it.</summary>
    public string GetDecoratedName(string id) => FindControl(id)?.ID;

    /// <summary>The value of a control, or of a column of the current row of a grid when named GRID!COLUMN.</summary>
    public object GetControlValue(string name) => ValueOf(name, false);
    public object GetControlValueContaining(string part) => ValueOf(part, true);

    object ValueOf(string name, bool containing)
    {
      string[] parts = name.Split('!');
      ViewControl control = Find(parts[0], containing);
      return parts.Length > 1 ? (control as Grid)?.CurrentRow?.Cells[parts[1]]?.Value : control?.Value;
    }

    public Result SetControlValue(string name, object value)
    {
      string[] parts = name.Split('!');
      ViewControl control = FindControl(parts[0]);
      if (parts.Length == 1 && control != null) control.Value = value;
      else if ((control as Grid)?.CurrentRow?.Cells[parts[1]] is GridState.GridCell cell) cell.Value = value;
      else return Result.Fail("No control " + name + " is open.");
      return Result.Success;
    }
  }
}

namespace Welririx.UI.Web.Events
{
  using Welririx.Core;

  /// <summary>What a popup calls when it closes; info[0] is its grid's state.</summary>
  public delegate Result EventDelegate(params object[] info);
}

namespace Welririx.Search
{
  using System.Linq;
  using Welririx.Core;
  using Welririx.Core.Data;
  using Welririx.Core.Data.Paging;
  using Welririx.UI.Web;
  using Welririx.UI.Web.Controls;

  /// <summary>An applet whose view has criteria edit boxes, bound to column paths, and a result grid.</summary>
  public abstract class SearchApplet : VisualApplet
  {
    public bool Modal { get; private set; }
    /// <summary>Only one row may be picked.</summary>
    public bool Single { get; private set; }

    public Grid ResultGrid => MainView?.AllControls.OfType<Grid>().FirstOrDefault();

    public Result InitView(bool modal, string view) => InitView(modal, false, view);

    public Result InitView(bool modal, bool single, string view)
    {
      Modal = modal;
      Single = single;
      return SetViewPage(view);
    }

    /// <summary>The search button: an Equal criterion for each criteria box with a value.</summary>
    public Result Search()
    {
      DBOperativeCollection wheres = new DBOperativeCollection();
      foreach (EditBox box in MainView.AllControls.OfType<EditBox>().Where(b => b.Bind != null && b.Text.Length > 0))
        wheres.Add(new IDOperativeByCommonID(null, box.Bind, ComparisonOperator.Equal, box.Text));
      return PerformSearch(wheres, false);
    }

    /// <summary>Selects the result grid's column paths with the criteria and shows the rows. The stand-in always
    /// replaces the rows shown, whatever substitute says.</summary>
    protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
    {
      Grid grid = ResultGrid;
      DBOperativeCollection columns = new DBOperativeCollection();
      columns.AddRange(grid.Columns.Select(c => new IDOperativeByCommonID(null, c.Bind)));
      CDBSchema schema = null;
      Result result = ServerApplication.GetSchemaLoader(CurrentUser.GetProvider())
        .GenerateSchemaByCommonID(null, columns[0].Path.Split('.')[0], ref schema);
      DataSource source = new DataSource();
      result += source.Init(schema, CurrentUser.GetProvider());
      if (!result.IsSuccess) return result;
      DataSetPager pager = null;
      result = source.Select_AsSingleTable(columns, wheres, null, ref pager);
      if (result.IsSuccess) grid.Show(pager.Tables[0]);
      return result;
    }

    /// <summary>Selects the rows at those indices and closes the popup.</summary>
    public Result Pick(params int[] indices)
    {
      Grid grid = ResultGrid;
      if (Single && indices.Length > 1) return Result.Fail("Only one row may be picked.");
      if (indices.Any(i => i < 0 || i >= grid.Rows.Count)) return Result.Fail("No such row.");
      grid.State.SelectedRows.Clear();
      foreach (int i in indices) grid.State.SelectedRows.Add(grid.Rows[i]);
      return Close(grid.State);
    }
  }
}
