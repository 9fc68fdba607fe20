/*
 * End-to-end tests of the code violation manager applet. Most tests open it through OpenManager,
 * which seeds the data and expands Root and GROUP_FIRE. The tests then drive it with host
 * commands: expand, select and menu on tree nodes, click and set on fields, add, edit, remove and
 * save on grids, and cell and pick for popups. They check both the printed page and the database,
 * the latter through Scalar. Tree nodes print as "ID: text [menu commands]" and grid rows as
 * "index: cell | cell". Errors print as "message:" or "validation grid!column:" lines. Node IDs
 * join the prefix GROUP_, CCAT_, ICAT_ or PCAT_ with the group code.
 */
namespace Welririx.CDR.BusinessLicense.Tests
{
  using System.Collections;
  using System.Linq;
  using System.Text.RegularExpressions;
  using Xunit;

  /// <summary>The jobs of the code violation manager, as the host plays them.</summary>
  public class ManagerTests : HostTests
  {
    /// <summary>
    /// Escape makes characters such as "[" in the searched text count literally. Unescaped,
    /// "GROUP_B2: B2 [" would open a regex character class. Matches do not overlap.
    /// </summary>
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    [Fact]
    public void OpeningShowsTheTreePageWithItsRootNode()
    {
      // Open alone seeds nothing, so only the root node can show.
      string shown = Open(Manager);
      Assert.Contains("== LicenseCodeViolationManagerTree.aspx", shown);
      Assert.Contains("Root: Code Violation Groups", shown);
    }

    [Fact]
    public void ExpandingTheRootListsEachGroupOnceWithItsMenu()
    {
      OpenManager();
      Sql("INSERT INTO CodeViolationGroup (Code, Description) VALUES ('B2', '')");
      // Root is expanded twice in one Run, and each group must appear exactly twice, once per
      // expansion. A third copy would mean the second expansion added children instead of
      // replacing them. B2's empty description prints no " - " part.
      string shown = Run("expand Root", "expand Root");
      Assert.Equal(2, Count(shown, "GROUP_FIRE: FIRE - Fire safety [OnUpdateCVGroup, OnDeleteCVGroup]"));
      Assert.Equal(2, Count(shown, "GROUP_B2: B2 ["));
    }

    [Fact]
    public void ExpandingAGroupShowsTheCategoriesTheUserMayUse()
    {
      string shown = OpenManager();
      Assert.Contains("CCAT_FIRE: Code Violations", shown);
      Assert.Contains("ICAT_FIRE: Inspection Types", shown);
      Assert.Contains("PCAT_FIRE: Review Types", shown);
      Assert.Equal(1, Count(Run("expand GROUP_FIRE"), "CCAT_FIRE"));

      // Under this --access list, the inspection types category and the delete command must be
      // hidden while review types stay. Calling the hidden menu command by name must be refused.
      shown = OpenManager("--access", "2193,5056,5068");
      Assert.DoesNotContain("ICAT_FIRE", shown);
      Assert.Contains("PCAT_FIRE", shown);
      Assert.DoesNotContain("OnDeleteCVGroup", shown);
      Assert.Contains("offers no command", Run("menu GROUP_FIRE OnDeleteCVGroup"));
    }

    [Fact]
    public void SelectingACategoryShowsItsGridAndAGroupTheBlankView()
    {
      OpenManager();
      // Selecting a category swaps its grid view into the uccCodeViolation container. Selecting
      // the group swaps Blank.ascx back in.
      string shown = Run("select CCAT_FIRE");
      Assert.Contains("container uccCodeViolation: LicenseCodeViolationGrid.ascx", shown);
      Assert.Contains("0: F-1 |  |  | Exits blocked", shown);
      Assert.Contains("container uccCodeViolation: Blank.ascx", Run("select GROUP_FIRE"));
    }

    [Fact]
    public void CreatingAGroupRefusesACodeThatExists()
    {
      OpenManager();
      // The modal must print again after the duplicate-code message, which the Substring taken
      // from "already exists" proves. The next commands therefore still act on the open modal.
      string shown = Run("click mcCreateCVGroup", "set ebCvGroupCode FIRE", "click btnSave");
      Assert.Contains("message: Code Violation Group FIRE already exists.", shown);
      Assert.Contains("== modal LicenseCodeViolationGroup.aspx", shown.Substring(shown.IndexOf("already exists")));

      // A good save closes the modal and adds the new group's node. The date is read back as the
      // text "2026-01-01".
      shown = Run("set ebCvGroupCode SIGN", "set ebCvGroupEffDate 2026-01-01", "click btnSave");
      Assert.DoesNotContain("== modal", shown);
      Assert.Contains("GROUP_SIGN: SIGN [", shown);
      Assert.Equal("2026-01-01", Scalar("SELECT EffectiveDate FROM CodeViolationGroup WHERE Code = 'SIGN'"));
    }

    [Fact]
    public void OpeningAGroupShowsItsValuesWithTheCodeLocked()
    {
      OpenManager();
      string shown = Run("menu GROUP_FIRE OnUpdateCVGroup");
      // In update mode the code box is both disabled and read-only, and trying to set it reports
      // read-only.
      Assert.Contains("ebCvGroupCode = FIRE (disabled) (read-only)", shown);
      Assert.Contains("ebCvGroupDescription = Fire safety", shown);
      Assert.Contains("read-only", Run("set ebCvGroupCode X"));

      shown = Run("set ebCvGroupDescription Fire", "click btnSave");
      Assert.Contains("GROUP_FIRE: FIRE - Fire [", shown);
      // This query has no WHERE clause because FIRE is the only group in the data.
      Assert.Equal("Fire", Scalar("SELECT Description FROM CodeViolationGroup"));
    }

    [Fact]
    public void DeletingAGroupIsRefusedWhileAnythingUsesIt()
    {
      OpenManager();
      Sql("INSERT INTO CodeViolationGroup (Code) VALUES ('EMPTY'), ('LINKED')");
      Sql("INSERT INTO ReviewTypeCodeViolationGroup (ReviewType, CodeViolationGroup) VALUES (1, 'LINKED')");
      // Root is expanded again so that nodes exist for the groups just inserted. FIRE has code
      // violation F-1 and LINKED has a review type link, so both deletes are refused; only EMPTY
      // goes.
      Run("expand Root");
      Assert.Contains("You cannot delete a Code Violation Group", Run("menu GROUP_FIRE OnDeleteCVGroup"));
      Assert.Contains("You cannot delete a Code Violation Group", Run("menu GROUP_LINKED OnDeleteCVGroup"));

      string shown = Run("menu GROUP_EMPTY OnDeleteCVGroup");
      Assert.DoesNotContain("GROUP_EMPTY", shown);
      Assert.Contains("GROUP_LINKED", shown);
    }

    [Fact]
    public void AddingCodeViolationsTakesTheWholeBatchOrNothing()
    {
      OpenManager();
      // Both rows are saved together, and F-2 lands at index 1 after the existing F-1.
      string shown = Run("select CCAT_FIRE", "add grCVTypes gcCode=F-2;gcBookYear=2024", "add grCVTypes gcCode=F-3", "save grCVTypes");
      Assert.Contains("1: F-2 |  |  |  | 2024", shown);
      Assert.Contains("2: F-3", shown);

      // The valid F-4 is batched with the duplicate F-1, and F-5 with a 31-character code. The
      // count of 3 afterwards (F-1, F-2, F-3) shows that neither F-4 nor F-5 was written. New rows
      // take the selected group, FIRE.
      shown = Run("add grCVTypes gcCode=F-4", "add grCVTypes gcCode=F-1", "save grCVTypes");
      Assert.Contains("validation grCVTypes!gcCode: Could not add code violation F-1 because it already exists.", shown);
      shown = Run("add grCVTypes gcCode=F-5", "add grCVTypes gcCode=" + new string('X', 31), "save grCVTypes");
      Assert.Contains("validation grCVTypes!gcCode: Length is greater than max 30 allowed.", shown);
      Assert.Equal(3L, Scalar("SELECT COUNT(*) FROM CodeViolation"));
      Assert.Equal("FIRE", Scalar("SELECT CodeViolationGroup FROM CodeViolation WHERE Code = 'F-3'"));
    }

    [Fact]
    public void UpdatingAndDeletingCodeViolations()
    {
      OpenManager();
      // F-3 is used by a ReviewProblem. F-1 later gets an InspectionCodeViolation, so both deletes
      // must be refused while F-2 and F-4, which nothing uses, go in one save.
      Sql("INSERT INTO CodeViolation (Code, CodeViolationGroup) VALUES ('F-2', 'FIRE'), ('F-3', 'FIRE'), ('F-4', 'FIRE')");
      Sql("INSERT INTO ReviewProblem (CodeViolation) VALUES ('F-3')");
      // Edit picks the row by its code, here F-2, and sets two cells in one line.
      string shown = Run("select CCAT_FIRE", "edit grCVTypes F-2 gcDescription=Extinguisher missing;gcEffDate=2026-03-01", "save grCVTypes");
      Assert.Contains("1: F-2 |  |  | Extinguisher missing |  | 2026-03-01", shown);

      shown = Run("remove grCVTypes F-3", "save grCVTypes");
      Assert.Contains("Could not delete Code Violation F-3. Code Violation is in use by other records.", shown);
      Sql("INSERT INTO InspectionCodeViolation (CodeViolation) VALUES ('F-1')");
      Assert.Contains("Could not delete Code Violation F-1", Run("remove grCVTypes F-1", "save grCVTypes"));

      shown = Run("remove grCVTypes F-2", "remove grCVTypes F-4", "save grCVTypes");
      Assert.DoesNotContain("F-2", shown);
      Assert.DoesNotContain("F-4", shown);
      Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM CodeViolation WHERE Code IN ('F-2', 'F-4')"));
    }

    [Fact]
    public void LinkingInspectionTypesTypedOrPicked()
    {
      OpenManager();
      // The link is typed as license type plus inspection type code.
      string shown = Run("select ICAT_FIRE", "add grInspTypes gcLicenseType=BL;gcInspectionType=FIRE-I;gcEffDate=2026-01-01", "save grInspTypes");
      Assert.Contains("0: 1 | BL | FIRE-I | 2026-01-01 | ", shown);

      shown = Run("add grInspTypes gcLicenseType=BL;gcInspectionType=FIRE-I", "save grInspTypes");
      Assert.Contains("The Inspection Type FIRE-I already exists in this Code Violation Group.", shown);
      // FIRE-I exists only under BL, so the LIQ row cannot load and the valid HEALTH row is not
      // saved either. The batch is played again in the reverse order below, so it is refused
      // whichever row comes first.
      shown = Run("add grInspTypes gcLicenseType=BL;gcInspectionType=HEALTH", "add grInspTypes gcLicenseType=LIQ;gcInspectionType=FIRE-I", "save grInspTypes");
      Assert.Contains("Unable to load Inspection type FIRE-I with license type LIQ.", shown);
      Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM InspectionTypeCodeViolationGroup"));
      Run("add grInspTypes gcLicenseType=LIQ;gcInspectionType=FIRE-I", "add grInspTypes gcLicenseType=BL;gcInspectionType=HEALTH", "save grInspTypes");
      Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM InspectionTypeCodeViolationGroup"));

      // Only the license type is typed. The popup for the cell lists BL's types FIRE-I and HEALTH,
      // and pick 1 chooses HEALTH.
      shown = Run("add grInspTypes gcLicenseType=BL", "cell grInspTypes!gcInspectionType", "pick 1", "save grInspTypes");
      Assert.Contains("1: 2 | BL | HEALTH |  | ", shown);
    }

    [Fact]
    public void ChangingAndDeletingInspectionTypeLinks()
    {
      OpenManager();
      Sql("INSERT INTO InspectionTypeCodeViolationGroup (InspectionType, CodeViolationGroup) VALUES (1, 'FIRE'), (2, 'FIRE')");
      Run("select ICAT_FIRE", "edit grInspTypes 1 gcExpDate=2027-01-01", "save grInspTypes");
      Assert.Equal("2027-01-01", Scalar("SELECT ExpireDate FROM InspectionTypeCodeViolationGroup WHERE InspectionTypeCodeViolationGroupKey = 1"));

      // SMOKE gets key 4 as the fourth inspection type. In the popup for row 2, pick 0 is FIRE-I,
      // which row 1 already links to FIRE, and the save is refused. Pick 2 is SMOKE, whose key 4
      // is then stored.
      Sql("INSERT INTO InspectionType (Code, LicenseType) VALUES ('SMOKE', 1)");
      string shown = Run("edit grInspTypes 2", "cell grInspTypes!gcInspectionType", "pick 0", "save grInspTypes");
      Assert.Contains("validation grInspTypes!gcInspectionType: Invalid Inspection Type", shown);
      Run("edit grInspTypes 2", "cell grInspTypes!gcInspectionType", "pick 2", "save grInspTypes");
      Assert.Equal(4L, Scalar("SELECT InspectionType FROM InspectionTypeCodeViolationGroup WHERE InspectionTypeCodeViolationGroupKey = 2"));

      Run("remove grInspTypes 1", "remove grInspTypes 2", "save grInspTypes");
      Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM InspectionTypeCodeViolationGroup"));
    }

    [Fact]
    public void TheInspectionTypePopupListsTheRowsLicenseTypeAndHandsBackThePick()
    {
      OpenManager();
      // The popup lists only the inspection types of the row's license type LIQ, so BAR (3)
      // appears and FIRE-I does not.
      string shown = Run("select ICAT_FIRE", "add grInspTypes gcLicenseType=LIQ", "cell grInspTypes!gcInspectionType");
      Assert.Contains("== popup LicenseInspectionTypePopup.ascx (Inspection Types)", shown);
      Assert.Contains("0: BAR |  | 3", shown);
      Assert.DoesNotContain("FIRE-I", shown);

      shown = Run("pick 0");
      Assert.Contains("0:  | LIQ | BAR |  | ", shown);
      // Besides filling the row, the pick leaves BAR's key 3 in the session under a key ending in
      // ".TypeKey".
      Assert.Equal(3, Host.User.Session.Cast<DictionaryEntry>().Single(e => ((string)e.Key).EndsWith(".TypeKey")).Value);
    }

    [Fact]
    public void ReviewTypesAreLinkedChangedAndDeleted()
    {
      OpenManager();
      // SIGN becomes review type 2.
      Sql("INSERT INTO ReviewType (Code, LicenseType) VALUES ('SIGN', 1)");
      string shown = Run("select PCAT_FIRE", "add grReviewTypes gcLicenseType=BL;gcReviewType=ZON", "save grReviewTypes");
      Assert.Contains("0: 1 | BL | ZON |  | ", shown);
      Assert.Contains("already exists in this Code Violation Group", Run("add grReviewTypes gcLicenseType=BL;gcReviewType=ZON", "save grReviewTypes"));
      // NONE does not exist, so the whole batch fails and the valid SIGN row is not added; the
      // count stays 1.
      Assert.Contains("Unable to load Review type NONE", Run("add grReviewTypes gcLicenseType=BL;gcReviewType=NONE", "add grReviewTypes gcLicenseType=BL;gcReviewType=SIGN", "save grReviewTypes"));
      Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM ReviewTypeCodeViolationGroup"));

      // The popup for the review type cell lists BL's ZON and SIGN, and pick 1 gives SIGN (2). The
      // effective date typed in the same edit is saved with it.
      shown = Run("edit grReviewTypes 1 gcEffDate=2026-05-01", "cell grReviewTypes!gcReviewType");
      Assert.Contains("0: ZON |  | 1", shown);
      Run("pick 1", "save grReviewTypes");
      Assert.Equal(2L, Scalar("SELECT ReviewType FROM ReviewTypeCodeViolationGroup"));
      Assert.Equal("2026-05-01", Scalar("SELECT EffectiveDate FROM ReviewTypeCodeViolationGroup"));

      Run("remove grReviewTypes 1", "save grReviewTypes");
      Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM ReviewTypeCodeViolationGroup"));
    }

    [Fact]
    public void TheCodeViolationPopupWritesThePickedCodeIntoItsSource()
    {
      OpenManager();
      Run("click mcCreateCVGroup");
      // With the create modal open, "rule" attaches the code violation popup to
      // ebCvGroupDescription as its source, so the picked code lands in that box.
      string shown = Run("rule LicenseCVTypePopup ebCvGroupDescription", "search");
      Assert.Contains("0: F-1 | FIRE |  |  | Exits blocked", shown);
      Assert.Contains("ebCvGroupDescription = F-1", Run("pick 0"));
    }

    [Fact]
    public void ClosingClearsTheStateValues()
    {
      OpenManager();
      // Selecting a category and opening the modal both leave state values behind. Closing the
      // applet must remove all of them.
      Run("select CCAT_FIRE", "click mcCreateCVGroup");
      Assert.Contains("state values left: 0", Run("close"));
    }
  }
}
