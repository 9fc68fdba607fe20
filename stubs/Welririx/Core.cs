// Stand-in for the Welririx framework (which cannot be had): results, the user and the server application.
namespace Welririx.Core
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using Welririx.Core.Data;

  /// <summary>The outcome of a call: a success, a success that found nothing, or a failure with its message.</summary>
  public class Result
  {
    public static readonly Result Success = new Result(true, false, "");
    public static readonly Result NoDataFound = new Result(true, true, "No data found.");

    Result(bool success, bool noData, string message) { IsSuccess = success; IsNoDataFound = noData; Message = message; }

    public bool IsSuccess { get; }
    public bool IsNoDataFound { get; }
    public string Message { get; }

    public static Result Fail(string message) => new Result(false, false, message);

    /// <summary>A failure stays; two failures join their messages; otherwise the later result counts.</summary>
    public static Result operator +(Result a, Result b)
    {
      if (!a.IsSuccess && !b.IsSuccess) return Fail(a.Message + " " + b.Message);
      return a.IsSuccess ? b : a;
    }
  }

  public static class Converter
  {
    public static string CastToString(object value)
    {
      if (value == null || value is DBNull) return "";
      if (value is DateTime date) return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>Converts a stored or typed value to a property's type; empty text is no value.</summary>
    public static object CastTo(object value, Type type)
    {
      Type inner = Nullable.GetUnderlyingType(type) ?? type;
      if (value == null || value is DBNull || (value is string text && text.Length == 0 && inner != typeof(string)))
        return type == typeof(string) ? "" : (type.IsValueType && inner == type ? Activator.CreateInstance(type) : null);
      if (inner == typeof(DateTime) && value is string s) return DateTime.Parse(s, CultureInfo.InvariantCulture);
      return Convert.ChangeType(value, inner, CultureInfo.InvariantCulture);
    }
  }

  /// <summary>Reads properties along a dotted path, such as InspectionType.LicenseType.LicenseType.</summary>
  public static class PropertyPath
  {
    /// <summary>A public property, or one that the type implements explicitly for an interface.</summary>
    public static PropertyInfo Find(Type type, string name) =>
      type.GetProperty(name) ?? type.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null);

    /// <summary>The object that holds the path's last property, and that property (null when missing).</summary>
    public static object Owner(object root, string path, out PropertyInfo property)
    {
      string[] names = path.Split('.');
      property = null;
      for (int i = 0; root != null && i < names.Length; i++)
      {
        property = Find(root.GetType(), names[i]);
        if (property == null || i == names.Length - 1) break;
        root = property.GetValue(root);
      }
      return root;
    }

    public static object Get(object root, string path)
    {
      object owner = Owner(root, path, out PropertyInfo property);
      return owner == null || property == null ? null : property.GetValue(owner);
    }
  }

  /// <summary>The signed-in user: the access ids the host grants, the database, the session and what is shown to the user.</summary>
  public class User
  {
    readonly HashSet<int> access;
    readonly DBProvider provider;

    public User(DBProvider provider, IEnumerable<int> accessIds)
    {
      this.provider = provider;
      access = new HashSet<int>(accessIds);
    }

    public Hashtable Session { get; } = new Hashtable();
    public List<string> Messages { get; } = new List<string>();

    public bool HasAccess(int accessId) => access.Contains(accessId);
    public DBProvider GetProvider() => provider;
  }

  public static class ServerApplication
  {
    /// <summary>Creates a class by full name, from the named assembly or else from the loaded ones and the
    /// assembly named after its namespace; null when there is no such class.</summary>
    public static object NewComponent(string name, string assembly, User user)
    {
      Type type = FindType(name, assembly);
      if (type == null) return null;
      object created = Activator.CreateInstance(type);
      if (created is Business.ComponentBase component)
      {
        component.CurrentUser = user;
        component.Clear();
      }
      return created;
    }

    public static Type FindType(string name, string assembly)
    {
      if (assembly != null) return Assembly.Load(assembly).GetType(name);
      Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
      for (string space = name; type == null && space.Contains("."); )
      {
        space = space.Substring(0, space.LastIndexOf('.'));
        try { type = Assembly.Load(space).GetType(name); }
        catch (IOException) { }
      }
      return type;
    }

    public static DateTime GetDateToday() => DateTime.Today;

    public static SchemaLoader GetSchemaLoader(DBProvider provider) => new SchemaLoader(provider);
  }
}
