<%@ Page Title="Products" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Products.aspx.cs" Inherits="TechSite.Admin.Products" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Products</h2>
    <asp:FormView runat="server" ID="FormViewBrand" DataSourceID="BrandDataSource">
        <ItemTemplate>
            <h3><%# HttpUtility.HtmlEncode(Eval("BrandName")) %></h3>
        </ItemTemplate>
    </asp:FormView>
    <asp:ObjectDataSource runat="server" ID="BrandDataSource" TypeName="TechSite.Admin.Products" SelectMethod="GetBrand">
        <SelectParameters>
            <asp:QueryStringParameter Name="id" QueryStringField="id" Type="Int32" />
        </SelectParameters>
    </asp:ObjectDataSource>
    <p style="color:red"><asp:Literal runat="server" ID="ErrorMessage" EnableViewState="false" /></p>
    <p style="color:green"><asp:Literal runat="server" ID="SuccessMessage" EnableViewState="false" /></p>
    <p><asp:Label runat="server" AssociatedControlID="ProductName">Product name</asp:Label>
        <asp:TextBox runat="server" ID="ProductName" /></p>
    <p><asp:Label runat="server" AssociatedControlID="SortOrder">Sort order</asp:Label>
        <asp:TextBox runat="server" ID="SortOrder" /></p>
    <p><asp:Label runat="server" AssociatedControlID="MaskRegEx">Display mask</asp:Label>
        <asp:TextBox runat="server" ID="MaskRegEx" /></p>
    <p><asp:Label runat="server" AssociatedControlID="TrueRegEx">Serial mask (X letter, # digit)</asp:Label>
        <asp:TextBox runat="server" ID="TrueRegEx" /></p>
    <p><asp:Label runat="server" AssociatedControlID="ExprDays">Expiry days</asp:Label>
        <asp:TextBox runat="server" ID="ExprDays" /></p>
    <p><asp:Button runat="server" ID="AddProductButton" OnClick="AddProduct_Click" Text="Add Product" /></p>
    <asp:GridView runat="server" ID="GridView1" DataSourceID="ProductsDataSource" AutoGenerateColumns="false" DataKeyNames="Id">
        <Columns>
            <asp:BoundField HeaderText="Product" DataField="ProductName" />
            <asp:BoundField HeaderText="Sort order" DataField="SortOrder" />
            <asp:BoundField HeaderText="Display mask" DataField="MaskRegEx" />
            <asp:BoundField HeaderText="Serial mask" DataField="TrueRegEx" />
            <asp:BoundField HeaderText="Expiry days" DataField="ExpirationDays" />
            <asp:BoundField HeaderText="Enabled" DataField="Enabled" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource runat="server" ID="ProductsDataSource" ConnectionString="<%$ ConnectionStrings:registrationEntities %>" ProviderName="System.Data.SQLite"
        SelectCommand="SELECT Id, ProductName, SortOrder, MaskRegEx, TrueRegEx, ExpirationDays, Enabled FROM Products WHERE BrandId = @BrandId ORDER BY SortOrder, ProductName">
        <SelectParameters>
            <asp:QueryStringParameter Name="BrandId" QueryStringField="id" Type="Int32" />
        </SelectParameters>
    </asp:SqlDataSource>
</asp:Content>
