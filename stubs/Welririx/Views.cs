// Stand-in for the Welririx framework (which cannot be had): reading a view's markup as ASP.NET does, and the
// page commands that change a page's controls.
namespace Welririx.UI.ControlHelpers
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Text.RegularExpressions;
  using System.Xml.Linq;
  using Welririx.Core;
  using Welririx.Core.Business;
  using Welririx.UI.Web;
  using Welririx.UI.Web.Controls;

  public class View
  {
    public string Url { get; set; }
    public string Title { get; set; }
    public VisualApplet Applet { get; set; }
    public object CodeBehind { get; set; }
    public List<ViewControl> Controls { get; } = new List<ViewControl>();

    /// <summary>Every control, nested ones and those of the views swapped into its containers included.</summary>
    public IEnumerable<ViewControl> AllControls => All(Controls);

    static IEnumerable<ViewControl> All(IEnumerable<ViewControl> controls) => controls.SelectMany(c =>
      new[] { c }.Concat(All(c.Children)).Concat(c is UserControlContainer box && box.Content != null ? box.Content.AllControls : new ViewControl[0]));
  }

  public static class ViewLoader
  {
    /// <summary>Reads the markup file, creates its wx controls and its Inherits class, sets that class's fields of
    /// the controls' names, runs its OnInit and Load, and shows the bound values.</summary>
    public static View Load(VisualApplet applet, string url, string title)
    {
      if (!File.Exists(url)) throw new FileNotFoundException("The view " + url + " does not exist.");
      string markup = File.ReadAllText(url);
      string directives = string.Concat(Regex.Matches(markup, "<%@(.*?)%>", RegexOptions.Singleline).Cast<Match>().Select(m => m.Value));
      string prefix = Attribute(directives, "TagPrefix") ?? "wx";
      string space = Attribute(directives, "Namespace") ?? typeof(ViewControl).Namespace;
      string body = Regex.Replace(markup, "<%.*?%>", "", RegexOptions.Singleline);
      XElement root = XElement.Parse("<view xmlns:" + prefix + "=\"urn:" + prefix + "\">" + body + "</view>");

      View view = new View { Url = url, Title = title, Applet = applet };
      foreach (XElement element in root.Elements()) Build(element, view, view.Controls, "urn:" + prefix, space);

      string inherits = Attribute(directives, "Inherits");
      if (inherits != null)
      {
        Type type = ServerApplication.FindType(inherits, null) ?? throw new TypeLoadException("No class " + inherits + ".");
        view.CodeBehind = Activator.CreateInstance(type);
        foreach (ViewControl control in view.AllControls.Where(c => c.ID != null))
        {
          FieldInfo field = type.GetField(control.ID, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
          if (field != null && field.FieldType.IsInstanceOfType(control)) field.SetValue(view.CodeBehind, control);
        }
        if (view.CodeBehind is Page page) page.View = view;
        foreach (string step in new[] { "OnInit", "OnLoad" })
          typeof(System.Web.UI.Control).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(view.CodeBehind, new object[] { EventArgs.Empty });
      }

      foreach (ViewControl control in view.AllControls.ToList())
      {
        if (control is Grid grid && grid.Bind != null) grid.LoadRows();
        else if (IsValueBind(control) && Bound(control, out string path) is object component)
          control.Value = PropertyPath.Get(component, path);
      }
      return view;
    }

    /// <summary>Copies the bound value controls of a view into their components.</summary>
    public static void Save(View view)
    {
      foreach (ViewControl control in view.AllControls.Where(IsValueBind))
        (Bound(control, out string path) as IBusinessComponent)?.SetProperty(path, control.Value);
    }

    /// <summary>The component of a CompListId.Property bind (null when CompList lacks it), and the property's path.</summary>
    static object Bound(ViewControl control, out string path)
    {
      string id = control.Bind.Substring(0, control.Bind.IndexOf('.'));
      path = control.Bind.Substring(id.Length + 1);
      return control.View.Applet.CompList.GetByID(id);
    }

    static bool IsValueBind(ViewControl control) =>
      !(control is Grid || control is GridColumn) && control.Bind != null && control.Bind.Contains(".");

    static string Attribute(string directives, string name)
    {
      Match match = Regex.Match(directives, name + "\\s*=\\s*\"([^\"]*)\"", RegexOptions.IgnoreCase);
      return match.Success ? match.Groups[1].Value : null;
    }

    static void Build(XElement element, View view, List<ViewControl> into, string tagSpace, string space)
    {
      if (element.Name.NamespaceName != tagSpace)
      {
        foreach (XElement child in element.Elements()) Build(child, view, into, tagSpace, space);
        return;
      }
      Type type = typeof(ViewControl).Assembly.GetType(space + "." + element.Name.LocalName)
        ?? throw new TypeLoadException("No control " + element.Name.LocalName + " in " + view.Url + ".");
      ViewControl control = (ViewControl)Activator.CreateInstance(type);
      control.View = view;
      foreach (XAttribute attribute in element.Attributes())
      {
        PropertyInfo property = type.GetProperty(attribute.Name.LocalName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
        if (property != null && property.CanWrite) property.SetValue(control, Converter.CastTo(attribute.Value, property.PropertyType));
      }
      into.Add(control);
      foreach (XElement child in element.Elements()) Build(child, view, control.Children, tagSpace, space);
    }
  }
}

namespace Welririx.UI.Web
{
  using Welririx.Core;
  using Welririx.UI.ControlHelpers;
  using Welririx.UI.Web.Controls;

  public abstract class Command
  {
    public abstract Result Execute(Page page);

    protected static Result Node(Page page, string tree, string node, out TreeNodeWeb found)
    {
      found = page.Find<Tree>(tree)?.FindNode(node);
      return found == null ? Result.Fail("No node " + node + " in tree " + tree + ".") : Result.Success;
    }
  }

  /// <summary>Adds a node under a parent; with replace, a node of the same ID there is replaced, else it is an error.</summary>
  public class CmdAddTreeNode : Command
  {
    readonly string tree, parent;
    readonly TreeNodeWeb node;
    readonly bool replace;

    public CmdAddTreeNode(string tree, string parent, string id, string text, string icon)
      : this(tree, parent, new TreeNodeWeb(id, text) { IconUrl = icon }, false) { }

    public CmdAddTreeNode(string tree, string parent, TreeNodeWeb node, bool replace)
    {
      this.tree = tree;
      this.parent = parent;
      this.node = node;
      this.replace = replace;
    }

    public override Result Execute(Page page)
    {
      Result result = Node(page, tree, parent, out TreeNodeWeb under);
      if (!result.IsSuccess) return result;
      int index = under.Children.FindIndex(c => c.ID == node.ID);
      if (index >= 0 && !replace) return Result.Fail("Tree node " + node.ID + " exists already.");
      node.View = page.View;
      if (index >= 0) under.Children[index] = node;
      else under.Children.Add(node);
      return Result.Success;
    }
  }

  /// <summary>Removes a node's children.</summary>
  public class CmdResetNode : Command
  {
    readonly string tree, node;

    public CmdResetNode(string tree, string node) { this.tree = tree; this.node = node; }

    public override Result Execute(Page page)
    {
      Result result = Node(page, tree, node, out TreeNodeWeb found);
      if (result.IsSuccess) found.Children.Clear();
      return result;
    }
  }

  /// <summary>Marks a node as one without children, so it is never expanded.</summary>
  public class CmdNoMoreTreeNodes : Command
  {
    readonly string tree, node;

    public CmdNoMoreTreeNodes(string tree, string node) { this.tree = tree; this.node = node; }

    public override Result Execute(Page page)
    {
      Result result = Node(page, tree, node, out TreeNodeWeb found);
      if (result.IsSuccess) found.NoMoreNodes = true;
      return result;
    }
  }

  /// <summary>Gives a node its context menu; with replace the commands it had go.</summary>
  public class CmdAddTreeContextMenuCommands : Command
  {
    readonly string tree, node;
    readonly bool replace;
    readonly MenuCommandCollection commands;

    public CmdAddTreeContextMenuCommands(string tree, string node, bool replace, MenuCommandCollection commands)
    {
      this.tree = tree;
      this.node = node;
      this.replace = replace;
      this.commands = commands;
    }

    public override Result Execute(Page page)
    {
      Result result = Node(page, tree, node, out TreeNodeWeb found);
      if (!result.IsSuccess) return result;
      if (replace) found.ContextMenu.Clear();
      found.ContextMenu.AddRange(commands);
      return result;
    }
  }

  /// <summary>Puts the view of a user control file into a container of the page.</summary>
  public class CmdSwapView : Command
  {
    readonly string container, url;

    public CmdSwapView(string container, string url) { this.container = container; this.url = url; }

    public override Result Execute(Page page)
    {
      UserControlContainer box = page.Find<UserControlContainer>(container);
      if (box == null) return Result.Fail("No container " + container + ".");
      box.Content = ViewLoader.Load(page.View.Applet, url, null);
      return Result.Success;
    }
  }
}
