<%@ Control Language="c#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebCode" runat="server" Bind="ReviewType.Code" />
<wx:Grid id="gdSearch" runat="server" DataKey="ReviewType.ReviewTypeKey">
  <wx:GridColumn id="gcReviewType" runat="server" Bind="ReviewType.Code" />
  <wx:GridColumn id="gcDescription" runat="server" Bind="ReviewType.Description" />
  <wx:GridColumn id="gcKey" runat="server" Bind="ReviewType.ReviewTypeKey" />
</wx:Grid>
