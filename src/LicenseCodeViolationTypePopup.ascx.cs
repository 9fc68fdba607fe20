namespace Welririx.CDR.BusinessLicense
{
  using System;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.HtmlControls;
  using Welririx.UI.Web.Controls;
  using Welririx.Core;
  using Welririx.UI.ControlHelpers;

	/// <summary>
	///	This is a user control for searching for CodeViolation(s) belonging
	/// to a CodeViolationGroup(s).
	/// </summary>
	public class LicenseCodeViolationTypePopup : System.Web.UI.UserControl
	{
    /// <summary>
    /// These fields are bound by ID to controls in LicenseCodeViolationTypePopup.ascx, so renaming
    /// one here or in the markup breaks the binding.
    /// </summary>
    protected Welririx.UI.Web.Controls.CheckBox ckEffectiveOnly;
    protected Welririx.UI.Web.Controls.EditBox ebCodeViol;
    protected Welririx.UI.Web.Controls.EditBox ebCVGroup;
    protected Welririx.UI.Web.Controls.GridColumn gcCodeViol;
    protected Welririx.UI.Web.Controls.GridColumn gcCVGrp;
    protected Welririx.UI.Web.Controls.GridColumn gcEffDate;
    protected Welririx.UI.Web.Controls.GridColumn gcExpDate;
    protected Welririx.UI.Web.Controls.SearchGridLayout cvDiv;
    protected Welririx.UI.Web.Controls.GridColumn gcDescription;
    protected Welririx.UI.Web.Controls.Grid gdSearch;

		#region Web Form Designer generated code
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		
		/// <summary>
		/// The handler is wired up before base.OnInit so that it is in place for the Load event.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
