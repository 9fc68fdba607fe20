/*
 * Tests of the code violation popup applet, run through the console host. Each test opens the
 * popup with its own InitView arguments, seeds a new database through OpenPopup, and then plays
 * set, search and pick commands, checking the printed rows. OpenPopup returns the output of its
 * first search, so a test can assert on it at once or keep playing commands in the same session.
 * Rows print as "index: code | group ...", which is why a test matches "0: " or "1: " to ask
 * whether any first or second row came back.
 */
namespace Welririx.CDR.BusinessLicense.Tests
{
  using System.Linq;
  using Xunit;

  /// <summary>The code violation search popup, started as an applet of its own with each InitView overload.</summary>
  public class CodeViolationPopupTests : HostTests
  {
    /// <summary>Groups CUR (in effect), OLD (expired yesterday) and NEW (effective tomorrow), with F-1 and F-2 in CUR,
    /// O-1 in OLD and N-1 in NEW; FIRE-I (1) of license type BL is linked to OLD, HEALTH (2) to no group.</summary>
    string OpenPopup(params string[] args)
    {
      // CVPopup comes first and any arguments follow it, so the arguments reach the applet as its
      // InitView overload. The rows below are inserted only after the host has started, and the
      // final search is what reads them.
      Open(new[] { CVPopup }.Concat(args).ToArray());
      Sql("INSERT INTO LicenseType (LicenseType) VALUES ('BL')");
      Sql("INSERT INTO InspectionType (Code, LicenseType) VALUES ('FIRE-I', 1), ('HEALTH', 1)");
      Sql("INSERT INTO ReviewType (Code, LicenseType) VALUES ('ZON', 1)");
      // @p0 and @p1 take Day(-1) and Day(1) in order, so OLD expired yesterday and NEW takes
      // effect tomorrow.
      Sql("INSERT INTO CodeViolationGroup (Code, EffectiveDate, ExpireDate) VALUES ('CUR', NULL, NULL), ('OLD', NULL, @p0), ('NEW', @p1, NULL)", Day(-1), Day(1));
      Sql("INSERT INTO CodeViolation (Code, CodeViolationGroup) VALUES ('F-1', 'CUR'), ('F-2', 'CUR'), ('O-1', 'OLD'), ('N-1', 'NEW')");
      // Key 1 is FIRE-I among the inspection types and ZON among the review types, by insert
      // order. This links FIRE-I only to the expired OLD group and ZON to CUR, and leaves HEALTH
      // (2) with no link.
      Sql("INSERT INTO InspectionTypeCodeViolationGroup (InspectionType, CodeViolationGroup) VALUES (1, 'OLD')");
      Sql("INSERT INTO ReviewTypeCodeViolationGroup (ReviewType, CodeViolationGroup) VALUES (1, 'CUR')");
      return Run("search");
    }

    [Fact]
    public void SearchesByCodeOrGroupCode()
    {
      OpenPopup();
      string shown = Run("set ebCodeViol F-2", "search");
      Assert.Contains("0: F-2 | CUR", shown);
      Assert.DoesNotContain("F-1", shown);
      // "set ebCodeViol" with no value empties the code box. Without it, the F-2 filter would
      // still apply and O-1 could not match.
      shown = Run("set ebCodeViol", "set ebCVGroup OLD", "search");
      Assert.Contains("0: O-1 | OLD", shown);
      Assert.DoesNotContain("1: ", shown);
    }

    [Fact]
    public void EffectiveOnlyKeepsTheCodeViolationsInEffectToday()
    {
      OpenPopup();
      // F-1 starts and ends today, which tests the edges: a date equal to today must still count
      // as in effect. F-2 ended yesterday and N-1 starts tomorrow. O-1 has no dates of its own and
      // is expected to stay, even though its group OLD has expired.
      Sql("UPDATE CodeViolation SET EffectiveDate = @p0, ExpireDate = @p0 WHERE Code = 'F-1'", Day(0));
      Sql("UPDATE CodeViolation SET EffectiveDate = NULL, ExpireDate = @p0 WHERE Code = 'F-2'", Day(-1));
      Sql("UPDATE CodeViolation SET EffectiveDate = @p0, ExpireDate = NULL WHERE Code = 'N-1'", Day(1));
      string shown = Run("search");
      Assert.Contains("F-1 | CUR | " + Day(0) + " | " + Day(0), shown);
      Assert.Contains("O-1", shown);
      Assert.DoesNotContain("F-2", shown);
      Assert.DoesNotContain("N-1", shown);

      // Turning the box off brings F-2 and N-1 back, so the box starts out ticked.
      shown = Run("set ckEffectiveOnly false", "search");
      Assert.Contains("F-2", shown);
      Assert.Contains("N-1", shown);
    }

    [Fact]
    public void OnlyEffectiveGroupsLeavesOutTheGroupsNotInEffect()
    {
      // With a second "true", OLD (expired) and NEW (not yet in effect) drop out. With a single
      // "true" on the next line, N-1 still shows.
      string shown = OpenPopup("true", "true");
      Assert.Contains("F-1", shown);
      Assert.DoesNotContain("O-1", shown);
      Assert.DoesNotContain("N-1", shown);
      Assert.Contains("N-1", OpenPopup("true"));
    }

    [Fact]
    public void ATypeFindsTheCodeViolationsOfItsLinkedGroups()
    {
      string shown = OpenPopup("true", "Review", "1");
      Assert.Contains("F-1", shown);
      Assert.Contains("F-2", shown);
      Assert.DoesNotContain("O-1", shown);

      // FIRE-I links only to OLD, which has expired, so the search gives no row. Once OLD's
      // ExpireDate is cleared, the same session's search finds O-1 alone.
      Assert.DoesNotContain("0: ", OpenPopup("true", "Inspection", "1"));
      Sql("UPDATE CodeViolationGroup SET ExpireDate = NULL WHERE Code = 'OLD'");
      shown = Run("search");
      Assert.Contains("0: O-1", shown);
      Assert.DoesNotContain("1: ", shown);
      Assert.DoesNotContain("0: ", OpenPopup("true", "Inspection", "2"));
      // "License" is not one of the type kinds the popup takes. The message is matched letter for
      // letter.
      Assert.Contains("message: Unable to intialize the data source.", OpenPopup("true", "License", "1"));
    }

    [Fact]
    public void PickingHandsBackTheKeyAndClosingClearsTheState()
    {
      OpenPopup("true", "Review", "1");
      // Row 1 is F-2, the second of ZON's CUR codes. After the pick, the session must hold no
      // entries.
      Assert.Contains("picked: F-2", Run("pick 1"));
      Assert.Empty(Host.User.Session);
    }
  }
}
