<%@ Control Language="c#" Inherits="Welririx.CDR.BusinessLicense.LicenseInspectionTypeGrid" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="grInspTypes" runat="server" Bind="InspectionTypeCodeViolationGroup" DataKey="InspectionTypeCodeViolationGroupKey"
    AddRule="OnCreateInspectionType" DeleteRule="OnDeleteInspectionType">
  <wx:GridColumn id="gcKey" runat="server" Bind="InspectionTypeCodeViolationGroupKey" />
  <wx:GridColumn id="gcLicenseType" runat="server" Bind="InspectionType.LicenseType.LicenseType" />
  <wx:GridColumn id="gcInspectionType" runat="server" Bind="InspectionType.Code" Rule="LicenseInspectionTypePopup" />
  <wx:GridColumn id="gcEffDate" runat="server" Bind="EffectiveDate" />
  <wx:GridColumn id="gcExpDate" runat="server" Bind="ExpireDate" />
</wx:Grid>
