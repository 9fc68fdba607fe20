<%@ Control Language="c#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="grCVTypes" runat="server" Bind="CodeViolationTypeCollection" DataKey="Code" DeleteRule="OnDeleteCVType">
  <wx:GridColumn id="gcCode" runat="server" Bind="Code" />
  <wx:GridColumn id="gcStandardsGroup" runat="server" Bind="StandardsGroup" />
  <wx:GridColumn id="gcCodeSection" runat="server" Bind="CodeSection" />
  <wx:GridColumn id="gcDescription" runat="server" Bind="Description" />
  <wx:GridColumn id="gcBookYear" runat="server" Bind="BookYear" />
  <wx:GridColumn id="gcEffDate" runat="server" Bind="EffectiveDate" />
  <wx:GridColumn id="gcExpDate" runat="server" Bind="ExpireDate" />
</wx:Grid>
