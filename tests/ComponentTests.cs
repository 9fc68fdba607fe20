/*
 * Tests of the business components, created by class name through ServerApplication.NewComponent
 * and used directly, with no page involved. The constructor runs the manager fixture, then adds
 * group SIGN with code violation S-1 and links HEALTH (2) to FIRE. Each test therefore starts with
 * two groups, two code violations and one inspection type link, whose key is 1.
 */
namespace Welririx.CDR.BusinessLicense.Tests
{
  using Welririx.Core;
  using System.Linq;
  using Xunit;

  /// <summary>The rules of the business components that the jobs rest on.</summary>
  public class ComponentTests : HostTests
  {
    /// <summary>
    /// The name gets the component namespace put in front of it. The cast throws if the created
    /// object does not implement T.
    /// </summary>
    T New<T>(string name) => (T)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense." + name, null, Host.User);

    public ComponentTests()
    {
      OpenManager();
      Sql("INSERT INTO CodeViolationGroup (Code) VALUES ('SIGN')");
      Sql("INSERT INTO CodeViolation (Code, CodeViolationGroup) VALUES ('S-1', 'SIGN')");
      Sql("INSERT INTO InspectionTypeCodeViolationGroup (InspectionType, CodeViolationGroup) VALUES (2, 'FIRE')");
    }

    [Fact]
    public void ATypeLoadsByItsKeyElseByLicenseTypeAndCode()
    {
      // Key 3 is BAR, the third inspection type inserted, and it belongs to LIQ.
      IInspectionType type = New<IInspectionType>("InspectionType");
      type.InspectionTypeKey = 3;
      Assert.Same(Result.Success, type.Load());
      Assert.Equal("BAR", type.Code);
      Assert.Equal("LIQ", type.LicenseType.LicenseType);

      // After Clear, the lookup goes by license type and code. BAR exists only under LIQ, so
      // asking for it under BL gives NoDataFound, while HEALTH under BL loads with key 2.
      type.Clear();
      type.Code = "BAR";
      type.LicenseType.LicenseType = "BL";
      type.LicenseType.Load();
      Assert.Same(Result.NoDataFound, type.Load());
      type.Code = "HEALTH";
      Assert.Same(Result.Success, type.Load());
      Assert.Equal(2, type.InspectionTypeKey);
    }

    [Fact]
    public void LoadByIDFindsTheLinkOrLeavesTheKeyZero()
    {
      // The link is found by group code plus inspection type key, and loading also fills in the
      // inspection type's own fields, such as its Code.
      IInspectionTypeCodeViolationGroup link = New<IInspectionTypeCodeViolationGroup>("InspectionTypeCodeViolationGroup");
      link.CodeViolationGroup.Code = "FIRE";
      link.InspectionType.InspectionTypeKey = 2;
      link.LoadByID();
      Assert.Equal(1, link.InspectionTypeCodeViolationGroupKey);
      Assert.Equal("HEALTH", link.InspectionType.Code);

      // SIGN has no link to type 2, so the key must stay at the 0 that Clear left.
      link.Clear();
      link.CodeViolationGroup.Code = "SIGN";
      link.InspectionType.InspectionTypeKey = 2;
      Assert.Same(Result.NoDataFound, link.LoadByID());
      Assert.Equal(0, link.InspectionTypeCodeViolationGroupKey);
    }

    [Fact]
    public void CollectionsFilterByTheirGroupOrCodeViolation()
    {
      ICodeViolationCollection violations = New<ICodeViolationCollection>("CodeViolationCollection");
      violations.CodeViolationGroup = "SIGN";
      violations.Load();
      Assert.Equal("S-1", Assert.Single(violations.Cast<ICodeViolation>()).Code);
      // Clear also resets the group filter to null, so the next Load returns every code violation:
      // F-1 and S-1, which makes 2.
      violations.Clear();
      Assert.Null(violations.CodeViolationGroup);
      violations.Load();
      Assert.Equal(2, violations.Cast<object>().Count());

      IInspectionTypeCodeViolationGroupCollection links = New<IInspectionTypeCodeViolationGroupCollection>("InspectionTypeCodeViolationGroupCollection");
      links.CodeViolationGroup = "SIGN";
      Assert.Same(Result.NoDataFound, links.Load());
      IReviewProblemCollection problems = New<IReviewProblemCollection>("ReviewProblemCollection");
      Sql("INSERT INTO ReviewProblem (CodeViolation) VALUES ('S-1')");
      // With one ReviewProblem on S-1, filtering by F-1 finds nothing and filtering by S-1 finds
      // that row.
      problems.CodeViolation = "F-1";
      Assert.Same(Result.NoDataFound, problems.Load());
      problems.CodeViolation = "S-1";
      Assert.Same(Result.Success, problems.Load());
    }

    [Fact]
    public void SetPropertyConvertsGridTextAndRefusesAnUnknownProperty()
    {
      ICodeViolation violation = New<ICodeViolation>("CodeViolation");
      // An unknown property name comes back as a NoDataFound result, not an exception. Date text
      // is converted, empty text gives null, and text that cannot be read gives a failed result.
      Assert.Same(Result.NoDataFound, violation.SetProperty("Colour", "red"));
      Assert.Same(Result.Success, violation.SetProperty("EffectiveDate", "2026-02-03"));
      Assert.Equal(new System.DateTime(2026, 2, 3), ((CodeViolation)violation).EffectiveDate);
      violation.SetProperty("EffectiveDate", "");
      Assert.Null(((CodeViolation)violation).EffectiveDate);
      Assert.False(violation.SetProperty("EffectiveDate", "soon").IsSuccess);
    }

    [Fact]
    public void ARolledBackTransactionLeavesNoRow()
    {
      ICodeViolationGroup group = New<ICodeViolationGroup>("CodeViolationGroup");
      // The Add inside the transaction succeeds, but after the rollback no GONE row can be loaded.
      // A second rollback, with no transaction left open, still returns Success.
      group.BeginTransaction();
      group.Code = "GONE";
      Assert.Same(Result.Success, group.Add());
      group.RollBackTransaction();
      Assert.Same(Result.NoDataFound, group.Load());
      Assert.Same(Result.Success, group.RollBackTransaction());
    }
  }
}
