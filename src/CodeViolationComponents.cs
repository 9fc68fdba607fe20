namespace Welririx.CDR.BusinessLicense
{
	using System;
	using Welririx.Core;
	using Welririx.Core.Business;

	// Each component is kept in the table of its class name, a property in the column of the same name
	// (src/BusinessLicense.sql); a reference property holds the component whose key the column stores.

	public class CodeViolationGroup : BusinessComponent, ICodeViolationGroup
	{
		public string Code { get; set; }
		public string Description { get; set; }
		public DateTime? EffectiveDate { get; set; }
		public DateTime? ExpireDate { get; set; }
	}

	public class CodeViolationGroupCollection : BusinessCollection, ICodeViolationGroupCollection
	{
	}

	public class CodeViolation : BusinessComponent, ICodeViolation
	{
		public string Code { get; set; }
		public ICodeViolationGroup CodeViolationGroup { get; set; }
		public string Description { get; set; }
		public string StandardsGroup { get; set; }
		public string CodeSection { get; set; }
		public string BookYear { get; set; }
		public DateTime? EffectiveDate { get; set; }
		public DateTime? ExpireDate { get; set; }
	}

	public class CodeViolationCollection : BusinessCollection, ICodeViolationCollection
	{
		public string CodeViolationGroup { get; set; }
	}

	/// <summary>
	/// Loaded by its code while its key is not set.
	/// </summary>
	public class LicenseType : BusinessComponent, ILicenseType
	{
		public LicenseType() : base("LicenseType")
		{
		}

		public int LicenseTypeKey { get; set; }
		// A member cannot share its class's name, so the code is the interface's property.
		string ILicenseType.LicenseType { get; set; }
	}

	/// <summary>
	/// Loaded by its license type's key and its code while its own key is not set.
	/// </summary>
	public class InspectionType : BusinessComponent, IInspectionType
	{
		public InspectionType() : base("LicenseType", "Code")
		{
		}

		public int InspectionTypeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public ILicenseType LicenseType { get; set; }

		public Result ValidateInspectionType()
		{
			return IsLoaded ? Result.Success : Result.Fail("Inspection type " + Code + " does not exist.");
		}
	}

	public class ReviewType : BusinessComponent, IReviewType
	{
		public ReviewType() : base("LicenseType", "Code")
		{
		}

		public int ReviewTypeKey { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public ILicenseType LicenseType { get; set; }

		public Result ValidateReviewType()
		{
			return IsLoaded ? Result.Success : Result.Fail("Review type " + Code + " does not exist.");
		}
	}

	public class InspectionTypeCodeViolationGroup : BusinessComponent, IInspectionTypeCodeViolationGroup
	{
		public int InspectionTypeCodeViolationGroupKey { get; set; }
		public IInspectionType InspectionType { get; set; }
		public ICodeViolationGroup CodeViolationGroup { get; set; }
		public DateTime? EffectiveDate { get; set; }
		public DateTime? ExpireDate { get; set; }

		/// <summary>
		/// Loads the link of the group and the inspection type; the key stays 0 where there is none.
		/// </summary>
		public Result LoadByID()
		{
			return LoadWhere("CodeViolationGroup", "InspectionType");
		}
	}

	public class InspectionTypeCodeViolationGroupCollection : BusinessCollection, IInspectionTypeCodeViolationGroupCollection
	{
		public string CodeViolationGroup { get; set; }
	}

	public class ReviewTypeCodeViolationGroup : BusinessComponent, IReviewTypeCodeViolationGroup
	{
		public int ReviewTypeCodeViolationGroupKey { get; set; }
		public IReviewType ReviewType { get; set; }
		public ICodeViolationGroup CodeViolationGroup { get; set; }
		public DateTime? EffectiveDate { get; set; }
		public DateTime? ExpireDate { get; set; }

		/// <summary>
		/// Loads the link of the group and the review type; the key stays 0 where there is none.
		/// </summary>
		public Result LoadByID()
		{
			return LoadWhere("CodeViolationGroup", "ReviewType");
		}
	}

	public class ReviewTypeCodeViolationGroupCollection : BusinessCollection, IReviewTypeCodeViolationGroupCollection
	{
		public string CodeViolationGroup { get; set; }
	}

	public class InspectionCodeViolationCollection : BusinessCollection, IInspectionCodeViolationCollection
	{
		public string CodeViolation { get; set; }
	}

	public class ReviewProblemCollection : BusinessCollection, IReviewProblemCollection
	{
		public string CodeViolation { get; set; }
	}
}
