namespace Welririx.CDR.BusinessLicense
{
	using System;
	using Welririx.Core;
	using Welririx.Core.Business;

	/// <summary>
	/// A group of code violations, keyed by its code.
	/// </summary>
	public interface ICodeViolationGroup : IBusinessComponent
	{
		string Code { get; set; }
		string Description { get; set; }
	}

	/// <summary>
	/// Every code violation group, in code order.
	/// </summary>
	public interface ICodeViolationGroupCollection : IBusinessCollection
	{
	}

	/// <summary>
	/// A code violation, keyed by its code, in one group.
	/// </summary>
	public interface ICodeViolation : IBusinessComponent
	{
		string Code { get; set; }
		ICodeViolationGroup CodeViolationGroup { get; set; }
	}

	/// <summary>
	/// The code violations of the group whose code is in CodeViolationGroup.
	/// </summary>
	public interface ICodeViolationCollection : IBusinessCollection
	{
		string CodeViolationGroup { get; set; }
	}

	public interface ILicenseType : IBusinessComponent
	{
		int LicenseTypeKey { get; set; }
		/// <summary>The license type's code.</summary>
		string LicenseType { get; set; }
	}

	public interface IInspectionType : IBusinessComponent
	{
		int InspectionTypeKey { get; set; }
		string Code { get; set; }
		ILicenseType LicenseType { get; set; }
		Result ValidateInspectionType();
	}

	public interface IReviewType : IBusinessComponent
	{
		int ReviewTypeKey { get; set; }
		string Code { get; set; }
		ILicenseType LicenseType { get; set; }
		Result ValidateReviewType();
	}

	/// <summary>
	/// The link of an inspection type to a code violation group.
	/// </summary>
	public interface IInspectionTypeCodeViolationGroup : IBusinessComponent
	{
		int InspectionTypeCodeViolationGroupKey { get; set; }
		IInspectionType InspectionType { get; set; }
		ICodeViolationGroup CodeViolationGroup { get; set; }
		Result LoadByID();
	}

	public interface IInspectionTypeCodeViolationGroupCollection : IBusinessCollection
	{
		string CodeViolationGroup { get; set; }
	}

	/// <summary>
	/// The link of a review type to a code violation group.
	/// </summary>
	public interface IReviewTypeCodeViolationGroup : IBusinessComponent
	{
		int ReviewTypeCodeViolationGroupKey { get; set; }
		IReviewType ReviewType { get; set; }
		ICodeViolationGroup CodeViolationGroup { get; set; }
		Result LoadByID();
	}

	public interface IReviewTypeCodeViolationGroupCollection : IBusinessCollection
	{
		string CodeViolationGroup { get; set; }
	}

	/// <summary>
	/// The code violations cited by inspection results, filtered by the code in CodeViolation.
	/// </summary>
	public interface IInspectionCodeViolationCollection : IBusinessCollection
	{
		string CodeViolation { get; set; }
	}

	/// <summary>
	/// The review problems citing the code violation whose code is in CodeViolation.
	/// </summary>
	public interface IReviewProblemCollection : IBusinessCollection
	{
		string CodeViolation { get; set; }
	}
}
