namespace Welririx.CDR.BusinessLicense
{

using System;
using Welririx.UI.Web.Controls;

	/// <summary>
	///	The Maintenance applet is a maintenance dialog that allow the user to maintenance inidividual records 
	/// of a specified type on an update tree.
	/// 
	/// </summary>
	public class LicenseCodeViolationManagerTree : Page
	{
		/// <summary>
		/// The protected fields are bound by ID to controls declared in the page markup, so each
		/// name must match its control ID there.
		/// </summary>
		protected UserControlContainer uccCodeViolation;
		protected MenuCommand mcCreateCVGroup;
        protected Welririx.UI.Web.Controls.NavigationBar nvCVTree;
        protected Button button1;
        protected Button button2;
        protected GroupBox LeftGroup;
        protected Splitter Splitter1;
        protected GroupBox RightGroup;
        protected Tree trCodeViolationTree;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so that Page_Load is attached before any
		/// Load event can be raised.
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
