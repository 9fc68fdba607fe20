<%@ Control Language="c#" Inherits="Welririx.CDR.BusinessLicense.LicenseReviewTypeGrid" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="grReviewTypes" runat="server" Bind="ReviewTypeCodeViolationGroup" DataKey="ReviewTypeCodeViolationGroupKey"
    AddRule="OnCreateReviewType" DeleteRule="OnDeleteReviewType">
  <wx:GridColumn id="gcKey" runat="server" Bind="ReviewTypeCodeViolationGroupKey" />
  <wx:GridColumn id="gcLicenseType" runat="server" Bind="ReviewType.LicenseType.LicenseType" />
  <wx:GridColumn id="gcReviewType" runat="server" Bind="ReviewType.Code" Rule="LicenseReviewTypePopup" />
  <wx:GridColumn id="gcEffDate" runat="server" Bind="EffectiveDate" />
  <wx:GridColumn id="gcExpDate" runat="server" Bind="ExpireDate" />
</wx:Grid>
