// Stand-in for the web host that runs Welririx applets (which cannot be had): a console program that opens an
// applet and plays the user's acts, one command a line, printing what the applet shows.
namespace Welririx.Host
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using Welririx.Core;
  using Welririx.Core.Data;
  using Welririx.Search;
  using Welririx.UI.ControlHelpers;
  using Welririx.UI.Web;
  using Welririx.UI.Web.Controls;

  public class HostSession
  {
    readonly TextWriter output;
    readonly VisualApplet applet;

    /// <summary>Arguments: [--db FILE] [--access IDS] APPLET [INITVIEW ARGS...]</summary>
    public HostSession(string[] args, TextWriter output)
    {
      this.output = output;
      string db = "BusinessLicense.db", access = "2193,2194,5056,5064,5068";
      int next = 0;
      for (; next + 1 < args.Length && args[next].StartsWith("--"); next += 2)
      {
        if (args[next] == "--db") db = args[next + 1];
        else if (args[next] == "--access") access = args[next + 1];
        else throw new ArgumentException("Unknown setting " + args[next] + ".");
      }
      if (next >= args.Length) throw new ArgumentException("usage: WelririxHost.exe [--db FILE] [--access IDS] APPLET [ARGS...]");
      User = new User(new DBProvider(db), access.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
      applet = ServerApplication.NewComponent(args[next], null, User) as VisualApplet
        ?? throw new ArgumentException("No applet " + args[next] + ".");
      Report(applet.Open(User, args.Skip(next + 1).ToArray<object>()), true);
    }

    public User User { get; }

    /// <summary>The applet the user works in: the innermost open popup.</summary>
    VisualApplet Active
    {
      get
      {
        VisualApplet active = applet;
        while (active.Child != null) active = active.Child;
        return active;
      }
    }

    public void Run(string line)
    {
      string[] words = line.Trim().Split(new[] { ' ' }, 2);
      string rest = words.Length > 1 ? words[1].Trim() : "";
      try
      {
        Result result = Execute(words[0], rest);
        Report(result, !new[] { "set", "add", "edit", "remove", "close" }.Contains(words[0]));
      }
      catch (Exception e)
      {
        Report(Result.Fail(e.Message), false);
      }
    }

    Result Execute(string command, string rest)
    {
      VisualApplet active = Active;
      string[] args = rest.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
      switch (command)
      {
        case "expand":
        case "select":
        case "menu":
          Tree tree = Controls(active).OfType<Tree>().First();
          TreeNodeWeb node = tree.FindNode(args[0]) ?? throw new ArgumentException("No tree node " + args[0] + ".");
          tree.Selection.ActionNodeId = node.ID;
          if (command == "select") return active.RaiseRule(tree.SelectRule);
          if (command == "expand") return node.NoMoreNodes ? Result.Fail("Node " + node.ID + " has no children.") : active.RaiseRule(tree.ExpandRule);
          MenuCommand menu = Offered(node).FirstOrDefault(m => m.Rule == args[1]);
          return menu == null ? Result.Fail("Node " + node.ID + " offers no command " + args[1] + ".") : active.RaiseRule(menu.Rule);
        case "click":
          return active.RaiseRule(Control<ViewControl>(active, rest).Rule);
        case "rule":
          active.VContext.SourceID = args.Length > 1 ? args[1] : null;
          return active.RaiseRule(args[0]);
        case "set":
          ViewControl box = Control<ViewControl>(active, args[0]);
          if (!box.Enabled || box.ReadOnly) return Result.Fail(box.ID + " is read-only.");
          box.Value = args.Length > 1 ? rest.Substring(args[0].Length).Trim() : "";
          return Result.Success;
        case "add":
          Grid added = Control<Grid>(active, args[0]);
          added.CurrentRow = added.NewRow(c => "");
          SetCells(added, args.Length > 1 ? rest.Substring(args[0].Length) : "");
          added.Rows.Add(added.CurrentRow);
          added.State.AddedRows.Add(added.CurrentRow);
          return Result.Success;
        case "edit":
          Grid edited = Control<Grid>(active, args[0]);
          edited.CurrentRow = Row(edited, args[1]);
          SetCells(edited, args.Length > 2 ? args[2] : "");
          if (!edited.State.UpdatedRows.Cast<GridState.GridRow>().Contains(edited.CurrentRow)) edited.State.UpdatedRows.Add(edited.CurrentRow);
          return Result.Success;
        case "remove":
          Grid removed = Control<Grid>(active, args[0]);
          GridState.GridRow row = Row(removed, args[1]);
          removed.Rows.Remove(row);
          removed.State.DeletedKeys.Add(row.Key);
          return Result.Success;
        case "cell":
          string[] cell = rest.Split('!');
          GridColumn column = Control<Grid>(active, cell[0]).Columns.FirstOrDefault(c => c.ID == cell[1])
            ?? throw new ArgumentException("No column " + rest + ".");
          active.VContext.SourceID = rest;
          return active.RaiseRule(column.Rule);
        case "save":
          return active.SaveGrid(Control<Grid>(active, rest));
        case "search":
          return Search(active).Search();
        case "pick":
          GridState results = Search(active).ResultGrid.State;
          Result picked = Search(active).Pick(rest.Split(',').Select(int.Parse).ToArray());
          if (results.SelectedRows.Count > 0) output.WriteLine("picked: " + Converter.CastToString(results.SelectedKey));
          return picked;
        case "cancel":
          GridState cancelled = Search(active).ResultGrid.State;
          cancelled.SelectedRows.Clear();
          return active.Close(cancelled);
        case "show":
          return Result.Success;
        case "close":
          Result closed = active.Close(null);
          int left = User.Session.Keys.OfType<string>().Count(k => k.StartsWith(active.GetStateValueKey("")));
          output.WriteLine("closed " + active.GetType().Name + "; state values left: " + left);
          return closed;
      }
      throw new ArgumentException("Unknown command " + command + ".");
    }

    static SearchApplet Search(VisualApplet active) => active as SearchApplet ?? throw new ArgumentException("No popup is open.");

    static IEnumerable<ViewControl> Controls(VisualApplet active) => active.OpenViews.SelectMany(v => v.AllControls);

    static T Control<T>(VisualApplet active, string id) where T : ViewControl =>
      active.FindControl(id) as T ?? throw new ArgumentException("No " + typeof(T).Name + " " + id + " is open.");

    static GridState.GridRow Row(Grid grid, string key) =>
      grid.Rows.FirstOrDefault(r => Converter.CastToString(r.Key) == key) ?? throw new ArgumentException("No row " + key + " in " + grid.ID + ".");

    /// <summary>col=value;col=value into the grid's current row.</summary>
    static void SetCells(Grid grid, string pairs)
    {
      foreach (string pair in pairs.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] parts = pair.Split(new[] { '=' }, 2);
        GridState.GridCell cell = grid.CurrentRow.Cells[parts[0].Trim()] ?? throw new ArgumentException("No column " + parts[0] + " in " + grid.ID + ".");
        cell.Value = parts.Length > 1 ? parts[1].Trim() : "";
      }
    }

    IEnumerable<MenuCommand> Offered(TreeNodeWeb node) => node.ContextMenu.Where(m => m.ViewAccessId == 0 || User.HasAccess(m.ViewAccessId));

    void Report(Result result, bool views)
    {
      foreach (string message in User.Messages) output.WriteLine(message);
      User.Messages.Clear();
      if (!result.IsSuccess) output.WriteLine("failed: " + result.Message);
      if (!views) return;
      VisualApplet active = Active;
      foreach (View view in active.OpenViews)
      {
        output.WriteLine("== " + (view == active.ModalView ? "modal " : active.Parent != null ? "popup " : "") + Path.GetFileName(view.Url)
          + (view.Title != null ? " (" + view.Title + ")" : ""));
        foreach (ViewControl control in view.Controls) Print(control, 1);
      }
    }

    void Print(ViewControl control, int depth)
    {
      string indent = new string(' ', 2 * depth);
      switch (control)
      {
        case TreeNodeWeb node:
          IEnumerable<string> menu = Offered(node).Select(m => m.Rule);
          output.WriteLine(indent + node.ID + ": " + node.Text + (menu.Any() ? " [" + string.Join(", ", menu) + "]" : ""));
          break;
        case Grid grid:
          output.WriteLine(indent + "grid " + grid.ID + ": " + string.Join(" | ", grid.Columns.Select(c => c.ID)));
          for (int i = 0; i < grid.Rows.Count; i++)
            output.WriteLine(indent + "  " + i + ": " + string.Join(" | ", grid.Rows[i].Cells.Cast<GridState.GridCell>().Select(c => Converter.CastToString(c.Value))));
          return;
        case UserControlContainer box:
          output.WriteLine(indent + "container " + box.ID + ": " + (box.Content == null ? "" : Path.GetFileName(box.Content.Url)));
          foreach (ViewControl child in box.Content?.Controls ?? new List<ViewControl>()) Print(child, depth + 1);
          return;
        case EditBox _:
        case CheckBox _:
          output.WriteLine(indent + control.ID + " = " + Converter.CastToString(control.Value)
            + (control.Enabled ? "" : " (disabled)") + (control.ReadOnly ? " (read-only)" : ""));
          break;
        case Button _:
        case MenuCommand _:
          output.WriteLine(indent + "button " + control.ID + ": " + control.Text);
          break;
        case Tree _:
          output.WriteLine(indent + "tree " + control.ID);
          break;
        default:
          foreach (ViewControl child in control.Children) Print(child, depth);
          return;
      }
      foreach (ViewControl child in control.Children) Print(child, depth + 1);
    }
  }

  static class Program
  {
    static int Main(string[] args)
    {
      HostSession session;
      try { session = new HostSession(args, Console.Out); }
      catch (Exception e)
      {
        Console.Error.WriteLine(e.Message);
        return 1;
      }
      for (string line; (line = Console.ReadLine()) != null; )
        if (line.Trim().Length > 0) session.Run(line);
      return 0;
    }
  }
}
