<%@ Control Language="C#" AutoEventWireup="true" Inherits="Garvorix.WebParts.TargetAndObjectives.TargetAndObjectivesWebPart.TargetAndObjectivesWebPartUserControl" %>
<asp:HiddenField ID="hdnActiveStatus" runat="server" />
<asp:Panel ID="pnlTrial" runat="server" Visible="false">
    <asp:Label ID="lblDaysLeft" runat="server" />
    <asp:LinkButton ID="lnkActivateMe" runat="server" Text="Activate me" CausesValidation="false" OnClick="lnlActivateMe_Click" />
</asp:Panel>
<asp:Panel ID="pnlLanding" runat="server">
    <table>
        <tr id="trTrialMsg" runat="server">
            <td>Try the Target And Objectives web part free for 30 days.</td>
            <td><asp:Button ID="btnTry" runat="server" Text="Try" CausesValidation="false" OnClick="btnTry_Click" /></td>
        </tr>
        <tr id="trTrialExpiry" runat="server" visible="false">
            <td colspan="2">Your trial period is over. Please activate the web part with your registration code.</td>
        </tr>
        <tr id="trActivationMsg" runat="server" visible="false">
            <td colspan="2"><asp:Label ID="lblActivationMessage" runat="server" /></td>
        </tr>
        <tr>
            <td>Registration code:
                <asp:TextBox ID="txtRegCode" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtRegCode"
                    ValidationGroup="Activation" ErrorMessage="Please enter your registration code." Display="Dynamic" />
            </td>
            <td><asp:Button ID="btnActivate" runat="server" Text="Activate" ValidationGroup="Activation" OnClick="BtnActivateOnClick" /></td>
        </tr>
    </table>
</asp:Panel>
<asp:Panel ID="pnlTargetAndObjectives" runat="server" Visible="false">
    <asp:Label ID="lblStyleBlock" runat="server" />
    <asp:Label ID="ErrorLabel" runat="server" ForeColor="Red" Visible="false" />
    <asp:LinkButton ID="lbtnShowObjectives" runat="server" Text="Back to objectives" CausesValidation="false" OnClick="LbtnShowObjectivesOnClick" />

    <asp:Panel ID="divCalendar" runat="server" Visible="false">
        <asp:DropDownList ID="ddlMonthPicker" runat="server" AutoPostBack="true" OnSelectedIndexChanged="SetCalendar" />
        <asp:DropDownList ID="ddlYearPicker" runat="server" AutoPostBack="true" OnSelectedIndexChanged="SetCalendar" />
        <asp:Calendar ID="calDatePicker" runat="server" OnSelectionChanged="CalDatePickerOnSelectionChanged" OnDayRender="CalDatePickerOnDayRender" />
        <asp:Button ID="btnCancelCalendar" runat="server" Text="Cancel" CausesValidation="false" OnClick="BtnCancelCalendarOnClick" />
        <asp:Label ID="lblTargetOfCalendar_ID" runat="server" Visible="false" />
        <asp:Label ID="lblDivThatCalledCalendar_ID" runat="server" Visible="false" />
    </asp:Panel>

    <asp:Panel ID="divNewObjective" runat="server" Visible="false">
        <asp:Label ID="lblNewObjTitle" runat="server" Text="Title:" AssociatedControlID="txtNewObjTitle" />
        <asp:TextBox ID="txtNewObjTitle" runat="server" />
        <asp:RequiredFieldValidator ID="rfvNewObjTitle" runat="server" ControlToValidate="txtNewObjTitle"
            ValidationGroup="NewObjective" ErrorMessage="A title is required." Display="Dynamic" /><br />
        <asp:Label ID="lblNewObjStatusNotes" runat="server" Text="Status notes:" AssociatedControlID="txtNewObjStatusNotes" />
        <asp:TextBox ID="txtNewObjStatusNotes" runat="server" TextMode="MultiLine" /><br />
        <asp:Button ID="btnSubmitNewObj" runat="server" Text="Submit" ValidationGroup="NewObjective" OnClick="BtnSubmitNewObjOnClick" />
        <asp:Button ID="btnCancelNewObj" runat="server" Text="Cancel" CausesValidation="false" OnClick="BtnCancelNewObjOnClick" />
    </asp:Panel>

    <asp:Panel ID="divGridOfObjective" runat="server">
        <asp:Label ID="lblObjectivesTitle" runat="server" Text="Objectives" Font-Bold="true" />
        <asp:DataGrid ID="dgObjectives" runat="server" AutoGenerateColumns="false" HeaderStyle-CssClass="dgHeader"
            OnEditCommand="DgObjectivesOnEditCommand" OnCancelCommand="DgObjectivesOnCancelCommand"
            OnUpdateCommand="DgObjectivesOnUpdateCommand" OnDeleteCommand="DgObjectivesOnDeleteCommand"
            OnSelectedIndexChanged="DgObjectivesOnSelect">
            <Columns>
                <asp:BoundColumn DataField="ObjectiveID" Visible="false" ReadOnly="true" />
                <asp:TemplateColumn HeaderText="Title">
                    <ItemTemplate><asp:Label ID="lblTitle" runat="server" OnDataBinding="LblTitleOnDataBinding" /></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="txtTitle" runat="server" OnDataBinding="TxtTitleOnDataBinding" /></EditItemTemplate>
                </asp:TemplateColumn>
                <asp:BoundColumn DataField="StatusNotes" HeaderText="Status Notes" />
                <asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
                <asp:ButtonColumn CommandName="Delete" Text="Delete" />
                <asp:ButtonColumn CommandName="Select" Text="Targets" />
            </Columns>
        </asp:DataGrid>
        <asp:Label ID="lblNoObjective" runat="server" Text="There is no objective yet." />
        <asp:LinkButton ID="lbtnNewObjective" runat="server" Text="New objective" CausesValidation="false" OnClick="LbtnNewObjectiveOnClick" />
    </asp:Panel>

    <asp:Panel ID="divNewTarget" runat="server" Visible="false">
        <asp:Label ID="lblNewTargetTitle" runat="server" Text="Title:" AssociatedControlID="txtNewTargetTitle" />
        <asp:TextBox ID="txtNewTargetTitle" runat="server" />
        <asp:RequiredFieldValidator ID="rfvNewTargetTitle" runat="server" ControlToValidate="txtNewTargetTitle"
            ValidationGroup="NewTarget" ErrorMessage="A title is required." Display="Dynamic" /><br />
        <asp:Label ID="lblNewTargetDeadline" runat="server" Text="Deadline:" AssociatedControlID="txtNewTargetDeadline" />
        <asp:TextBox ID="txtNewTargetDeadline" runat="server" />
        <asp:ImageButton ID="btnNewTargetDeadline" runat="server" AlternateText="Pick a date" CausesValidation="false" OnClick="BtnNewTargetDeadlineOnClick" />
        <asp:RequiredFieldValidator ID="rfvNewTargetDeadline" runat="server" ControlToValidate="txtNewTargetDeadline"
            ValidationGroup="NewTarget" ErrorMessage="A deadline is required." Display="Dynamic" /><br />
        <asp:Label ID="lblNewTargetStatus" runat="server" Text="Status:" AssociatedControlID="ddlNewTargetStatus" />
        <asp:DropDownList ID="ddlNewTargetStatus" runat="server">
            <asp:ListItem>Not Started</asp:ListItem>
            <asp:ListItem>In Progress</asp:ListItem>
            <asp:ListItem>Completed</asp:ListItem>
        </asp:DropDownList><br />
        <asp:Button ID="btnSubmitNewTarget" runat="server" Text="Submit" ValidationGroup="NewTarget" OnClick="BtnSubmitNewTargetOnClick" />
        <asp:Button ID="btnCancelNewTarget" runat="server" Text="Cancel" CausesValidation="false" OnClick="BtnCancelNewTargetOnClick" />
    </asp:Panel>

    <asp:Panel ID="divGridOfTarget" runat="server" Visible="false">
        <asp:Label ID="lblTargetsTitle" runat="server" Text="Targets" Font-Bold="true" />
        <asp:Label ID="lblTheEnteredDate" runat="server" />
        <asp:Label ID="lblTargetsRowFilter" runat="server" Visible="false" />
        <asp:DataGrid ID="dgTargets" runat="server" AutoGenerateColumns="false" HeaderStyle-CssClass="dgHeader"
            OnItemDataBound="DgTargetsOnItemDataBound" OnItemCommand="DgTargetsOnItemCommand"
            OnEditCommand="DgTargetsOnEditCommand" OnCancelCommand="DgTargetsOnCancelCommand"
            OnUpdateCommand="DgTargetsOnUpdateCommand" OnDeleteCommand="DgTargetsOnDeleteCommand">
            <Columns>
                <asp:BoundColumn DataField="TargetID" Visible="false" ReadOnly="true" />
                <asp:TemplateColumn HeaderText="Title">
                    <ItemTemplate><asp:Label ID="lblTitle" runat="server" /></ItemTemplate>
                    <EditItemTemplate><asp:TextBox ID="txtTitle" runat="server" OnDataBinding="TxtTitleOnDataBinding" /></EditItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Status">
                    <ItemTemplate><asp:Label ID="lblStatus" runat="server" /></ItemTemplate>
                    <EditItemTemplate>
                        <asp:DropDownList ID="ddlStatus" runat="server" OnDataBinding="DdlStatusOnDataBinding">
                            <asp:ListItem>Not Started</asp:ListItem>
                            <asp:ListItem>In Progress</asp:ListItem>
                            <asp:ListItem>Completed</asp:ListItem>
                        </asp:DropDownList>
                    </EditItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Deadline">
                    <ItemTemplate><asp:Label ID="lblDeadline" runat="server" /></ItemTemplate>
                    <EditItemTemplate>
                        <asp:TextBox ID="tbxEditDeadline" runat="server" OnDataBinding="TbxOnDataBinding" />
                        <asp:Button ID="btnEditDeadline" runat="server" Text="Pick a date" CommandName="btn_Click" CausesValidation="false" />
                    </EditItemTemplate>
                </asp:TemplateColumn>
                <asp:TemplateColumn HeaderText="Achievement">
                    <ItemTemplate>
                        <asp:DataGrid ID="dgAchVal" runat="server" AutoGenerateColumns="false"
                            OnItemCreated="DgAchValOnItemCreated" OnSelectedIndexChanged="DgAchValOnSelectedIndexChanged">
                            <Columns>
                                <asp:BoundColumn DataField="AchievementID" Visible="false" />
                                <asp:BoundColumn DataField="AchTargID" Visible="false" />
                                <asp:BoundColumn DataField="AchievementValue" />
                                <asp:ButtonColumn CommandName="Select" Text="Select" />
                                <asp:BoundColumn DataField="AchievementDateStamp" />
                            </Columns>
                        </asp:DataGrid>
                        <asp:LinkButton ID="lbtnAddAchVal" runat="server" Text="add" CausesValidation="false" OnClick="LbtnAddAchValOnClick" />
                        <asp:Label ID="lblForeignKeyForNewAchVal" runat="server" Visible="false" />
                    </ItemTemplate>
                </asp:TemplateColumn>
                <asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
                <asp:ButtonColumn CommandName="Delete" Text="Delete" />
            </Columns>
        </asp:DataGrid>
        <asp:Label ID="lblNoTarget" runat="server" Text="There is no target for this objective yet." />
        <asp:LinkButton ID="lbtnNewTarget" runat="server" Text="New target" CausesValidation="false" OnClick="LbtnNewTargetOnClick" />
    </asp:Panel>

    <asp:Panel ID="divNewOrEditAchVal" runat="server" Visible="false">
        <asp:Label ID="lblAchievementID" runat="server" Visible="false" />
        <asp:Label ID="lblAchTargID" runat="server" Visible="false" />
        <asp:Label ID="lblAchievementValue" runat="server" Text="Achievement (%):" AssociatedControlID="ddlAchievementValue" />
        <asp:ListBox ID="ddlAchievementValue" runat="server" Rows="5" />
        <asp:CustomValidator ID="rfvAchievementValue" runat="server" OnServerValidate="ValidateListBox"
            ValidationGroup="Achievement" ErrorMessage="Please choose a value." Display="Dynamic" /><br />
        <asp:Label ID="lblAchDateStamp" runat="server" Text="Date:" AssociatedControlID="txtAchievementDatestamp" />
        <asp:TextBox ID="txtAchievementDatestamp" runat="server" />
        <asp:ImageButton ID="btnNewAchievementDatestamp" runat="server" AlternateText="Pick a date" CausesValidation="false" OnClick="BtnNewAchievementDatestampOnClick" />
        <asp:RequiredFieldValidator ID="rfvAchievementDateStamp" runat="server" ControlToValidate="txtAchievementDatestamp"
            ValidationGroup="Achievement" ErrorMessage="A date is required." Display="Dynamic" /><br />
        <asp:Button ID="btnEditAchVal" runat="server" Text="Update" ValidationGroup="Achievement" OnClick="BtnEditAchValOnClick" />
        <asp:Button ID="btnNewAchVal" runat="server" Text="Add" ValidationGroup="Achievement" OnClick="BtnNewAchValOnClick" />
        <asp:Button ID="btnDeleteAchVal" runat="server" Text="Delete" CausesValidation="false" OnClick="BtnDeleteAchValOnClick" />
        <asp:Button ID="btnCancelAchVal" runat="server" Text="Cancel" CausesValidation="false" OnClick="BtnCancelAchValOnClick" />
    </asp:Panel>
</asp:Panel>
