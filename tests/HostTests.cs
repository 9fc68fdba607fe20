namespace Welririx.CDR.BusinessLicense.Tests
{
  using System;
  using System.IO;
  using System.Linq;
  using Welririx.Core;
  using Welririx.Host;

  /// <summary>Opens an applet through the console host on a new database and plays commands.</summary>
  public abstract class HostTests
  {
    protected const string Manager = "Welririx.CDR.BusinessLicense.LicenseCodeViolationManagerApplet";
    protected const string CVPopup = "Welririx.CDR.BusinessLicense.LicenseCodeViolationTypePopupApplet";
    readonly StringWriter output = new StringWriter();
    int read;

    protected HostSession Host { get; private set; }

    protected static string Day(int days) => Converter.CastToString(DateTime.Today.AddDays(days));

    /// <summary>Starts the host; the first argument may be an --access setting.</summary>
    protected string Open(params string[] args)
    {
      string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
      Host = new HostSession(new[] { "--db", db }.Concat(args).ToArray(), output);
      return Output();
    }

    /// <summary>Opens the manager on the license types BL (1) and LIQ (2), the inspection types FIRE-I (1) and
    /// HEALTH (2) of BL and BAR (3) of LIQ, the review type ZON (1) of BL and the group FIRE with code violation F-1.</summary>
    protected string OpenManager(params string[] access)
    {
      Open(access.Concat(new[] { Manager }).ToArray());
      Sql("INSERT INTO LicenseType (LicenseType) VALUES ('BL'), ('LIQ')");
      Sql("INSERT INTO InspectionType (Code, LicenseType) VALUES ('FIRE-I', 1), ('HEALTH', 1), ('BAR', 2)");
      Sql("INSERT INTO ReviewType (Code, LicenseType) VALUES ('ZON', 1)");
      Sql("INSERT INTO CodeViolationGroup (Code, Description) VALUES ('FIRE', 'Fire safety')");
      Sql("INSERT INTO CodeViolation (Code, CodeViolationGroup, Description) VALUES ('F-1', 'FIRE', 'Exits blocked')");
      return Run("expand Root", "expand GROUP_FIRE");
    }

    protected void Sql(string sql, params object[] values) => Host.User.GetProvider().Execute(sql, values);

    protected object Scalar(string sql, params object[] values) => Host.User.GetProvider().Query(sql, values).Rows[0][0];

    /// <summary>Runs the commands and answers what they printed.</summary>
    protected string Run(params string[] lines)
    {
      foreach (string line in lines) Host.Run(line);
      return Output();
    }

    string Output()
    {
      string text = output.ToString().Substring(read);
      read += text.Length;
      return text;
    }
  }
}
