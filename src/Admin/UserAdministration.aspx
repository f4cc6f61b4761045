<%@ Page Title="Users" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="UserAdministration.aspx.cs" Inherits="TechSite.Admin.UserAdministration" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Users</h2>
    <p>
        <asp:Label runat="server" ID="LabelFN" AssociatedControlID="fSearchName" Text="Name" />
        <asp:TextBox runat="server" ID="fSearchName" />
        <asp:Label runat="server" ID="Label3" AssociatedControlID="ddlRoles" Text="Role" />
        <asp:DropDownList runat="server" ID="ddlRoles" DataSourceID="ProductListDataSource" DataTextField="Name" DataValueField="Name" AppendDataBoundItems="true">
            <asp:ListItem Text="(all)" Value="" />
        </asp:DropDownList>
        <asp:SqlDataSource runat="server" ID="ProductListDataSource" ConnectionString="<%$ ConnectionStrings:DefaultConnection %>" ProviderName="System.Data.SQLite"
            SelectCommand="SELECT Name FROM AspNetRoles ORDER BY Name" />
        <asp:Button runat="server" ID="btnSearch" Text="Search" />
    </p>
    <asp:GridView runat="server" ID="GridView1" DataSourceID="UserDataSource" AutoGenerateColumns="false" DataKeyNames="Id">
        <Columns>
            <asp:BoundField DataField="UserName" HeaderText="User name" />
            <asp:BoundField DataField="Email" HeaderText="Email" />
            <asp:TemplateField HeaderText="Roles">
                <ItemTemplate>
                    <asp:HiddenField runat="server" ID="Id" Value='<%# Eval("Id") %>' />
                    <asp:Button runat="server" ID="btnAdmin" Text='<%# GetCaption(Eval("Id"), "Admin") %>' OnClick="btnAdminClick" />
                    <asp:Button runat="server" ID="btnTech" Text='<%# GetCaption(Eval("Id"), "Tech") %>' OnClick="btnTechClick" />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:HyperLink runat="server" NavigateUrl='<%# "UserEdit?id=" + Eval("Id") %>' Text="Edit" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource runat="server" ID="UserDataSource" ConnectionString="<%$ ConnectionStrings:DefaultConnection %>" ProviderName="System.Data.SQLite"
        SelectCommand="SELECT u.Id, u.UserName, u.Email FROM AspNetUsers u
            WHERE (@Name = '' OR u.UserName LIKE '%' || @Name || '%' OR u.Email LIKE '%' || @Name || '%')
            AND (@Role = '' OR EXISTS (SELECT 1 FROM AspNetUserRoles ur JOIN AspNetRoles r ON r.Id = ur.RoleId WHERE ur.UserId = u.Id AND r.Name = @Role))
            ORDER BY u.UserName">
        <SelectParameters>
            <asp:ControlParameter Name="Name" ControlID="fSearchName" PropertyName="Text" Type="String" ConvertEmptyStringToNull="false" />
            <asp:ControlParameter Name="Role" ControlID="ddlRoles" PropertyName="SelectedValue" Type="String" ConvertEmptyStringToNull="false" />
        </SelectParameters>
    </asp:SqlDataSource>
</asp:Content>
