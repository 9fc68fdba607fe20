namespace Welririx.CDR.BusinessLicense
{
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Search;
using Welririx.UI.ControlHelpers;

	/// <summary>
	///	Applet for searching for CodeViolation(s).
	/// </summary>
	public class LicenseCodeViolationTypePopupApplet : SearchApplet
	{
		//! Default Constructor
		public LicenseCodeViolationTypePopupApplet()
		{
			this.DefaultTitle = "Code Violations";
		}

		/// <summary>
		/// The state keys set by the InitView overloads are cleared here so that a later opening of
		/// the popup does not inherit an old filter.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			// Remove any session state value when Applet closes.
			this.ClearStateValue("onlyEffGroups");
			this.ClearStateValue("type");
			this.ClearStateValue("key");
		}

		/// <overloads>
		/// Overloaded method for initializing view data for this applet.
		/// </overloads>
		/// 
		/// <summary>
		/// Initializes view data for this applet.
		/// </summary>
		public override Welririx.Core.Result InitView()
		{
			// The parameterless overload always searches without the group effective-date filter.
			this.SaveStateValue("onlyEffGroups", false);
			return this.InitView(true, this.PagePath + "/LicenseCodeViolationTypePopup.ascx");
		}

		/// <summary>
		/// Initializes view data for this applet.
		/// </summary>
		public Welririx.Core.Result InitView(bool modal)
		{
			// by default don't show only effective group stuff
			this.SaveStateValue("onlyEffGroups", false);
			return this.InitView(modal, true, this.PagePath + "/LicenseCodeViolationTypePopup.ascx");
		}

		/// <summary>
		/// Initializes view data for this applet.
		/// </summary>
		public Welririx.Core.Result InitView(bool modal, bool onlyEFFGroups)
		{
			this.SaveStateValue("onlyEffGroups", onlyEFFGroups);
			return this.InitView(modal, true, this.PagePath + "/LicenseCodeViolationTypePopup.ascx");
		}

    /// <summary>
    /// Initializes view data for this applet and set up to search within
    /// a list of type.
    /// </summary>
    public Result InitView(bool modal, string type, int key)
    {
      // Storing type and key turns on the license-type group filter in PerformSearch, and that
      // filter always comes with the effective-group restriction.
      this.SaveStateValue("type", type);
      this.SaveStateValue("key", key);
      this.SaveStateValue("onlyEffGroups", true);
      return this.InitView(modal, true, this.PagePath + "/LicenseCodeViolationTypePopup.ascx");
    }

		/// <summary>
		/// Builds the full filter from the optional caller filters, the effective-only check box
		/// and the stored state, then runs the base search. Returns Success without searching when
		/// the group lookup finds no data.
		/// </summary>
		protected override Welririx.Core.Result PerformSearch(DBOperativeCollection wheres,bool substitute)
		{
			Welririx.Core.Result blockResult = Welririx.Core.Result.Success;
			Welririx.Core.Result result = Welririx.Core.Result.Success;

			string scname = "CDR.BusinessLicense";
			string cvname = "CodeViolation";

			if (wheres == null)
			{
				wheres = new DBOperativeCollection();
			} 
			else if (wheres.Count > 0) // there already is element of 'where'
			{
				// A blank value in the first criterion is dropped so that it does not become an
				// equality test against an empty string.
				if ((wheres[0].Value != null) && wheres[0].Value.ToString().Length == 0)
				{
					wheres.RemoveAt(0);
				}
			}

			if (wheres != null) 
			{
				// make sure all records contain a code
				wheres.Add(new IDOperativeByCommonID(scname,
					cvname + ".Code",ComparisonOperator.IsNotNull,"null"));
				
				// by default we want effective stuff only
				string isEffectivePath;
				// If the check box cannot be found, the search falls back to effective-only
				// filtering.
				if ( ((isEffectivePath=this.GetDecoratedName("ckEffectiveOnly"))==null) || 
					 ((bool)this.GetControlValue(isEffectivePath)) )
				{
					DBOperativeCollection effColl0 = new DBOperativeCollection();
					effColl0.Add(new IDOperativeByCommonID(scname,cvname + ".EffectiveDate",
						ComparisonOperator.IsNull,"null"));
					effColl0.Add(new IDOperativeByCommonID(scname,cvname + ".EffectiveDate",
						ComparisonOperator.LessThanOrEqualTo,ServerApplication.GetDateToday()));
					// Each date check is its own OR group that is added with AND, so a null date
					// or a date within range passes. For example, with today's date, EffectiveDate
					// null or on or before today, and ExpireDate null or on or after today.
					wheres.Add(new IDOpNestCollection(effColl0,Concatinator.Or,Concatinator.AddTo));
					
					DBOperativeCollection expColl0 = new DBOperativeCollection();
					expColl0.Add(new IDOperativeByCommonID(scname,cvname + ".ExpireDate",
						ComparisonOperator.IsNull,"null"));
					expColl0.Add(new IDOperativeByCommonID(scname,cvname + ".ExpireDate",
						ComparisonOperator.GreaterThanOrEqualTo,ServerApplication.GetDateToday()));
					wheres.Add(new IDOpNestCollection(expColl0,Concatinator.Or,Concatinator.AddTo));
				}

				// check to see if we should display only effective groups or not
        if ((bool)this.GetStateValue("onlyEffGroups"))
        {
          DBOperativeCollection effColl0 = new DBOperativeCollection();
          effColl0.Add(new IDOperativeByCommonID(scname,cvname + ".CodeViolationGroup.EffectiveDate",
            ComparisonOperator.IsNull,"null"));
          effColl0.Add(new IDOperativeByCommonID(scname,cvname + ".CodeViolationGroup.EffectiveDate",
            ComparisonOperator.LessThanOrEqualTo,ServerApplication.GetDateToday()));
          wheres.Add(new IDOpNestCollection(effColl0,Concatinator.Or,Concatinator.AddTo));

          DBOperativeCollection expColl0 = new DBOperativeCollection();
          expColl0.Add(new IDOperativeByCommonID(scname,cvname + ".CodeViolationGroup.ExpireDate",
            ComparisonOperator.IsNull,"null"));
          expColl0.Add(new IDOperativeByCommonID(scname,cvname + ".CodeViolationGroup.ExpireDate",
            ComparisonOperator.GreaterThanOrEqualTo,ServerApplication.GetDateToday()));
          wheres.Add(new IDOpNestCollection(expColl0,Concatinator.Or,Concatinator.AddTo));
        }

        System.Data.DataRow row;
        string tKey;

        // Set dynamic CV Groups filter for Clear & Group CV's
        if (this.GetStateValue("key") != null && this.GetStateValue("type") != null)
        {
          // Prepare the filter for CVGroup.Code field for online search purpose...
          string licenseType = (string)this.GetStateValue("type");
          // The key must have been saved as an int, because an unboxing cast of any other type
          // throws.
          int typeKey = (int)this.GetStateValue("key");
          DBOperativeCollection subWheres = new DBOperativeCollection();
          // The path is built from the license type, so the stored type must name a schema object
          // shaped like <type>TypeCodeViolationGroup.
          subWheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense",
            licenseType + "TypeCodeViolationGroup." + licenseType + "Type." + licenseType + "TypeKey",
            ComparisonOperator.Equal, typeKey));
          DBOperativeCollection voCols = new DBOperativeCollection();
          voCols.Add(new IDOperativeByCommonID("CDR.BusinessLicense",
            licenseType + "TypeCodeViolationGroup.CodeViolationGroup.Code"));

          DataSource dsSet = new DataSource();
          if (dsSet != null)
          {
            // we will generate the schema separately since we need to do a schema join
            // to license code violation groups. Also if the code didn't have a code violation
            // group it would have not been displayed. This table doesn't have a primary key though...
            SchemaLoader sl = ServerApplication.GetSchemaLoader(this.CurrentUser.GetProvider());
            CDBSchema customSchema = null;
            blockResult = sl.GenerateSchemaByCommonID("CDR.BusinessLicense",
              licenseType + "TypeCodeViolationGroup." + licenseType + "Type", ref customSchema);
            // A failed schema step only shows a message, and execution continues with whatever
            // schema exists.
            if (!blockResult.IsSuccess)
            {
              this.OpenMessageBox("Unable to Generate Schema.");
            }
            // add to the schema: IMPORTANT license code violation group object will have the
            // primary key for the table, the Type will not!
            blockResult = sl.AddToSchemaByCommonID("CDR.BusinessLicense",
              licenseType + "TypeCodeViolationGroup.CodeViolationGroup", ref customSchema);
            if (!blockResult.IsSuccess)
            {
              this.OpenMessageBox("Unable to Generate Schema.");
            }

            // now generate the data source
            blockResult = dsSet.Init(customSchema, this.CurrentUser.GetProvider());
            if (blockResult.IsSuccess)
            {
              DataSetPager dspCodes = null;
              blockResult = dsSet.Select_AsSingleTable(voCols, subWheres, null, ref dspCodes);
              // subWheres is reused to collect one equality test per group code, and all of them
              // are joined by OR.
              subWheres.Clear();
              if (blockResult.IsSuccess && !blockResult.IsNoDataFound)
              {
                for (int i = 0; i < dspCodes.Tables[0].Rows.Count; i++)
                {
                  row = dspCodes.Tables[0].Rows[i];
                  // The first column must hold a string code, because the cast throws on DBNull or
                  // on any other type.
                  tKey = (string)row[0];
                  subWheres.Add(new IDOperativeByCommonID(scname,
                    cvname + ".CodeViolationGroup.Code",
                    ComparisonOperator.Equal, tKey));
                }
                wheres.Add(new IDOpNestCollection(subWheres, Concatinator.Or, Concatinator.AddTo));
              }
              else
              {
                // When no groups are found, an equality test against an empty code is added so
                // that the match set is empty rather than unfiltered.
                wheres.Add(new IDOperativeByCommonID(scname,
                  cvname + ".CodeViolationGroup.Code",
                  ComparisonOperator.Equal, ""));
              }
            }
            else
            {
              this.OpenMessageBox("Unable to intialize the data source.");
            }
          }
        }

				// A NoDataFound from the group lookup leaves blockResult set, so the search is
				// skipped and Success is returned.
				if (!blockResult.IsNoDataFound)
				{
					result = base.PerformSearch(wheres,substitute);
				}
			}
			
			return result;
		}
	}

}
