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
	///	UserControl for viewing the Review Types
	///
	/// </summary>
	public class LicenseReviewTypeGrid : System.Web.UI.UserControl
	{

    /// <summary>
    /// This grid is bound by ID to the control in LicenseReviewTypeGrid.ascx, so the field name has
    /// to match that ID.
    /// </summary>
    protected Welririx.UI.Web.Controls.Grid grReviewTypes;

		#region Web Form Designer generated code
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		
		/// <summary>
		/// InitializeComponent runs first so that Page_Load is attached before base.OnInit
		/// continues the page lifecycle.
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
