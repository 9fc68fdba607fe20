<%@ Page Language="c#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebCvGroupCode" runat="server" Bind="CodeViolationGroup.Code" />
<wx:EditBox id="ebCvGroupDescription" runat="server" Bind="CodeViolationGroup.Description" />
<wx:EditBox id="ebCvGroupEffDate" runat="server" Bind="CodeViolationGroup.EffectiveDate" />
<wx:EditBox id="ebCvGroupExpDate" runat="server" Bind="CodeViolationGroup.ExpireDate" />
<wx:Button id="btnSave" runat="server" Text="Save" Rule="OnSaveCVGroup" />
<wx:Button id="btnCancel" runat="server" Text="Cancel" Rule="CancelModalView" />
