namespace Welririx.CDR.BusinessLicense
{
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;

	/// <summary>
	///	Popup listing the inspection or review types of one license type, named by the component
	/// that its view searches (InspectionType or ReviewType).
	/// </summary>
	public abstract class LicenseTypePopupApplet : SearchApplet
	{
		private readonly string m_typeName;

		protected LicenseTypePopupApplet(string typeName, string title)
		{
			m_typeName = typeName;
			this.DefaultTitle = title;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue("licenseTypeKey");
		}

		/// <summary>
		/// Opens the popup on the types of the license type with that key, listing them at once.
		/// viewOnly: the popup only shows the types.
		/// </summary>
		public Result InitView(bool modal, int licenseTypeKey, bool single, bool viewOnly)
		{
			this.SaveStateValue("licenseTypeKey", licenseTypeKey);
			Result result = this.InitView(modal, single, this.PagePath + "/License" + m_typeName + "Popup.ascx");
			if (result.IsSuccess)
			{
				result = this.Search();
			}
			return result;
		}

		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", m_typeName + ".LicenseType.LicenseTypeKey",
				ComparisonOperator.Equal, this.GetStateValue("licenseTypeKey")));
			return base.PerformSearch(wheres, substitute);
		}
	}

	public class LicenseInspectionTypePopupApplet : LicenseTypePopupApplet
	{
		public LicenseInspectionTypePopupApplet() : base("InspectionType", "Inspection Types")
		{
		}
	}

	public class LicenseReviewTypePopupApplet : LicenseTypePopupApplet
	{
		public LicenseReviewTypePopupApplet() : base("ReviewType", "Review Types")
		{
		}
	}
}
