<%@ Page Title="Registrations" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Registrations.aspx.cs" Inherits="TechSite.Admin.Registrations" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Registrations</h2>
    <p><asp:Label runat="server" ID="labelBrand" AssociatedControlID="ddlBrand">Brand</asp:Label>
        <asp:DropDownList runat="server" ID="ddlBrand" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" />
        <asp:Label runat="server" ID="labelProduct" AssociatedControlID="ddlProduct">Product</asp:Label>
        <asp:DropDownList runat="server" ID="ddlProduct" OnSelectedIndexChanged="ddlProduct_SelectedIndexChanged" />
        <asp:Label runat="server" ID="Label1" AssociatedControlID="txtSerialNo">Serial no.</asp:Label>
        <asp:TextBox runat="server" ID="txtSerialNo" />
        <asp:Label runat="server" ID="NameSearchLabel" AssociatedControlID="txtSearchName">Name</asp:Label>
        <asp:TextBox runat="server" ID="txtSearchName" />
        <asp:Button runat="server" ID="btnSearch" Text="Search" /></p>
    <asp:GridView runat="server" ID="GridView1" DataSourceID="RegistrationDataSource" AutoGenerateColumns="false" OnRowDataBound="GridView1_RowDataBound">
        <Columns>
            <asp:HyperLinkField HeaderText="Id" DataTextField="Id" DataNavigateUrlFields="Id" DataNavigateUrlFormatString="RegistrationDetails?id={0}" />
            <asp:BoundField HeaderText="Brand" DataField="BrandName" />
            <asp:BoundField HeaderText="Product" DataField="ProductName" />
            <asp:BoundField HeaderText="Serial no." DataField="SerialNo" />
            <asp:BoundField HeaderText="Name" DataField="Name" />
            <asp:BoundField HeaderText="Email" DataField="EmailAddress" />
            <asp:BoundField HeaderText="Phone" DataField="PhoneNo" />
            <asp:BoundField HeaderText="Purchased" DataField="DatePurchased" />
            <asp:BoundField HeaderText="Expires" DataField="ExpirationDate" />
            <asp:BoundField HeaderText="Status" DataField="Status" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource runat="server" ID="RegistrationDataSource" ConnectionString="<%$ ConnectionStrings:registrationEntities %>" ProviderName="System.Data.SQLite"
        SelectCommand="SELECT Id, BrandName, ProductName, SerialNo, Name, EmailAddress, PhoneNo, DatePurchased, ExpirationDate, Status FROM vw_RegistrationsList
            WHERE BrandId LIKE @BrandId AND ProductId LIKE @ProductId AND IFNULL(SerialNo, '') LIKE '%' || @SerialNo || '%' AND IFNULL(Name, '') LIKE '%' || @Name || '%'
            ORDER BY Id DESC">
        <SelectParameters>
            <asp:ControlParameter Name="BrandId" ControlID="ddlBrand" PropertyName="SelectedValue" />
            <asp:ControlParameter Name="ProductId" ControlID="ddlProduct" PropertyName="SelectedValue" />
            <asp:ControlParameter Name="SerialNo" ControlID="txtSerialNo" PropertyName="Text" ConvertEmptyStringToNull="false" />
            <asp:ControlParameter Name="Name" ControlID="txtSearchName" PropertyName="Text" ConvertEmptyStringToNull="false" />
        </SelectParameters>
    </asp:SqlDataSource>
</asp:Content>
