// Stand-in for the Welririx framework (which cannot be had): the SQLite data layer. Tables and columns are
// read from the database itself; a reference column's REFERENCES declaration turns a path into a join.
namespace Welririx.Core.Data
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.IO;
  using System.Linq;
  using System.Text;
  using Mono.Data.Sqlite;
  using Welririx.Core.Data.Paging;

  /// <summary>A table's columns, its primary key and the tables its reference columns point to.</summary>
  public class TableInfo
  {
    public string Name;
    public string Key;
    public bool GeneratedKey;
    public List<string> Columns = new List<string>();
    public Dictionary<string, string> References = new Dictionary<string, string>();
  }

  /// <summary>One SQLite connection with at most one open transaction.</summary>
  public class DBProvider
  {
    readonly SqliteConnection connection;
    readonly Dictionary<string, TableInfo> tables = new Dictionary<string, TableInfo>();
    SqliteTransaction transaction;

    /// <summary>Opens the file; a new file is created from the *.sql scripts beside the application.</summary>
    public DBProvider(string file)
    {
      bool isNew = !File.Exists(file);
      connection = new SqliteConnection("Data Source=" + file);
      connection.Open();
      Execute("PRAGMA foreign_keys = ON");
      if (isNew)
        foreach (string script in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.sql"))
          Execute(File.ReadAllText(script));
    }

    public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    public DataTable Query(string sql, params object[] values)
    {
      using (SqliteCommand command = Command(sql, values))
      using (SqliteDataReader reader = command.ExecuteReader())
      {
        DataTable table = new DataTable();
        for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i), typeof(object));
        while (reader.Read())
        {
          object[] row = new object[reader.FieldCount];
          reader.GetValues(row);
          table.Rows.Add(row);
        }
        return table;
      }
    }

    public int Execute(string sql, params object[] values)
    {
      using (SqliteCommand command = Command(sql, values)) return command.ExecuteNonQuery();
    }

    SqliteCommand Command(string sql, object[] values)
    {
      SqliteCommand command = new SqliteCommand(sql, connection, transaction);
      for (int i = 0; i < values.Length; i++)
      {
        object value = values[i] is DateTime date ? Converter.CastToString(date) : values[i];
        command.Parameters.AddWithValue("@p" + i, value ?? DBNull.Value);
      }
      return command;
    }

    public long LastInsertId() => (long)Query("SELECT last_insert_rowid()").Rows[0][0];

    /// <summary>The table's description, or null when there is no such table.</summary>
    public TableInfo Table(string name)
    {
      if (tables.TryGetValue(name, out TableInfo info)) return info;
      DataTable columns = Query("PRAGMA table_info(" + Quote(name) + ")");
      if (columns.Rows.Count == 0) return null;
      info = new TableInfo { Name = name };
      foreach (DataRow column in columns.Rows)
      {
        info.Columns.Add((string)column["name"]);
        if (Convert.ToInt64(column["pk"]) == 1)
        {
          info.Key = (string)column["name"];
          info.GeneratedKey = "INTEGER".Equals(column["type"] as string, StringComparison.OrdinalIgnoreCase);
        }
      }
      foreach (DataRow reference in Query("PRAGMA foreign_key_list(" + Quote(name) + ")").Rows)
        info.References[(string)reference["from"]] = (string)reference["table"];
      return tables[name] = info;
    }

    /// <summary>Begins the transaction, or joins the one already open.</summary>
    public Result BeginTransaction()
    {
      if (transaction == null) transaction = connection.BeginTransaction();
      return Result.Success;
    }

    public Result CommitTransaction()
    {
      if (transaction == null) return Result.Fail("There is no open transaction to commit.");
      transaction.Commit();
      transaction = null;
      return Result.Success;
    }

    /// <summary>Rolls back the open transaction; with none open it does nothing.</summary>
    public Result RollBackTransaction()
    {
      transaction?.Rollback();
      transaction = null;
      return Result.Success;
    }
  }

  public enum ComparisonOperator { Equal, IsNull, IsNotNull, LessThanOrEqualTo, GreaterThanOrEqualTo }

  /// <summary>How a part is joined to the parts before it: AddTo with AND, Or with OR.</summary>
  public enum Concatinator { AddTo, Or }

  public abstract class DBOperative
  {
    public string CommonId { get; protected set; }
    public string Path { get; protected set; }
    public ComparisonOperator Operator { get; protected set; }
    public object Value { get; protected set; }
  }

  /// <summary>A column path (Table.Reference....Column), or a comparison of one with a value.</summary>
  public class IDOperativeByCommonID : DBOperative
  {
    public IDOperativeByCommonID(string commonId, string path) { CommonId = commonId; Path = path; }

    public IDOperativeByCommonID(string commonId, string path, ComparisonOperator op, object value) : this(commonId, path)
    {
      Operator = op;
      Value = value;
    }
  }

  /// <summary>A nested group of parts joined by Inner, joined to what stands before it by Outer.</summary>
  public class IDOpNestCollection : DBOperative
  {
    public IDOpNestCollection(DBOperativeCollection parts, Concatinator inner, Concatinator outer)
    {
      Parts = parts;
      Inner = inner;
      Outer = outer;
    }

    public DBOperativeCollection Parts { get; }
    public Concatinator Inner { get; }
    public Concatinator Outer { get; }
  }

  public class DBOperativeCollection : List<DBOperative> { }

  /// <summary>The root table of a select and the reference paths joined to it.</summary>
  public class CDBSchema
  {
    public string Root;
    public List<string> Paths = new List<string>();
  }

  public class SchemaLoader
  {
    readonly DBProvider provider;

    public SchemaLoader(DBProvider provider) { this.provider = provider; }

    public Result GenerateSchemaByCommonID(string commonId, string path, ref CDBSchema schema)
    {
      schema = new CDBSchema { Root = path.Split('.')[0] };
      Result result = AddToSchemaByCommonID(commonId, path, ref schema);
      if (!result.IsSuccess) schema = null;
      return result;
    }

    /// <summary>Adds a path of reference columns from the schema's root; each step must be a declared reference.</summary>
    public Result AddToSchemaByCommonID(string commonId, string path, ref CDBSchema schema)
    {
      string[] names = path.Split('.');
      TableInfo table = provider.Table(names[0]);
      if (schema == null || table == null || names[0] != schema.Root) return Result.Fail("No table " + names[0] + " in the schema.");
      for (int i = 1; i < names.Length; i++)
      {
        if (!table.References.TryGetValue(names[i], out string target)) return Result.Fail(names[i] + " is not a reference of " + table.Name + ".");
        table = provider.Table(target);
      }
      schema.Paths.Add(path);
      return Result.Success;
    }
  }

  /// <summary>Selects column paths with conditions on paths, joining each reference the paths pass through.</summary>
  public class DataSource
  {
    CDBSchema schema;
    DBProvider provider;

    public Result Init(CDBSchema schema, DBProvider provider)
    {
      this.schema = schema;
      this.provider = provider;
      return schema == null ? Result.Fail("There is no schema.") : Result.Success;
    }

    public Result Select_AsSingleTable(DBOperativeCollection columns, DBOperativeCollection wheres,
      DBOperativeCollection orderBy, ref DataSetPager pager)
    {
      if (schema == null) return Result.Fail("The data source has no schema.");
      Select select = new Select(provider, schema.Root);
      foreach (string path in schema.Paths) select.Column(path + ".");
      string sql = "SELECT " + string.Join(", ", columns.Select((c, i) => select.Column(c.Path) + " AS c" + i));
      string where = wheres == null || wheres.Count == 0 ? "" : " WHERE " + select.Condition(wheres, " AND ");
      string order = orderBy == null || orderBy.Count == 0 ? "" : " ORDER BY " + string.Join(", ", orderBy.Select(o => select.Column(o.Path)));
      DataTable table = provider.Query(sql + " FROM " + select.From + where + order, select.Values.ToArray());
      for (int i = 0; i < columns.Count; i++) table.Columns[i].ColumnName = columns[i].Path;
      pager = new DataSetPager();
      pager.Tables.Add(table);
      return table.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
    }

    class Select
    {
      readonly DBProvider provider;
      readonly Dictionary<string, string> aliases = new Dictionary<string, string>();
      readonly StringBuilder from = new StringBuilder();
      readonly string root;

      public Select(DBProvider provider, string root)
      {
        this.provider = provider;
        this.root = root;
        aliases[root] = "t0";
        from.Append(DBProvider.Quote(root) + " t0");
      }

      public string From => from.ToString();
      public List<object> Values { get; } = new List<object>();

      /// <summary>The SQL of a column path, adding a LEFT JOIN for each reference it passes through.</summary>
      public string Column(string path)
      {
        string[] names = path.Split('.');
        if (names[0] != root) throw new ArgumentException("The path " + path + " does not start at " + root + ".");
        TableInfo table = provider.Table(root);
        string prefix = root;
        for (int i = 1; i < names.Length - 1; i++)
        {
          if (!table.References.TryGetValue(names[i], out string target)) throw new ArgumentException(names[i] + " is not a reference of " + table.Name + ".");
          string next = prefix + "." + names[i];
          TableInfo joined = provider.Table(target);
          if (!aliases.ContainsKey(next))
          {
            aliases[next] = "t" + aliases.Count;
            from.Append(" LEFT JOIN " + DBProvider.Quote(target) + " " + aliases[next] + " ON " + aliases[next] + "."
              + DBProvider.Quote(joined.Key) + " = " + aliases[prefix] + "." + DBProvider.Quote(names[i]));
          }
          prefix = next;
          table = joined;
        }
        string column = names[names.Length - 1];
        if (column.Length == 0) return null;
        if (!table.Columns.Contains(column)) throw new ArgumentException("No column " + column + " in " + table.Name + ".");
        return aliases[prefix] + "." + DBProvider.Quote(column);
      }

      public string Condition(DBOperativeCollection parts, string joiner)
      {
        if (parts.Count == 0) return "1 = 1";
        StringBuilder sql = new StringBuilder("(");
        for (int i = 0; i < parts.Count; i++)
        {
          IDOpNestCollection nest = parts[i] as IDOpNestCollection;
          if (i > 0) sql.Append(nest == null ? joiner : (nest.Outer == Concatinator.Or ? " OR " : " AND "));
          sql.Append(nest != null ? Condition(nest.Parts, nest.Inner == Concatinator.Or ? " OR " : " AND ") : Compare(parts[i]));
        }
        return sql.Append(")").ToString();
      }

      string Compare(DBOperative part)
      {
        string column = Column(part.Path);
        switch (part.Operator)
        {
          case ComparisonOperator.IsNull: return column + " IS NULL";
          case ComparisonOperator.IsNotNull: return column + " IS NOT NULL";
        }
        Values.Add(part.Value);
        string op = part.Operator == ComparisonOperator.Equal ? " = " : part.Operator == ComparisonOperator.LessThanOrEqualTo ? " <= " : " >= ";
        return column + op + "@p" + (Values.Count - 1);
      }
    }
  }
}

namespace Welririx.Core.Data.Paging
{
  /// <summary>The rows of a select, as one table.</summary>
  public class DataSetPager : System.Data.DataSet { }
}
