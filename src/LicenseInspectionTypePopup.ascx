<%@ Control Language="c#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebCode" runat="server" Bind="InspectionType.Code" />
<wx:Grid id="gdSearch" runat="server" DataKey="InspectionType.InspectionTypeKey">
  <wx:GridColumn id="gcInspectionType" runat="server" Bind="InspectionType.Code" />
  <wx:GridColumn id="gcDescription" runat="server" Bind="InspectionType.Description" />
  <wx:GridColumn id="gcKey" runat="server" Bind="InspectionType.InspectionTypeKey" />
</wx:Grid>
