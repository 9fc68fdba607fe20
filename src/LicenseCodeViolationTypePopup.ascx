<%@ Control Language="c#" Inherits="Welririx.CDR.BusinessLicense.LicenseCodeViolationTypePopup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:CheckBox id="ckEffectiveOnly" runat="server" Text="Effective only" Checked="true" />
<wx:EditBox id="ebCodeViol" runat="server" Bind="CodeViolation.Code" />
<wx:EditBox id="ebCVGroup" runat="server" Bind="CodeViolation.CodeViolationGroup.Code" />
<wx:SearchGridLayout id="cvDiv" runat="server">
  <wx:Grid id="gdSearch" runat="server" DataKey="CodeViolation.Code">
    <wx:GridColumn id="gcCodeViol" runat="server" Bind="CodeViolation.Code" />
    <wx:GridColumn id="gcCVGrp" runat="server" Bind="CodeViolation.CodeViolationGroup.Code" />
    <wx:GridColumn id="gcEffDate" runat="server" Bind="CodeViolation.EffectiveDate" />
    <wx:GridColumn id="gcExpDate" runat="server" Bind="CodeViolation.ExpireDate" />
    <wx:GridColumn id="gcDescription" runat="server" Bind="CodeViolation.Description" />
  </wx:Grid>
</wx:SearchGridLayout>
