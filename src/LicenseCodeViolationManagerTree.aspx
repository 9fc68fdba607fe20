<%@ Page Language="c#" Inherits="Welririx.CDR.BusinessLicense.LicenseCodeViolationManagerTree" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:NavigationBar id="nvCVTree" runat="server">
  <wx:MenuCommand id="mcCreateCVGroup" runat="server" Text="Create Code Violation Group" Rule="OnCreateCVGroup" />
</wx:NavigationBar>
<wx:GroupBox id="LeftGroup" runat="server">
  <wx:Tree id="trCodeViolationTree" runat="server" ExpandRule="MakeTree" SelectRule="LoadGrid">
    <wx:TreeNodeWeb id="Root" runat="server" Text="Code Violation Groups" />
  </wx:Tree>
</wx:GroupBox>
<wx:Splitter id="Splitter1" runat="server" />
<wx:GroupBox id="RightGroup" runat="server">
  <wx:UserControlContainer id="uccCodeViolation" runat="server" />
</wx:GroupBox>
