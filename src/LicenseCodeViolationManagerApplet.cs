using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;


namespace Welririx.CDR.BusinessLicense
{	
	public class LicenseCodeViolationManagerApplet : VisualApplet
	{
		//=========================================
		//============= Constants ==================
		//=========================================
		private const String m_cvGroupId                = "CodeViolationGroup";
		private const String m_cvTypeCollId             = "CodeViolationTypeCollection";
		private const String m_inspCVGroupId            = "InspectionTypeCodeViolationGroup";
		private const String m_revCVGroupId             = "ReviewTypeCodeViolationGroup";
		private const String m_groupInGrid              = "GroupInGrid";
		private const String m_treeId                   = "trCodeViolationTree";
		private const String m_root_id                  = "";

		public LicenseCodeViolationManagerApplet()
		{
		}

		//=========================================
		//============= Properties ================
		//=========================================
		protected override string PageUrl 
		{
			get { return PagePath + "/LicenseCodeViolationManagerTree.aspx"; }
		}
		protected string SessionPopupSource
		{
			get	{ return VContext.InstanceId + "_SOURCE"; }
		}

		//=========================================
		//============= Methods ===================
		//=========================================
		/// <summary>
		/// Clears the applet's state values.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			ClearStateValue("CurrentPage");
			ClearStateValue(m_groupInGrid);
			ClearStateValue("TypeKey");
			ClearStateValue("AddOrUpdate");
		}
		/// <summary>
		/// Overriding the base SetDefaultValues to set default values
		/// on controls on the applet.
		/// </summary>
		/// <returns><b>Result</b> that indicates success or with detail message</returns>
		protected override Result SetDefaultValues() 
		{
			Result result = Result.Success;

			ClearStateValue("TypeKey");

			try 
			{				
				result = base.SetDefaultValues();
				if (result.IsSuccess) 
				{
					if (CompList.GetByID(m_cvGroupId) == null)
					{
						ICodeViolationGroup cvGroup = (ICodeViolationGroup)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.CodeViolationGroup", null, CurrentUser);
						if (cvGroup != null) // if cast was successful
						{
							CompList.Add(cvGroup, m_cvGroupId);
						}
					}
					if (CompList.GetByID(m_cvTypeCollId) == null)
					{
						ICodeViolationCollection cvColl = (ICodeViolationCollection)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.CodeViolationCollection", null, CurrentUser);
						if (cvColl != null) // if cast was successful
						{
							CompList.Add(cvColl, m_cvTypeCollId);
						}
					}
					if (CompList.GetByID(m_inspCVGroupId) == null)
					{
						IInspectionTypeCodeViolationGroupCollection inspCVGroupColl = (IInspectionTypeCodeViolationGroupCollection)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroupCollection", null, CurrentUser);
						if (inspCVGroupColl != null) // if cast was successful
						{
							CompList.Add(inspCVGroupColl, m_inspCVGroupId);
						}
					}
					if (CompList.GetByID(m_revCVGroupId) == null)
					{
						IReviewTypeCodeViolationGroupCollection revCVGroupColl = (IReviewTypeCodeViolationGroupCollection)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroupCollection", null, CurrentUser);
						if (revCVGroupColl != null) // if cast was successful
						{
							CompList.Add(revCVGroupColl, m_revCVGroupId);
						}
					}
				}
			} 
			catch(Exception e)
			{
				OpenErrorBox(e);
			}			
			return result;
		}


		protected override Result AddGridRows(GridState grid)
		{
			Result result = Result.Success;

			if (grid.ID.Contains("grCVTypes"))
			{
				result = OnCreateCVType(grid);
			}
			else
			{
				result = base.AddGridRows(grid);
			}
			return result;
		}
		/// <summary>
		/// Overriding the UpdateGridRows to handle updating grid.
		/// </summary>
		/// <param name="gs">selected grid</param>
		/// <returns>Success if succeeded</returns>
		protected override Result UpdateGridRows(GridState gs)
		{
			Result result = Result.Success;

			if (gs.ID.Contains("grCVTypes"))
			{
				result = OnUpdateCVType(gs);
			}
			else
			{
				result = base.UpdateGridRows(gs);
			}
			return result;
		}

		protected override Result UpdateGridRows(GridState grid, string name)
		{
			Result result = Result.Success;

			switch (name)
			{
				case m_inspCVGroupId:
					result = UpdateInspectionGrid(grid);
					break;
				case m_revCVGroupId:
					result = UpdateReviewGrid(grid);
					break;
				default:
					result = base.UpdateGridRows(grid, name);
					break;
			}
			return result;
		}


		/// <summary>
		/// InitView initializes the View. It is called after the Page is loaded
		/// by the VContext.
		/// </summary>
		/// <returns>Result indicating success or failure</returns>
		public override Result InitView() 
		{
			Result result =  Result.Success;

			SaveStateValue("CurrentPage", "LicenseCodeViolationManagerTree.aspx");

			// set the page for this applet
			result = SetViewPage(PageUrl);

			return result;
		}

		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			try
			{
				result = base.InitialLoad();

				if (result.IsSuccess)
				{
					Object oValue = GetStateValue("CurrentPage");
					if (oValue is String)
					{
						String sCurrentPage = (String) GetStateValue("CurrentPage");
						if (sCurrentPage.Equals("LicenseCodeViolationGroup.aspx"))
						{
							IntialLoadCVGroup();
						}
					}
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}

		private void IntialLoadCVGroup()
		{
			String sAddOrUpdate = (String) GetStateValue("AddOrUpdate");
			if (sAddOrUpdate != null && sAddOrUpdate.Equals("Update"))
			{
				EditBox ebCodeViolationGroupCode = (EditBox) FindControl("ebCvGroupCode");
				ebCodeViolationGroupCode.Enabled = false;
				ebCodeViolationGroupCode.ReadOnly = true;
			}
		}

		public void MakeTree()
		{
			try
			{
				TreeSelectionState tree = GetControlValue(m_treeId) as TreeSelectionState;
				if (tree != null)
				{
					string nodeId = tree.ActionNodeId;
					LoadChildren(nodeId);
				}
			} 
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
		}
		public void LoadGrid()
		{
			try
			{
				TreeSelectionState tree = GetControlValue(m_treeId) as TreeSelectionState;

				if(tree != null)
				{
					string sNodeId = tree.ActionNodeId;
					
					//Code Violation
					if(sNodeId.StartsWith("CCAT_"))
					{
						ICodeViolationCollection cvTypeColl =  (ICodeViolationCollection)CompList.GetByID(m_cvTypeCollId);
						if (cvTypeColl !=  null)
						{
							// Clear resets the collection, so the group filter is set again after
							// it and before Load.
							cvTypeColl.Clear();
							cvTypeColl.CodeViolationGroup = sNodeId.Substring(5);
							cvTypeColl.Load();

							// Later create, update and delete handlers read the group shown in the
							// grid from this state value.
							SaveStateValue(m_groupInGrid, sNodeId.Substring(5));
								
							CmdSwapView swapView = null;
							SwapView("uccCodeViolation", PagePath + "/LicenseCodeViolationGrid.ascx", 
								out swapView);
						}
						else
						{
							OpenMessageBox("Unable to load Code Violation Collection into the grid.");
						}
					}
					//Inspection Type CV Group
					if(sNodeId.StartsWith("ICAT_"))
					{
						IInspectionTypeCodeViolationGroupCollection inspCVGroupColl =  (IInspectionTypeCodeViolationGroupCollection)CompList.GetByID(m_inspCVGroupId);
						if (inspCVGroupColl !=  null)
						{
							inspCVGroupColl.Clear();
							inspCVGroupColl.CodeViolationGroup = sNodeId.Substring(5);
							inspCVGroupColl.Load();

							SaveStateValue(m_groupInGrid, sNodeId.Substring(5));

							CmdSwapView swapView = null;
							SwapView("uccCodeViolation", PagePath + "/LicenseInspectionTypeGrid.ascx", 
								out swapView);
						}
						else
						{
							OpenMessageBox("Unable to load Inspection Type-Code Violation links into the grid.");
						}
					}
					//Review Type CV Group
					if(sNodeId.StartsWith("PCAT_"))
					{
						IReviewTypeCodeViolationGroupCollection revCVGroupColl =  (IReviewTypeCodeViolationGroupCollection)CompList.GetByID(m_revCVGroupId);
						if (revCVGroupColl !=  null)
						{
							revCVGroupColl.Clear();
							revCVGroupColl.CodeViolationGroup = sNodeId.Substring(5);
							revCVGroupColl.Load();

							SaveStateValue(m_groupInGrid, sNodeId.Substring(5));

							CmdSwapView swapView = null;
							SwapView("uccCodeViolation", PagePath + "/LicenseReviewTypeGrid.ascx", 
								out swapView);
						}
						else
						{
							OpenMessageBox("Unable to load Review Type-Code Violation links into the grid.");
						}
					}
					// if Group then close grid and remove Code Violation Group ID from session state.
					if (sNodeId.StartsWith("GROUP_"))
					{
						CloseGrid();
					}
				}
			}
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
		}
		/// <summary>
		/// Callback for the inspection, review and code violation type popups; info[0] is the
		/// popup's grid state.
		/// </summary>
		public Result PopupClosed(params Object[] info)
		{
			if (info != null && info.Length > 0 && 
				info[0] is GridState && VContext.Session[SessionPopupSource] != null)
			{

				// By now we will know to whom we need to say we are done.
				string source = (string)VContext.Session[SessionPopupSource];
				// The source is removed before the selection is applied, so a later popup close
				// does not write into the same control again.
				VContext.Session.Remove(SessionPopupSource);
                
				// Since we are done with this popup, and the information is usually of no 
				// further use, we might as well also remove the session state size.
				GridState gs = info[0] as GridState;
                
				if (gs != null)
				{
					//popup for Inspection types or Review Type
					if(source.EndsWith("gcInspectionType") || source.EndsWith("gcReviewType"))
					{
						if(gs.SelectedRows.Count > 0)
						{
							foreach(GridState.GridRow row in gs.SelectedRows)
							{
								foreach(GridState.GridCell cell in row.Cells)
								{
									if(cell.Column.Bind.EndsWith("TypeKey"))
									{
										// Only one selection is expected (the popup is opened with
										// single set to false in its arguments); with several rows
										// the last one's key wins.
										SaveStateValue("TypeKey", int.Parse(cell.Value.ToString()));
									}

									if(cell.Column.ID != null)
									{
										if(cell.Column.Bind.CompareTo("ReviewType.Code") == 0 && source.EndsWith("gcReviewType"))
										{
											SetControlValue(source, cell.Value.ToString());
										}
										else if(cell.Column.Bind.CompareTo("InspectionType.Code") == 0 && source.EndsWith("gcInspectionType"))
										{
											SetControlValue(source, cell.Value.ToString());
										}
									}
								}
							}
						}
					}
					else if (gs.SelectedKey != null)
					{
						return SetControlValue(source, Converter.CastToString(gs.SelectedKey));
					}
				}
			}
            return Result.Success;
		}

		//=========================================
		//============= Private =====================
		//=========================================
		private void LoadChildren(string nodeId) 
		{
			// Only the root and group nodes have children; category nodes are added as leaves.
			if (nodeId.Equals("Root"))
			{
				LoadRootNode(nodeId);
			} 
			else if (nodeId.StartsWith("GROUP_")) 
			{
				LoadGroupNode(nodeId);
			}
			// this is a leaf node. so do not expand.
		}
		private Result LoadRootNode(string nodeId) 
		{
			Result resultLoad = Result.Success;
			try 
			{
				// Resetting the root removes its existing children, so reloading adds each group
				// once instead of duplicating nodes.
				Page.AddCommand(new CmdResetNode(m_treeId, nodeId));
                
				// remove the children and add the children
				// get the values from the component and display it in the tree.
				ICodeViolationGroupCollection codeViolationGrpColl = (ICodeViolationGroupCollection)NewComponent(
					"Welririx.CDR.BusinessLicense.CodeViolationGroupCollection", CurrentUser);

				if(codeViolationGrpColl != null)
				{
					resultLoad = codeViolationGrpColl.Load();
					// Load can report success with NoDataFound, so both are checked before
					// iterating.
					if(resultLoad.IsSuccess && resultLoad != Result.NoDataFound)
					{
						// iterate the codes
						string sCode, sDescription, sGroup;
						foreach (ICodeViolationGroup p in codeViolationGrpColl) 
						{
							// create the node label
							sGroup = "";
							sDescription = p.Description;
							sCode = p.Code;
							// Label is "Code - Description", or just the code when the description
							// is empty, e.g. "A1 - Signage" or "A1".
							if(sDescription.Length>0) 
							{ 
								sGroup = sCode + " - " + sDescription;
							}
							else 
							{
								sGroup = sCode;
							}
							resultLoad = AddCodeViolationGroupToTree(sGroup, sCode);
						}
					}
				}
				else
				{
					OpenMessageBox("Failed to create CodeViolationGroupCollection component.");
				}
			} 
			catch(Exception e)
			{
				OpenErrorBox(e);
			}
			return resultLoad;
		}
		/// <summary>
		/// Swaps in a blank view and clears the group state so no handler acts on a group no longer
		/// shown.
		/// </summary>
		private void CloseGrid()
		{
			ClearStateValue(m_groupInGrid);

			CmdSwapView swapView = null;
			SwapView("uccCodeViolation", PagePath + "/Blank.ascx", 
				out swapView);
		}
		private void AddPopupMenuCommand(ref MenuCommandCollection commands, string sDisplayText, string sRule, int nViewAccessId)
		{
			try
			{
				MenuCommand mc = new MenuCommand(sDisplayText, sRule);
				mc.ViewAccessId = nViewAccessId;
				commands.Add(mc);
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
		}
		/// <summary>
		/// This method is to add a code violation group to the tree.
		/// </summary>
		/// <param name="strGroup">string that contains the code violation group and is not null</param>
		/// <param name="sNodeId">string Node Id</param>
		/// <returns>Result</returns>
		private Result AddCodeViolationGroupToTree(String strGroup, String sNodeId)
		{
			Result result =  Result.Success; 

			MenuCommandCollection collPopup = new MenuCommandCollection();
			AddPopupMenuCommand(ref collPopup, "Open Code Violation Group", "OnUpdateCVGroup", 2193);
			AddPopupMenuCommand(ref collPopup, "Delete Code Violation Group", "OnDeleteCVGroup", 2194);

			CmdAddTreeContextMenuCommands cmdMenu = new CmdAddTreeContextMenuCommands(m_treeId, 
																					  "GROUP_" + sNodeId, 
																					  true, 
																					  collPopup);
			
			result = Page.AddCommand(new CmdAddTreeNode(m_treeId, "Root", 
														"GROUP_" + sNodeId,
														strGroup, "folder"));

			if(result.IsSuccess)
				result = Page.AddCommand(cmdMenu);

			return result;
		}
		private Result LoadGroupNode(string nodeId) 
		{
			Result result =  Result.Success;

			try 
			{
				// Strips the six-character "GROUP_" prefix, e.g. "GROUP_FIRE" gives "FIRE".
				string sCode = nodeId.Substring(6, (nodeId.Length - 6) );

				// Each category node is added only while the previous step succeeded, in the order
				// Code Violations, Inspection Types, Review Types.
				result = AddCodeViolationCategoryNode(sCode, nodeId);
				if (result.IsSuccess)
				{
					result = AddInspectionCategoryNode(sCode, nodeId);
				}
				if (result.IsSuccess)
				{
					result = AddLicenseReviewCategoryNode(sCode, nodeId);
				}
			} 
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}
		private Result AddLicenseReviewCategoryNode(string code, string nodeID) 
		{
			Result result =  Result.Success;
			try
			{
				// The Review Types category appears only for users holding this access right.
				if(CurrentUser.HasAccess(5068))
				{
					TreeNodeWeb nodeGroupCategory = new TreeNodeWeb(
						"PCAT_" + nodeID.Substring(6), 
						"Review Types");
					nodeGroupCategory.IconUrl = "none";
					
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeID, nodeGroupCategory, true));
					// Marks the category as having no children so the tree never asks to expand
					// it.
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, "PCAT_" + nodeID.Substring(6)));
				}
			} 
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}
		private Result AddCodeViolationCategoryNode(string code, string nodeID) 
		{
			Result result =  Result.Success;
			try
			{
				// The Code Violations category appears only for users holding this access right.
				if(CurrentUser.HasAccess(5056))
				{
					TreeNodeWeb nodeGroupCategory = new TreeNodeWeb(
						"CCAT_" + nodeID.Substring(6), 
						"Code Violations");
					nodeGroupCategory.IconUrl = "none";
					
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeID, nodeGroupCategory, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, "CCAT_" + nodeID.Substring(6)));
				}
			} 
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}
		private Result AddInspectionCategoryNode(string code, string nodeID) 
		{
			Result result =  Result.Success;
			try
			{
				// The Inspection Types category appears only for users holding this access right.
				if(CurrentUser.HasAccess(5064))
				{
					TreeNodeWeb nodeGroupCategory = new TreeNodeWeb(
						"ICAT_" + nodeID.Substring(6), 
						"Inspection Types");
					nodeGroupCategory.IconUrl = "none";
					
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeID, nodeGroupCategory, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, "ICAT_" + nodeID.Substring(6)));
				}
			} 
			catch (Exception ex) 
			{
				OpenErrorBox(ex);

			}
			return result;
		}

		public Result OnCreateCVGroup()
		{
			Result result = Result.Success;
			try 
			{
				ICodeViolationGroup cvGroup = (ICodeViolationGroup)CompList.GetByID(m_cvGroupId);
				if(cvGroup != null)
				{
					cvGroup.Clear();
				}

				// CurrentPage and AddOrUpdate tell the modal page's initial load and SaveCVGroup
				// whether this is an add or an update.
				SaveStateValue("CurrentPage", "LicenseCodeViolationGroup.aspx");
				SaveStateValue("AddOrUpdate", "Add");

				result = OpenModalWindow(PagePath + "/LicenseCodeViolationGroup.aspx", 
											500, 310,
											"Code Violation Group");				
			} 
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
			return result;
		}

		public Result OnUpdateCVGroup()
		{
			Result result = Result.Success;
			try 
			{
				ICodeViolationGroup cvGroup = (ICodeViolationGroup)CompList.GetByID(m_cvGroupId);
				
				if(cvGroup != null)
				{
					cvGroup.Clear();
				}

				TreeSelectionState tree = GetControlValue(m_treeId) as TreeSelectionState;
				if(tree != null)
				{
					string sNodeId = tree.ActionNodeId;

					// Removes the "GROUP_" prefix to get the group code used as the load key.
					sNodeId = sNodeId.Substring(6);
				
					cvGroup.Code = sNodeId;
					result = cvGroup.Load();	
					if(result.IsSuccess && result != Result.NoDataFound)
					{
						SaveStateValue("CurrentPage", "LicenseCodeViolationGroup.aspx");
						// "Update" makes the modal page lock the code box, since the code is the
						// key the group was loaded by.
						SaveStateValue("AddOrUpdate", "Update");

						result = OpenModalWindow(PagePath + "/LicenseCodeViolationGroup.aspx", 
													500, 310, "Code Violation Group");
					}
					else
					{
						OpenMessageBox("Could not load code violation group " + sNodeId + " into the business object.");
					}
				}
				else
				{
					OpenMessageBox("Unable to get selection from the tree.");
				}
			} 
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}			
			return result;
		}

		/// <summary>
		/// A group is deleted only when it has no code violations, inspection type links or review
		/// type links.
		/// </summary>
		public Result OnDeleteCVGroup()
		{
			Result result = Result.Success;			
			try 
			{
				ICodeViolationCollection cvColl = (ICodeViolationCollection)NewComponent(
					"Welririx.CDR.BusinessLicense.CodeViolationCollection", CurrentUser);
				IInspectionTypeCodeViolationGroupCollection inspGroupColl = (IInspectionTypeCodeViolationGroupCollection)NewComponent(
					"Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroupCollection", CurrentUser);
				IReviewTypeCodeViolationGroupCollection revGroupColl = (IReviewTypeCodeViolationGroupCollection)NewComponent(
					"Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroupCollection", CurrentUser);

				if(cvColl != null && inspGroupColl != null)
				{
					TreeSelectionState tree = GetControlValue(m_treeId) as TreeSelectionState;
					if(tree != null)
					{
						string sNodeId = tree.ActionNodeId;
						sNodeId = sNodeId.Substring(6);
						cvColl.CodeViolationGroup = sNodeId;
						inspGroupColl.CodeViolationGroup = sNodeId;
						revGroupColl.CodeViolationGroup = sNodeId;
						
						Result cvResult = cvColl.Load();
						Result inspResult = inspGroupColl.Load();
						Result revResult = revGroupColl.Load();
						// Any of the three loads returning rows blocks the delete; NoDataFound on
						// all three allows it.
						if(cvResult.IsSuccess && !cvResult.IsNoDataFound || 
							inspResult.IsSuccess && !inspResult.IsNoDataFound || 
							revResult.IsSuccess && !revResult.IsNoDataFound)
						{
							OpenMessageBox("You cannot delete a Code Violation Group that has associated Code Violations, Inspection Types, or Review Types.\n  Delete all associated Code Violations, Inspection Types, and Review Types before deleting this Code Violation Group.");
						}
						else
						{
							ICodeViolationGroup cvGroup = (ICodeViolationGroup)CompList.GetByID(m_cvGroupId);
							if (cvGroup != null)
							{
								cvGroup.Clear();
								cvGroup.Code = sNodeId;
								result = cvGroup.Load();
								if(result.IsSuccess && result != Result.NoDataFound)
								{
									cvGroup.BeginTransaction();
									result = cvGroup.Delete();

									string sGroup;
									sGroup = (string) GetStateValue(m_groupInGrid);
									// If the grid currently shows this group it is closed, so no
									// grid stays bound to a deleted group.
									if (sNodeId == sGroup)
									{
										CloseGrid();
									}

									if (result.IsSuccess)	
									{	//-remove the node from the Tree
										cvGroup.CommitTransaction();
										// Reloading the root redraws the tree without the deleted
										// group.
										LoadRootNode("Root");
										IsClean = true;
									}
									else	
									{
										cvGroup.RollBackTransaction();
										OpenMessageBox("Unable to delete code violation group.");
									}
								}
							}
						}
					}
					else
					{
						OpenMessageBox("Unable to get selection from the tree.");
					}
				}
				else
				{
					OpenMessageBox("Failed to create collection component.");
				}			
			} 
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Runs after the modal view closes; AddOrUpdate decides between Add and Update on the
		/// shared group component, which holds the modal page's values.
		/// </summary>
		public Result SaveCVGroup()
		{
			Result result =  Result.Success;
			try 
			{
				String sAddOrUpdate = (String) GetStateValue("AddOrUpdate");
				
				ICodeViolationGroup cvGroup = (ICodeViolationGroup)CompList.GetByID(m_cvGroupId);
					
				// if adding the new code does not already exist, add it. 
				if(cvGroup != null)
				{
					cvGroup.BeginTransaction();
					if (sAddOrUpdate != null && sAddOrUpdate.Equals("Add"))
					{
						result = cvGroup.Add();
					}
					else
					{
						// The grid is closed before an update so it does not keep showing data for
						// the group being changed.
						CloseGrid();
						result = cvGroup.Update();
					}

					if(result.IsSuccess)
					{
						cvGroup.CommitTransaction();
						LoadRootNode("Root");
						IsClean = true;
					}
					else
					{
						cvGroup.RollBackTransaction();
						OpenMessageBox("Unable to add a new code violation group.");							
					}
				}
			} 
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
			return result;
		}

		public Result OnSaveCVGroup()
		{
			Result result =  Result.Success;
			try 
			{
				String sAddOrUpdate = (String) GetStateValue("AddOrUpdate");

				// need to check to see whether new code violation group exists or not
				if(sAddOrUpdate != null && sAddOrUpdate.Equals("Add"))
				{	
					// A separate component is used for the duplicate check so the shared group
					// component holding the user's entries is not overwritten by Load.
					ICodeViolationGroup cvGroup = (ICodeViolationGroup)ServerApplication.NewComponent(
						"Welririx.CDR.BusinessLicense.CodeViolationGroup", null, CurrentUser);
					String sCode = (string) GetControlValue("ebCvGroupCode");
					sCode = sCode.Trim();
					// See if we already have a code with this name, and make sure
					// that we do not add it.
					if (cvGroup != null)
					{   
						cvGroup.Code = sCode;
						result = cvGroup.Load();
						// Any found row means the trimmed code is taken, and the modal stays open.
						if (result.IsSuccess && result != Result.NoDataFound)
						{   
							OpenMessageBox("Code Violation Group " + sCode + " already exists.");	
						}
						else
						{
							result = CloseModalView("SaveCVGroup");	// this works for all groups except for making changes to update.
						}
					}
				}
				else
				{
					result = CloseModalView("SaveCVGroup");		// this works for updating.
				}
			} 
			catch (Exception e) 
			{
				OpenErrorBox(e);
			}
			return result;
		}


		#region CodeViolation functions

		public Result OnCreateCVType(GridState gridState)
		{
			Result result = Result.Success;
			
			string colID = "";
			string sErrorMsg = "";
			if(ValidateCodeViolationValues(gridState, ref colID, ref sErrorMsg, false))
			{
				// Rows are saved only after every added row passes the length limits.
				try
				{
					ICodeViolation cvType = (ICodeViolation)NewComponent(
						"Welririx.CDR.BusinessLicense.CodeViolation", CurrentUser);
					ICodeViolationCollection cvTypeColl = (ICodeViolationCollection)CompList.GetByID(m_cvTypeCollId);

					if (cvType != null && cvTypeColl != null)
					{
						if (gridState != null && gridState.AddedRows.Count > 0)
						{
							result = cvType.BeginTransaction();

							// the loop below will fetch all the rows 
							try
							{
								String sProperty, sCode;

								foreach(GridState.GridRow row in gridState.AddedRows)
								{                                
									// iterate through cells
									sCode = row.Cells["gcCode"].Value.ToString();
									sCode = sCode.Trim();
									cvType.Code = sCode;
									result = cvType.Load();

									// Here NoDataFound is the good case: the code is not in use
									// yet and can be added.
									if (result.IsSuccess && result == Result.NoDataFound)
									{
										// Clear wipes the group, so it is set again from the
										// collection's filter after clearing; the code, group and
										// violation form a three-part key.
										cvType.Clear();
										// this needs to be set for the code violation validation to work properly since 
										// it needs to be doubled checked for Code Violation associated links. ie relationship
										// between code, code violation and code violation group a 3 primary key linkage.
										cvType.CodeViolationGroup.Code = cvTypeColl.CodeViolationGroup;
										cvType.CodeViolationGroup =  cvType.CodeViolationGroup;

										foreach (GridState.GridCell cell in row.Cells)
										{
											sProperty = cell.Column.Bind;
											result = cvType.SetProperty(sProperty, cell.Value);
											// SetProperty returns NoDataFound for a grid binding
											// the component does not know; the column is flagged
											// and the transaction rolled back.
											if (result == Result.NoDataFound)
											{
												colID = cell.Column.ID;
												sErrorMsg = "Property on grid - " + sProperty + " is invalid ";
												cvType.RollBackTransaction();
												break;
											}
										}
										// A non-empty column id means an earlier cell or row
										// failed, and nothing more is added.
										if (colID.Length == 0)
										{
											result = cvType.Add();
											cvType.Clear();
										}
									}
									else
									{
										colID = "gcCode";
										sErrorMsg = "Could not add code violation " + sCode + " because it already exists.";
									}
								}

								// Commit only when every row was added and no column was flagged;
								// otherwise the whole batch is rolled back.
								if (result.IsSuccess && colID.Length == 0)
								{
									result += cvType.CommitTransaction();

									// Clear and load the code violation collection.
									String sCVGroup = cvTypeColl.CodeViolationGroup;
									cvTypeColl.Clear();
									cvTypeColl.CodeViolationGroup = sCVGroup;
									cvTypeColl.Load();
                                                
									gridState.Refresh(true);
								}
								else
								{
									result += cvType.RollBackTransaction();
								}
							}               
							catch (Exception ex)
							{
								cvType.RollBackTransaction();
								OpenErrorBox(ex);
							}
						}
						else
						{
							OpenMessageBox("Could not find grid or new rows to add to grid");
						}
					}
					else
					{
						OpenMessageBox("Unable to create ICodeViolation or ICodeViolationCollection component.");
					}
				}
				catch (Exception ex)
				{
					OpenErrorBox(ex);
				}
			}
			// The message is attached to "gridId!columnId" so it shows on the failing column.
			if (colID.Length > 0)
			{
				SetValidationMessage(gridState.ID + "!" + colID, sErrorMsg);
			}
			return result;
		}

		public Result OnDeleteCVType()
		{
			Result result =  Result.Success;
			ICodeViolationCollection cvTypeColl =  (ICodeViolationCollection)CompList.GetByID(m_cvTypeCollId);
			if (cvTypeColl !=  null)
			{
				try
				{
					GridState gridState = (GridState)GetControlValueContaining("grCVTypes");
					if(gridState != null && gridState.DeletedKeys.Count > 0)
					{
						// Only the first deleted key is processed per call.
						String sKey = (String)gridState.DeletedKeys[0];

						String sCVGroup = (String) GetStateValue(m_groupInGrid);
						ICodeViolation cvType = (ICodeViolation)NewComponent(
							"Welririx.CDR.BusinessLicense.CodeViolation", CurrentUser);
						cvType.Code = sKey;
						result = cvType.Load();

						if (!result.IsNoDataFound)
						{	
							// Need to check and verify whether the cv is associated with
							// Inspection Type, Review Type or Inspection Results or Review Results.
							// If it is then don't allow the user to delete the Code Violation.
							// Inform the user to delete any references to this code violation first.
							if (!isCodeViolationInUse(sKey))
							{
								result = cvType.BeginTransaction();

								if(result.IsSuccess)
								{
									try
									{
										result = cvType.Delete();
										if (result.IsSuccess)
										{  
											cvType.CommitTransaction();
										}
										else
										{  
											cvType.RollBackTransaction();
										}
									}
									catch (Exception ex)
									{
										cvType.RollBackTransaction();
										OpenErrorBox(ex);
									}
								}
							}
							else
							{
								OpenMessageBox("Could not delete Code Violation " + sKey + ". Code Violation is in use by other records.");
							}

							// The grid is reloaded in both cases so it matches the stored rows.
							string sViewCVGroup = cvTypeColl.CodeViolationGroup;
							// Clear and load the code violation collection.
							cvTypeColl.Clear();
							cvTypeColl.CodeViolationGroup = sViewCVGroup;
							cvTypeColl.Load();

							gridState.Refresh(true);
						}
						else
						{
							OpenMessageBox("Could not load CodeViolation that is being deleted.");
						}
					}
					else
					{
						OpenMessageBox("Could not find grid or delete item from grid.");
					}
				}
				catch (Exception ex)
				{
					OpenErrorBox(ex);
				}
			}
			else
			{
				OpenMessageBox("Unable to get CodeViolationCollection.");
			}			
			return result;
		}

		/// <summary>
		/// The update for the code violation types.
		/// </summary>
		/// <param name="gridState">The grid with rows to be updated</param>
		/// <returns>Result</returns>
		public Result OnUpdateCVType(GridState gridState)
		{
			Result result =  Result.Success;

			string sColID = "";
			string sErrorMsg = "";
			if(ValidateCodeViolationValues(gridState, ref sColID, ref sErrorMsg, true))
			{
				try
				{
					ICodeViolation cvType = (ICodeViolation)NewComponent(
						"Welririx.CDR.BusinessLicense.CodeViolation", CurrentUser);
					ICodeViolationCollection cvTypeColl = (ICodeViolationCollection) CompList.GetByID(m_cvTypeCollId);
                
					if (cvType != null && cvTypeColl != null)
					{
						if (gridState != null && gridState.UpdatedRows.Count > 0)
						{
							result = cvType.BeginTransaction();
							try
							{
								if (result.IsSuccess)
								{
									String sCode, sProperty;
									foreach(GridState.GridRow row in gridState.UpdatedRows)
									{
										sCode = row.Cells["gcCode"].Value.ToString();
										cvType.Code = sCode;
										result = cvType.Load();
										// Updating requires the code to exist already; NoDataFound
										// flags the code column.
										if (result.IsSuccess && result != Result.NoDataFound)
										{
											foreach (GridState.GridCell cell in row.Cells)
											{
												sProperty = cell.Column.Bind;
												result = cvType.SetProperty(sProperty, cell.Value);
												if (result == Result.NoDataFound) 
												{   
													sColID = cell.Column.ID;
													sErrorMsg = "Property on grid - " + sProperty + " is invalid ";
													cvType.RollBackTransaction();
													break;  
												}
											}
											if (sColID.Length == 0)
											{
												result = cvType.Update();
												cvType.Clear();
											}
										}
										else
										{
											sColID = "gcCode";
											sErrorMsg = "Could not update code violation " + sCode + " because it doesn't exists.";                 
										}
									}
									// One failure rolls back every row of the batch.
									if (result.IsSuccess && sColID.Length == 0) 
									{   
										result = cvType.CommitTransaction();
									}
									else 
									{
										result = cvType.RollBackTransaction(); 
									}
                                
									// Clear resets the filter, so the group is restored before
									// reloading the grid.
									String sCVGroup = cvTypeColl.CodeViolationGroup;
									cvTypeColl.Clear();
									cvTypeColl.CodeViolationGroup = sCVGroup;
									cvTypeColl.Load();

									// set the rows to their normal color.
									gridState.Refresh(true);
								}
							}
							catch (Exception ex)
							{
								cvType.RollBackTransaction();
								OpenErrorBox(ex);
							}
						}
						else
						{
							OpenMessageBox("Could not find grid or updated rows in grid.");
						}
					}
					else
					{
						OpenMessageBox("Unable to create CodeViolation Component");
					}
				}
				catch (Exception ex)
				{
					OpenErrorBox(ex);
				}
			}
			if (sColID.Length > 0)
			{
				SetValidationMessage(gridState.ID + "!" + sColID , sErrorMsg);
			}
			return result;
		}

		/// <summary>
		/// Checks text limits on added rows, or on updated rows when IsUpdate is true: code 30,
		/// standards group, code section and description 300, book year 15 characters. Returns
		/// false with colID and sErrorMsg set when a limit is exceeded, and false for a null grid.
		/// </summary>
		private bool ValidateCodeViolationValues(GridState grid, ref String colID, ref String sErrorMsg, bool IsUpdate)
		{
			bool bReturn =  false;
			string sLength = "";
			colID = "";
			sErrorMsg = "";
			if (grid != null)
			{
				if (!IsUpdate)
				{
					foreach (GridState.GridRow row in grid.AddedRows)
					{
						String value = "";
						foreach(GridState.GridCell cell in row.Cells)
						{
							if (cell.Column.ID == "gcCode")
							{
								value = cell.Value.ToString();
								if (value.Length > 30)
								{
									colID = cell.Column.ID;
									sLength = "30";
									// Only the inner loop stops; later rows are still checked.
									break;
								}
							}
							else if (cell.Column.ID == "gcStandardsGroup" || cell.Column.ID == "gcCodeSection" || cell.Column.ID == "gcDescription")
							{
								value = cell.Value.ToString();
								if (value.Length > 300)
								{
									colID = cell.Column.ID;
									sLength = "300";
									break;
								}
							}
							else if (cell.Column.ID == "gcBookYear")
							{
								value = cell.Value.ToString();
								if (value.Length > 15)
								{   
									colID = cell.Column.ID;
									sLength = "15";
									break;  
								}
							}
						}
					}
				}
				else
				{
					foreach (GridState.GridRow row in grid.UpdatedRows)
					{
						String value = "";
						foreach(GridState.GridCell cell in row.Cells)
						{
							if (cell.Column.ID == "gcCode")
							{
								value = cell.Value.ToString();
								if (value.Length > 30)
								{
									colID = cell.Column.ID;
									sLength = "30";
									break;
								}
							}
							else if (cell.Column.ID == "gcStandardsGroup" || cell.Column.ID == "gcCodeSection" || cell.Column.ID == "gcDescription")
							{
								value = cell.Value.ToString();
								if (value.Length > 300)
								{
									colID = cell.Column.ID;
									sLength = "300";
									break;
								}
							}
							else if (cell.Column.ID == "gcBookYear")
							{
								value = cell.Value.ToString();
								if (value.Length > 15)
								{   
									colID = cell.Column.ID;
									sLength = "15";
									break;  
								}
							}
						}
					}
				}
				if (colID.Length == 0)
				{
					bReturn =  true;   
				}
				else
				{
					// E.g. a 31-character code gives "Length is greater than max 30 allowed."
					sErrorMsg = "Length is greater than max " + sLength + " allowed.";
					bReturn = false;
				}
			}
			return bReturn;
		}

		/// <summary>
		/// True when any inspection code violation or review problem references the code; also true
		/// when the lookup components cannot be created, so deletion is refused in that case.
		/// </summary>
		public bool isCodeViolationInUse(String Code)
		{
			IInspectionCodeViolationCollection inspCVColl = (IInspectionCodeViolationCollection)NewComponent("Welririx.CDR.BusinessLicense.InspectionCodeViolationCollection");
			IReviewProblemCollection ReviewProblemColl = (IReviewProblemCollection) NewComponent("Welririx.CDR.BusinessLicense.ReviewProblemCollection");
			Result result = Result.Success;
			if (inspCVColl != null && ReviewProblemColl != null)
			{
				inspCVColl.CodeViolation = Code;
				ReviewProblemColl.CodeViolation = Code;

				result = inspCVColl.Load();
				if (!result.IsNoDataFound)
				{
					return true;
				}

				result = ReviewProblemColl.Load();
				if (!result.IsNoDataFound)
				{
					return true;
				}
				return false;
			}
			else
			{
				OpenMessageBox("Unable to get InspectionCodeViolation and ReviewCodeViolation Components.");
				return true;
			}
		}

		#endregion //End of CodeViolation functions

		#region LicenseInspectionType function

		// popup for the license inspection types
		public Result LicenseInspectionTypePopup()
		{
			Result result = Result.Success;
			// Popup arguments: [0] default, [1] license type key, [2] single, [3] view only.
			Object[] objectList = new Object[4];
			objectList[0] = true;	//-default
			objectList[2] = false;	//-single
			objectList[3] = true;	//- view only property

			// need to find the application type and then pass it on to the
			// service type popup
			ILicenseType licenseType = (ILicenseType)NewComponent(
				"Welririx.CDR.BusinessLicense.LicenseType", CurrentUser);
			if (licenseType != null)
			{
				// The license type in the grid row limits the popup to that license type's
				// inspection types.
				licenseType.LicenseType = (string) GetControlValueContaining("grInspTypes!gcLicenseType");
				licenseType.Load();
				objectList[1] = licenseType.LicenseTypeKey;

				// Remembers which control opened the popup; PopupClosed writes the selection back
				// to it.
				VContext.Session[SessionPopupSource] = VContext.SourceID;

				result = CallChildApplet (
					"Welririx.CDR.BusinessLicense.LicenseInspectionTypePopupApplet",
					new EventDelegate (PopupClosed), 
					objectList);
			}
			else
			{
				OpenMessageBox("Unable to create LicenseType.");
			}
			return result;
		}

		#endregion

		#region InspectionType. Inspection Type - Code Violation

		public Result OnCreateInspectionType()
		{
			Result result = Result.Success;
			try 
			{
				IInspectionTypeCodeViolationGroup inspCVGroup = (IInspectionTypeCodeViolationGroup)NewComponent(
					"Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroup", CurrentUser);
				IInspectionTypeCodeViolationGroupCollection inspCVGroupColl = (IInspectionTypeCodeViolationGroupCollection)CompList.GetByID(m_inspCVGroupId);

				IInspectionType inspType = (IInspectionType)NewComponent(
					"Welririx.CDR.BusinessLicense.InspectionType", CurrentUser); 

				if(inspCVGroup != null && inspCVGroupColl != null && inspType != null)
				{
					GridState gridState= (GridState)GetControlValueContaining("grInspTypes");
					if(gridState != null && gridState.AddedRows.Count > 0)
					{	
						result = inspCVGroup.BeginTransaction();
						try
						{
							int nKey;
							int nLinkExists;
							String sProperty;
							foreach(GridState.GridRow row in gridState.AddedRows)
							{
								// check to see if these keys and values are valid.
								// clear the inspection type and license type
								inspType.Clear();

								// check to see if its being added through the popup.
								nKey = 0;
								// "TypeKey" is set by PopupClosed when the row was filled from the
								// popup; 0 means it was typed in.
								if (GetStateValue("TypeKey") != null)
									nKey = (int) GetStateValue("TypeKey");

								inspType.InspectionTypeKey = nKey;
								inspType.Load();

								// If the typed code or license type differs from the popup's type,
								// the key is thrown away and the type is looked up by license type
								// and code instead.
								if (inspType.Code != (string) row.Cells["gcInspectionType"].Value ||
									inspType.LicenseType.LicenseType != (string) row.Cells["gcLicenseType"].Value)
								{	// reset the nKey to 0
									nKey = 0;
									inspType.Clear();

									// if the inspection type key is different from the type key loaded
									// then load the name and load it through the license type.
									inspType.LicenseType.LicenseType = (string) row.Cells["gcLicenseType"].Value;

									result = inspType.LicenseType.Load();
									if(result.IsSuccess && !result.IsNoDataFound)
									{
										// set the license type for this because 
										// inspType.Load assumes that you are using the
										// same license type when searching for the license 
										// type, if you changed just the license in the grid
										// but did not change the license type, it will use the 
										// previous license type and search for that to load
										// the inspection type. For example, just changing the
										// license type name in the grid will result in no data 
										// found since the previous license type and the description 
										// does not exist for that.
										inspType.LicenseType = inspType.LicenseType;

										// set the code with the grid value
										inspType.Code = (string) row.Cells["gcInspectionType"].Value;
										result = inspType.Load();

										// validate the inspection type
										inspType.ValidateInspectionType();
	
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											nKey = inspType.InspectionTypeKey;
										}
									}
								}

								// A key of 0 means no matching inspection type was found.
								if (nKey != 0)
								{
									// check to see if the link primary key and the code violation associated primary keys 
									// link is already been created.
									nLinkExists = doesInspLinkExist(nKey, (String) GetStateValue(m_groupInGrid));

									// doesInspLinkExist returns 0 when this type is not yet linked
									// to the group.
									if(nLinkExists == 0)
									{
										inspCVGroup.Clear();
										inspCVGroup.InspectionType.InspectionTypeKey = nKey;
										inspCVGroup.CodeViolationGroup.Code = (String) GetStateValue(m_groupInGrid);

										// set the potential remaining properties.
										sProperty = row.Cells["gcEffDate"].Column.Bind;
										result = inspCVGroup.SetProperty(sProperty, row.Cells["gcEffDate"].Value);
										sProperty = row.Cells["gcExpDate"].Column.Bind;
										result = inspCVGroup.SetProperty(sProperty, row.Cells["gcExpDate"].Value);
										// add it to the database
										result = inspCVGroup.Add();
									}
									else
									{
										OpenMessageBox("Unable to add Inspection Type. The Inspection Type " + row.Cells["gcInspectionType"].Value + " already exists in this Code Violation Group.");
									}
								}
								else
								{
									// One unresolved row makes the whole batch roll back below.
									result = Result.NoDataFound;
									OpenMessageBox("Unable to load Inspection type " + row.Cells["gcInspectionType"].Value + " with license type " + row.Cells["gcLicenseType"].Value + ".");
									break;
								}
							}

							if (result.IsSuccess && !result.IsNoDataFound)
							{
								result =  inspCVGroup.CommitTransaction();
							}
							else
							{
								result = inspCVGroup.RollBackTransaction();
							}

							// The grid is reloaded whether the batch was committed or rolled back.
							inspCVGroupColl.Clear();
							inspCVGroupColl.CodeViolationGroup = (String) GetStateValue(m_groupInGrid);
							inspCVGroupColl.Load();

							gridState.Refresh(true);
						}
						catch (Exception ex)
						{
							inspCVGroup.RollBackTransaction();
							OpenErrorBox(ex);
						}
					}
					else
					{
						OpenMessageBox("Could not find grid or new rows added to grid.");
					}
				}
				else
				{
					OpenMessageBox("Unable to create components.");
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			// Cleared on every path so a popup key never carries over to the next add.
			ClearStateValue("TypeKey");
			return result;
		}

		/// <summary>
		/// Only the first updated row is applied; the component is found in the loaded collection
		/// by the row's gcKey.
		/// </summary>
		private Result UpdateInspectionGrid(GridState grid)
		{
			Result result = Result.Success;

			// manually need to update the component.
			if (grid.UpdatedRows.Count > 0)
			{
				IInspectionTypeCodeViolationGroup inspCVGroup = null;
				IInspectionTypeCodeViolationGroupCollection inspCVGroupColl = (IInspectionTypeCodeViolationGroupCollection)
					CompList.GetByID(m_inspCVGroupId);
				if (inspCVGroupColl != null)
				{
					foreach (IInspectionTypeCodeViolationGroup inspCVGroupReference in inspCVGroupColl)
					{
						if (inspCVGroupReference.InspectionTypeCodeViolationGroupKey == (int) grid.UpdatedRows[0].Cells["gcKey"].Value)
						{
							inspCVGroup = inspCVGroupReference;
							break;
						}
					}
				}

				if (inspCVGroup != null)
				{
					// check to see if this row is updated by the popup.
					int nKey =  1;
					// A popup key replaces the row's inspection type and is consumed here; without
					// it the row keeps its current type.
					if (GetStateValue("TypeKey") != null)
					{
						nKey = (int) GetStateValue("TypeKey");
						ClearStateValue("TypeKey");
					}
					else
					{
						nKey = inspCVGroup.InspectionType.InspectionTypeKey;
					}
					
					int nLinkExists = doesInspLinkExist(nKey, (String) GetStateValue(m_groupInGrid));
					// The update goes ahead when the type has no link to the group (0), or the
					// link found is this row's own, so an unchanged row is not rejected as its own
					// duplicate.
					if (nLinkExists < 1 || nLinkExists == inspCVGroup.InspectionTypeCodeViolationGroupKey)
					{
						// it wasnt updated by the popup therefore it is the same 
						// and do not update it.
						if (nKey != inspCVGroup.InspectionType.InspectionTypeKey)
						{
							inspCVGroup.InspectionType.InspectionTypeKey = nKey;
						}

						if (result.IsSuccess)
						{
							result = inspCVGroup.BeginTransaction();
							if (result.IsSuccess)
							{
								result = inspCVGroup.Update();
							}

							if (result.IsSuccess)
							{
								result = inspCVGroup.CommitTransaction();
							}
							else
							{
								result += inspCVGroup.RollBackTransaction();
							}
						}
						if (result.IsSuccess)
						{
							// The base update runs only after the component is saved.
							result = base.UpdateGridRows(grid);
						}
					}
					else
					{
						SetValidationMessage(grid.ID + "!gcInspectionType", "Invalid Inspection Type");
					}
				}
			}
			return result;
		}

		public Result OnDeleteInspectionType()
		{
			Result result = Result.Success; 
			try
			{
				IInspectionTypeCodeViolationGroup inspCVGroup = (IInspectionTypeCodeViolationGroup)NewComponent(
					"Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroup", CurrentUser);

				if (inspCVGroup != null)
				{
					GridState gridState= (GridState)GetControlValueContaining("grInspTypes");
					if(gridState != null && gridState.DeletedKeys.Count > 0)
					{	// assume that there are no concurrency problems to deal with
						// Only the first deleted key is handled.
						inspCVGroup.InspectionTypeCodeViolationGroupKey =  (int) gridState.DeletedKeys[0];
						result = inspCVGroup.Load();
						if (!result.IsNoDataFound)
						{
							result = inspCVGroup.BeginTransaction();
							try
							{
								result = inspCVGroup.Delete();
								if (result.IsSuccess)
								{
									inspCVGroup.CommitTransaction();
								}
								else
								{
									inspCVGroup.RollBackTransaction();
								}
							}
							catch (Exception ex)
							{
								inspCVGroup.RollBackTransaction();
								OpenErrorBox(ex);
							}
						}
						else
						{
							OpenMessageBox("Could not load component to delete.");
						}
					}
					else
					{
						OpenMessageBox("Could not find grid or row to delete.");
					}
				}
				else
				{
					OpenMessageBox("Unable to create InspectionTypeCodeViolationGroup Component");
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// Returns the key of the link between the inspection type and the group; callers treat 0
		/// as no link.
		/// </summary>
		public int doesInspLinkExist(int typeKey, string cvGroup)
		{
			IInspectionTypeCodeViolationGroup inspCvGroup = (IInspectionTypeCodeViolationGroup)NewComponent(
				"Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroup", CurrentUser);

			inspCvGroup.CodeViolationGroup.Code = cvGroup;
			inspCvGroup.CodeViolationGroup = inspCvGroup.CodeViolationGroup;
			inspCvGroup.InspectionType.InspectionTypeKey = typeKey;
			inspCvGroup.InspectionType = inspCvGroup.InspectionType;
			inspCvGroup.LoadByID();

			return inspCvGroup.InspectionTypeCodeViolationGroupKey;
		}

		#endregion //End of Inspction Type functions

		#region LicenseReviewType
		public Result LicenseReviewTypePopup()
		{
			Result result = Result.Success;
			Object[] objectList = new Object[4];
			objectList[0] = true;	//-default
			objectList[2] = false;	//-single
			objectList[3] = true;	//- view only property

			// need to find the application type and then pass it on to the
			// service type popup
			ILicenseType licenseType = (ILicenseType)NewComponent(
				"Welririx.CDR.BusinessLicense.LicenseType", CurrentUser);
			if (licenseType != null)
			{
				// The license type in the grid row limits the popup to that license type's review
				// types.
				licenseType.LicenseType = (string) GetControlValueContaining("grReviewTypes!gcLicenseType");
				licenseType.Load();
				objectList[1] = licenseType.LicenseTypeKey;

				VContext.Session[SessionPopupSource] = VContext.SourceID;

				result = CallChildApplet (
					"Welririx.CDR.BusinessLicense.LicenseReviewTypePopupApplet",
					new EventDelegate (PopupClosed), 
					objectList);
			}
			else
			{
				OpenMessageBox("Unable to create LicenseType component.");
			}
			return result;
		}

		public Result OnCreateReviewType()
		{
			Result result = Result.Success;
			try 
			{
				IReviewTypeCodeViolationGroup revCVGroup = (IReviewTypeCodeViolationGroup)NewComponent(
					"Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroup", CurrentUser);
				IReviewTypeCodeViolationGroupCollection revCVGroupColl = (IReviewTypeCodeViolationGroupCollection)CompList.GetByID(m_revCVGroupId);

				IReviewType revType = (IReviewType)NewComponent(
					"Welririx.CDR.BusinessLicense.ReviewType", CurrentUser);

				if(revCVGroup != null && revCVGroupColl != null && revType != null)
				{
					GridState gridState= (GridState)GetControlValueContaining("grReviewTypes");
					if(gridState != null && gridState.AddedRows.Count > 0)
					{	
						result = revCVGroup.BeginTransaction();
						try
						{
							int nKey, nLinkExists;
							string sProperty;
							foreach(GridState.GridRow row in gridState.AddedRows)
							{
								// check to see if these keys and values are valid.
								// clear the inspection type and license type
								revType.Clear();

								// check to see if its being added through the popup.
								nKey = 0;
								// "TypeKey" is set by PopupClosed when the row was filled from the
								// popup; 0 means it was typed in.
								if (GetStateValue("TypeKey") != null)
									nKey = (int) GetStateValue("TypeKey");

								revType.ReviewTypeKey = nKey;
								revType.Load();

								// If the typed code or license type differs from the popup's type,
								// the key is thrown away and the type is looked up by license type
								// and code instead.
								if (revType.Code != (string) row.Cells["gcReviewType"].Value ||
									revType.LicenseType.LicenseType != (string) row.Cells["gcLicenseType"].Value)
								{	// reset the nKey to 0
									nKey = 0;
									revType.Clear();

									// if the inspection type key is different from the type key loaded
									// then load the name and load it through the license type.
									revType.LicenseType.LicenseType = (string) row.Cells["gcLicenseType"].Value;

									result = revType.LicenseType.Load();
									if(result.IsSuccess && !result.IsNoDataFound)
									{
										// set the license type for this because 
										// revType.Load assumes that you are using the
										// same license type when searching for the license 
										// type, if you changed just the license in the grid
										// but did not change the license type, it will use the 
										// previous license type and search for that to load
										// the inspection type. For example, just changing the
										// license type name in the grid will result in no data 
										// found since the previous license type and the description 
										// does not exist for that.
										revType.LicenseType = revType.LicenseType;

										// set the code with the grid value
										revType.Code = (string) row.Cells["gcReviewType"].Value;
										result = revType.Load();

										// validate the review type
										revType.ValidateReviewType();
	
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											nKey = revType.ReviewTypeKey;
										}
									}
								}

								if (nKey != 0)
								{
									// check to see if the link primary key and the code violation associated primary keys 
									// link is already been created.
									nLinkExists = doesReviewLinkExist(nKey, (String) GetStateValue(m_groupInGrid));
									// doesReviewLinkExist returns 0 when this type is not yet
									// linked to the group.
									if (nLinkExists == 0)
									{
										revCVGroup.Clear();
										revCVGroup.ReviewType.ReviewTypeKey = nKey;
										revCVGroup.CodeViolationGroup.Code = (string) GetStateValue(m_groupInGrid);
										if (!revCVGroup.CodeViolationGroup.IsLoaded)
										{
											result = result + revCVGroup.CodeViolationGroup.Load();
										}

										// set the potential remaining properties.
										sProperty = row.Cells["gcEffDate"].Column.Bind;
										result = revCVGroup.SetProperty(sProperty, row.Cells["gcEffDate"].Value);
										sProperty = row.Cells["gcExpDate"].Column.Bind;
										result = revCVGroup.SetProperty(sProperty, row.Cells["gcExpDate"].Value);
										revCVGroupColl.Clear();
										revCVGroupColl.CodeViolationGroup = (string) GetStateValue(m_groupInGrid);
										revCVGroupColl.Load();
										// add it to the database
										result = revCVGroup.Add();
									}
									else
									{
										OpenMessageBox("Unable to add Review Type. The Review Type " + row.Cells["gcReviewType"].Value + " already exists in this Code Violation Group.");
									}
								}
								else
								{
									// One unresolved row makes the whole batch roll back below.
									result = Result.NoDataFound;
									OpenMessageBox("Unable to load Review type " + row.Cells["gcReviewType"].Value + " with application type " + row.Cells["gcLicenseType"].Value + ".");
									break;
								}
							}

							if (result.IsSuccess && !result.IsNoDataFound)
							{
								result =  revCVGroup.CommitTransaction();
							}
							else
							{
								result = revCVGroup.RollBackTransaction();
							}

							// The grid is reloaded whether the batch was committed or rolled back.
							revCVGroupColl.Clear();
							revCVGroupColl.CodeViolationGroup = (String) GetStateValue(m_groupInGrid);
							revCVGroupColl.Load();

							gridState.Refresh(true);
						}
						catch (Exception ex)
						{
							revCVGroup.RollBackTransaction();
							OpenErrorBox(ex);
						}
					}
					else
					{
						OpenMessageBox("Could not find grid or new rows added to grid.");
					}
				}
				else
				{
					OpenMessageBox("Unable to create components.");
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			// Cleared on every path so a popup key never carries over to the next add.
			ClearStateValue("TypeKey");
			return result; 
		}

		/// <summary>
		/// Only the first updated row is applied; the component is found in the loaded collection
		/// by the row's gcKey.
		/// </summary>
		private Result UpdateReviewGrid(GridState grid)
		{
			Result result = Result.Success;

			// manually need to update the component.
			if (grid.UpdatedRows.Count > 0)
			{
				IReviewTypeCodeViolationGroup revCVGroup = null;
				IReviewTypeCodeViolationGroupCollection revCVGroupColl = (IReviewTypeCodeViolationGroupCollection)
					CompList.GetByID(m_revCVGroupId);
				if (revCVGroupColl != null)
				{
					foreach (IReviewTypeCodeViolationGroup revCVGroupReference in revCVGroupColl)
					{
						if (revCVGroupReference.ReviewTypeCodeViolationGroupKey == (int) grid.UpdatedRows[0].Cells["gcKey"].Value)
						{
							revCVGroup = revCVGroupReference;
							break;
						}
					}
				}

				if (revCVGroup != null)
				{
					// check to see if this row is updated by the popup.
					int nKey =  1;
					// A popup key replaces the row's review type and is consumed here; without it
					// the row keeps its current type.
					if (GetStateValue("TypeKey") != null)
					{
						nKey = (int) GetStateValue("TypeKey");
						ClearStateValue("TypeKey");
					}
					else
					{
						nKey = revCVGroup.ReviewType.ReviewTypeKey;
					}

					int nLinkExists = doesReviewLinkExist(nKey, (String) GetStateValue(m_groupInGrid));
					// The update goes ahead when the type has no link to the group (0), or the
					// link found is this row's own, so an unchanged row is not rejected as its own
					// duplicate.
					if (nLinkExists < 1 || nLinkExists == revCVGroup.ReviewTypeCodeViolationGroupKey)
					{
						// it wasnt updated by the popup therefore it is the same 
						// and do not update it.
						if (nKey != revCVGroup.ReviewType.ReviewTypeKey)
						{
							revCVGroup.ReviewType.ReviewTypeKey = nKey;
						}

						if (result.IsSuccess)
						{
							result = revCVGroup.BeginTransaction();
							if (result.IsSuccess)
							{
								result = revCVGroup.Update();
							}

							if (result.IsSuccess)
							{
								result = revCVGroup.CommitTransaction();
							}
							else
							{
								result += revCVGroup.RollBackTransaction();
							}
						}
						if (result.IsSuccess)
						{
							result = base.UpdateGridRows(grid);
						}
					}
					else
					{
						SetValidationMessage(grid.ID + "!gcReviewType", "Invalid Review Type");
					}
				}
			}
			return result;
		}

		public Result OnDeleteReviewType()
		{
			Result result = Result.Success; 
			try
			{
				IReviewTypeCodeViolationGroup revCVGroup = (IReviewTypeCodeViolationGroup)NewComponent(
					"Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroup", CurrentUser);

				if (revCVGroup != null)
				{
					GridState gridState= (GridState)GetControlValueContaining("grReviewTypes");
					if(gridState != null && gridState.DeletedKeys.Count > 0)
					{	// assume that there are no concurrency problems to deal with
						// Only the first deleted key is handled.
						revCVGroup.ReviewTypeCodeViolationGroupKey =  (int) gridState.DeletedKeys[0];
						result = revCVGroup.Load();
						if (!result.IsNoDataFound)
						{
							result = revCVGroup.BeginTransaction();
							try
							{
								result = revCVGroup.Delete();
								if (result.IsSuccess)
								{
									revCVGroup.CommitTransaction();
								}
								else
								{
									revCVGroup.RollBackTransaction();
								}
							}
							catch (Exception ex)
							{
								revCVGroup.RollBackTransaction();
								OpenErrorBox(ex);
							}
						}
						else
						{
							OpenMessageBox("Could not load component to delete.");
						}
					}
					else
					{
						OpenMessageBox("Could not find grid or row to delete.");
					}
				}
				else
				{
					OpenMessageBox("Unable to create ReviewTypeCodeViolationGroup Component");
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// This method will check to see if the link between the type and the 
		/// Code violation group has been established already or not.
		/// </summary>
		/// <returns>The key of the existing link</returns>
		public int doesReviewLinkExist(int typeKey, string cvGroup)
		{
			IReviewTypeCodeViolationGroup revCVGroup = (IReviewTypeCodeViolationGroup)NewComponent(
				"Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroup", CurrentUser);

			revCVGroup.CodeViolationGroup.Code = cvGroup;
			revCVGroup.CodeViolationGroup = revCVGroup.CodeViolationGroup;
			revCVGroup.ReviewType.ReviewTypeKey = typeKey;
			revCVGroup.ReviewType = revCVGroup.ReviewType;
			revCVGroup.LoadByID();

			return revCVGroup.ReviewTypeCodeViolationGroupKey;
		}

		#endregion //end of LicenseReviewType

		#region code violation type Popup
		/// <summary>
		/// This method will load the popup for Code Violation Type.
		/// </summary>
		/// <returns>Result</returns>
		public Result LicenseCVTypePopup()
		{
			Result result = Result.Success;
			// Remembers which control opened the popup; PopupClosed writes the selected key back
			// to it.
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			result = CallChildApplet(
				"Welririx.CDR.BusinessLicense.LicenseCodeViolationTypePopupApplet", 
				new EventDelegate(PopupClosed), 
				new Object[] {true});
			return result;
		}
		#endregion //end of code violation type
	}
}
