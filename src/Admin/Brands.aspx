<%@ Page Title="Brands" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Brands.aspx.cs" Inherits="TechSite.Admin.Brands" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Brands</h2>
    <p style="color:red"><asp:Literal runat="server" ID="ErrorMessage" EnableViewState="false" /></p>
    <p style="color:green"><asp:Literal runat="server" ID="SuccessMessage" EnableViewState="false" /></p>
    <p><asp:Label runat="server" AssociatedControlID="BrandName">Brand name</asp:Label>
        <asp:TextBox runat="server" ID="BrandName" /></p>
    <p><asp:Label runat="server" AssociatedControlID="SortOrder">Sort order</asp:Label>
        <asp:TextBox runat="server" ID="SortOrder" /></p>
    <p><asp:Button runat="server" ID="AddBrandButton" OnClick="AddBrand_Click" Text="Add Brand" /></p>
    <asp:GridView runat="server" ID="GridView1" DataSourceID="BrandDataSource" AutoGenerateColumns="false" DataKeyNames="Id">
        <Columns>
            <asp:HyperLinkField HeaderText="Brand" DataTextField="BrandName" DataNavigateUrlFields="Id" DataNavigateUrlFormatString="Products?id={0}" />
            <asp:BoundField HeaderText="Sort order" DataField="SortOrder" />
            <asp:BoundField HeaderText="Enabled" DataField="Enabled" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource runat="server" ID="BrandDataSource" ConnectionString="<%$ ConnectionStrings:registrationEntities %>" ProviderName="System.Data.SQLite"
        SelectCommand="SELECT Id, BrandName, SortOrder, Enabled FROM Brands ORDER BY SortOrder, BrandName" />
</asp:Content>
