-- The business licence module's tables: a table per component, a column per property; a reference column
-- is named after the component it points to and declared REFERENCES that table's key. Dates are yyyy-MM-dd.
CREATE TABLE CodeViolationGroup (
  Code TEXT PRIMARY KEY, Description TEXT, EffectiveDate TEXT, ExpireDate TEXT);
CREATE TABLE CodeViolation (
  Code TEXT PRIMARY KEY, CodeViolationGroup TEXT REFERENCES CodeViolationGroup(Code), Description TEXT,
  StandardsGroup TEXT, CodeSection TEXT, BookYear TEXT, EffectiveDate TEXT, ExpireDate TEXT);
-- Kept by other parts of the product.
CREATE TABLE LicenseType (LicenseTypeKey INTEGER PRIMARY KEY, LicenseType TEXT UNIQUE);
CREATE TABLE InspectionType (
  InspectionTypeKey INTEGER PRIMARY KEY, Code TEXT, Description TEXT, LicenseType INTEGER REFERENCES LicenseType(LicenseTypeKey));
CREATE TABLE ReviewType (
  ReviewTypeKey INTEGER PRIMARY KEY, Code TEXT, Description TEXT, LicenseType INTEGER REFERENCES LicenseType(LicenseTypeKey));
CREATE TABLE InspectionCodeViolation (
  InspectionCodeViolationKey INTEGER PRIMARY KEY, CodeViolation TEXT REFERENCES CodeViolation(Code));
CREATE TABLE ReviewProblem (
  ReviewProblemKey INTEGER PRIMARY KEY, CodeViolation TEXT REFERENCES CodeViolation(Code));
-- The links of inspection and review types to code violation groups.
CREATE TABLE InspectionTypeCodeViolationGroup (
  InspectionTypeCodeViolationGroupKey INTEGER PRIMARY KEY, InspectionType INTEGER REFERENCES InspectionType(InspectionTypeKey),
  CodeViolationGroup TEXT REFERENCES CodeViolationGroup(Code), EffectiveDate TEXT, ExpireDate TEXT);
CREATE TABLE ReviewTypeCodeViolationGroup (
  ReviewTypeCodeViolationGroupKey INTEGER PRIMARY KEY, ReviewType INTEGER REFERENCES ReviewType(ReviewTypeKey),
  CodeViolationGroup TEXT REFERENCES CodeViolationGroup(Code), EffectiveDate TEXT, ExpireDate TEXT);
