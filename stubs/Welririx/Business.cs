// Stand-in for the Welririx framework (which cannot be had): the business component base. A component is
// kept in the table named after its class, each column in the property of the same name; a reference
// column holds the key of the component it points to, which loads with its owner.
namespace Welririx.Core.Business
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;
  using System.Reflection;
  using Welririx.Core.Data;

  public interface IBusinessComponent
  {
    bool IsLoaded { get; }
    Result Load();
    Result Add();
    Result Update();
    Result Delete();
    void Clear();
    Result BeginTransaction();
    Result CommitTransaction();
    Result RollBackTransaction();
    Result SetProperty(string path, object value);
  }

  public interface IBusinessCollection : IEnumerable
  {
    Result Load();
    void Clear();
  }

  public abstract class ComponentBase
  {
    public User CurrentUser { get; set; }

    protected DBProvider Provider => CurrentUser.GetProvider();
    protected virtual string TableName => GetType().Name;
    protected TableInfo Table => Provider.Table(TableName) ?? throw new InvalidOperationException("No table " + TableName + ".");

    protected PropertyInfo Property(string column) => PropertyPath.Find(GetType(), column);

    /// <summary>"column" = @p0, "column" = @p1 ...: each column set equal to the parameter of its place, joined by the separator.</summary>
    protected static string EqualToParameters(IEnumerable<string> columns, string separator) =>
      string.Join(separator, columns.Select((c, i) => DBProvider.Quote(c) + " = @p" + i));

    public abstract void Clear();

    public Result BeginTransaction() => Provider.BeginTransaction();
    public Result CommitTransaction() => Provider.CommitTransaction();
    public Result RollBackTransaction() => Provider.RollBackTransaction();
  }

  public abstract class BusinessComponent : ComponentBase, IBusinessComponent
  {
    readonly string[] lookup;

    /// <param name="lookup">the columns that Load uses while the key is not set</param>
    protected BusinessComponent(params string[] lookup) { this.lookup = lookup; }

    public bool IsLoaded { get; private set; }

    object KeyValue => ColumnValue(Table.Key);

    object ColumnValue(string column)
    {
      object value = Property(column).GetValue(this);
      return value is BusinessComponent reference ? reference.KeyValue : value;
    }

    /// <summary>Empties every property: text to "", a reference to a new, empty component.</summary>
    public override void Clear()
    {
      TableInfo table = Table;
      foreach (string column in table.Columns)
      {
        PropertyInfo property = Property(column);
        if (property == null) continue;
        property.SetValue(this, table.References.TryGetValue(column, out string target)
          ? ServerApplication.NewComponent(GetType().Namespace + "." + target, null, CurrentUser)
          : Converter.CastTo(null, property.PropertyType));
      }
      IsLoaded = false;
    }

    /// <summary>Loads by the key when it is set, else by the lookup columns.</summary>
    public virtual Result Load()
    {
      object key = KeyValue;
      bool keySet = key != null && !"".Equals(key) && !0.Equals(key);
      return LoadWhere(keySet ? new[] { Table.Key } : lookup);
    }

    protected Result LoadWhere(params string[] columns)
    {
      IsLoaded = false;
      if (columns.Length == 0) return Result.NoDataFound;
      DataTable rows = Provider.Query("SELECT * FROM " + DBProvider.Quote(TableName) + " WHERE " + EqualToParameters(columns, " AND "),
        columns.Select(ColumnValue).ToArray());
      return rows.Rows.Count == 0 ? Result.NoDataFound : Fill(rows.Rows[0]);
    }

    internal Result Fill(DataRow row)
    {
      foreach (DataColumn column in row.Table.Columns)
      {
        PropertyInfo property = Property(column.ColumnName);
        if (property == null) continue;
        if (property.GetValue(this) is BusinessComponent reference)
        {
          reference.Clear();
          reference.Property(reference.Table.Key).SetValue(reference, Converter.CastTo(row[column], reference.Property(reference.Table.Key).PropertyType));
          if (!(row[column] is DBNull)) reference.Load();
        }
        else property.SetValue(this, Converter.CastTo(row[column], property.PropertyType));
      }
      IsLoaded = true;
      return Result.Success;
    }

    /// <summary>Inserts the row; an integer key that is not set is generated.</summary>
    public virtual Result Add()
    {
      TableInfo table = Table;
      bool generate = table.GeneratedKey && 0.Equals(KeyValue);
      List<string> columns = table.Columns.Where(c => Property(c) != null && !(generate && c == table.Key)).ToList();
      Result result = Run("INSERT INTO " + DBProvider.Quote(TableName) + " (" + string.Join(", ", columns.Select(DBProvider.Quote))
        + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", columns.Select(ColumnValue).ToArray());
      if (result.IsSuccess && generate) Property(table.Key).SetValue(this, (int)Provider.LastInsertId());
      return result;
    }

    public virtual Result Update()
    {
      TableInfo table = Table;
      List<string> columns = table.Columns.Where(c => Property(c) != null && c != table.Key).ToList();
      return Run("UPDATE " + DBProvider.Quote(TableName) + " SET " + EqualToParameters(columns, ", ")
        + " WHERE " + DBProvider.Quote(table.Key) + " = @p" + columns.Count, columns.Select(ColumnValue).Concat(new[] { KeyValue }).ToArray());
    }

    public virtual Result Delete() =>
      Run("DELETE FROM " + DBProvider.Quote(TableName) + " WHERE " + DBProvider.Quote(Table.Key) + " = @p0", KeyValue);

    Result Run(string sql, params object[] values)
    {
      try { return Provider.Execute(sql, values) == 0 ? Result.NoDataFound : Result.Success; }
      catch (Mono.Data.Sqlite.SqliteException e) { return Result.Fail(e.Message); }
    }

    /// <summary>Sets a property along a path from a typed value or a grid's text; NoDataFound for a property this component lacks.</summary>
    public Result SetProperty(string path, object value)
    {
      object owner = PropertyPath.Owner(this, path, out PropertyInfo property);
      if (owner == null || property == null || !property.CanWrite) return Result.NoDataFound;
      try { property.SetValue(owner, Converter.CastTo(value, property.PropertyType)); }
      catch (FormatException e) { return Result.Fail(path + ": " + e.Message); }
      return Result.Success;
    }
  }

  /// <summary>The rows of the table named before "Collection" in the class name, in key order; each property of the
  /// collection named after a column and holding a value filters them. A row whose component class is missing stays a DataRow.</summary>
  public abstract class BusinessCollection : ComponentBase, IBusinessCollection
  {
    readonly List<object> items = new List<object>();

    protected override string TableName => GetType().Name.Substring(0, GetType().Name.Length - "Collection".Length);

    public IEnumerator GetEnumerator() => items.GetEnumerator();

    public virtual Result Load()
    {
      items.Clear();
      TableInfo table = Table;
      List<string> filters = table.Columns.Where(c => Property(c) != null && !"".Equals(Property(c).GetValue(this) ?? "")).ToList();
      DataTable rows = Provider.Query("SELECT * FROM " + DBProvider.Quote(TableName)
        + (filters.Count == 0 ? "" : " WHERE " + EqualToParameters(filters, " AND "))
        + " ORDER BY " + DBProvider.Quote(table.Key), filters.Select(c => Property(c).GetValue(this)).ToArray());
      foreach (DataRow row in rows.Rows)
      {
        BusinessComponent item = ServerApplication.NewComponent(GetType().Namespace + "." + TableName, null, CurrentUser) as BusinessComponent;
        item?.Fill(row);
        items.Add((object)item ?? row);
      }
      return items.Count == 0 ? Result.NoDataFound : Result.Success;
    }

    /// <summary>Empties the collection and resets its filters.</summary>
    public override void Clear()
    {
      items.Clear();
      foreach (string column in Table.Columns) Property(column)?.SetValue(this, null);
    }
  }
}
