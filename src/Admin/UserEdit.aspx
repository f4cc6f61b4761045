<%@ Page Title="Edit user" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="UserEdit.aspx.cs" Inherits="TechSite.Admin.UserEdit" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Edit user</h2>
    <asp:FormView runat="server" ID="FormView1" DataSourceID="SqlDataSource1" DataKeyNames="Id">
        <ItemTemplate>
            <p>User name: <%# Eval("UserName") %></p>
            <p>Email: <%# Eval("Email") %></p>
        </ItemTemplate>
    </asp:FormView>
    <asp:SqlDataSource runat="server" ID="SqlDataSource1" ConnectionString="<%$ ConnectionStrings:DefaultConnection %>" ProviderName="System.Data.SQLite"
        SelectCommand="SELECT Id, UserName, Email FROM AspNetUsers WHERE Id = @id">
        <SelectParameters>
            <asp:QueryStringParameter Name="id" QueryStringField="id" Type="String" />
        </SelectParameters>
    </asp:SqlDataSource>
    <p><asp:Label runat="server" AssociatedControlID="NewPass">New password</asp:Label>
        <asp:TextBox runat="server" ID="NewPass" TextMode="Password" /></p>
    <p><asp:Label runat="server" AssociatedControlID="ConfirmPass">Confirm password</asp:Label>
        <asp:TextBox runat="server" ID="ConfirmPass" TextMode="Password" /></p>
    <p><asp:Button runat="server" ID="ChangePw" OnClick="ChangePw_Click" Text="Change password" /></p>
    <p><asp:Label runat="server" ID="DisplayMessage" Visible="false" /></p>
</asp:Content>
