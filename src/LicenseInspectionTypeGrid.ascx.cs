namespace Welririx.CDR.BusinessLicense
{
  using System;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.HtmlControls;
  using Welririx.UI.Web.Controls;
  using Welririx.Core;
  using Welririx.UI.WebControls;
  using Welririx.Core.Business;

  /// <summary>
	///	UserControl for viewing the Inspection Types
	///
	/// </summary>
	public class LicenseInspectionTypeGrid : System.Web.UI.UserControl
	{

    /// <summary>
    /// The grid columns are bound by ID to the markup of LicenseInspectionTypeGrid.ascx, so a field
    /// name has to match its control ID.
    /// </summary>
    protected Welririx.UI.Web.Controls.GridColumn gcLicenseType;
    protected Welririx.UI.Web.Controls.GridColumn gcInspectionType;
    protected Welririx.UI.Web.Controls.GridColumn gcEffDate;
    protected Welririx.UI.Web.Controls.GridColumn gcExpDate;
    protected Welririx.UI.Web.Controls.GridColumn gcKey;
    protected Welririx.UI.Web.Controls.Grid grInspTypes;

		#region Web Form Designer generated code
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		
		/// <summary>
		/// Calling InitializeComponent before base.OnInit makes sure Page_Load is subscribed before
		/// the Load event fires.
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
