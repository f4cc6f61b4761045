<%@ Page Title="Registrations" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="TechSite.Tech.Default" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Registrations</h2>
    <p><asp:Label runat="server" ID="labelBrand" AssociatedControlID="ddlBrand">Brand</asp:Label>
        <asp:DropDownList runat="server" ID="ddlBrand" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" /></p>
    <p><asp:Label runat="server" ID="labelProduct" AssociatedControlID="ddlProduct">Product</asp:Label>
        <asp:DropDownList runat="server" ID="ddlProduct" Enabled="false" AutoPostBack="true" OnSelectedIndexChanged="ddlProduct_SelectedIndexChanged" /></p>
    <p><asp:Label runat="server" ID="Label1" AssociatedControlID="txtSerialNo">Serial No</asp:Label>
        <asp:TextBox runat="server" ID="txtSerialNo" /></p>
    <p><asp:Button runat="server" ID="btnSearch" Text="Search" /></p>
    <asp:GridView runat="server" ID="GridView1" DataSourceID="RegistrationDataSource" AutoGenerateColumns="false" OnRowDataBound="GridView1_RowDataBound">
        <Columns>
            <asp:TemplateField HeaderText="Id">
                <ItemTemplate><asp:HyperLink runat="server" NavigateUrl='<%# GetLink(Eval("Id")) %>' Text='<%# Eval("Id") %>' /></ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="BrandName" HeaderText="Brand" />
            <asp:BoundField DataField="ProductName" HeaderText="Product" />
            <asp:BoundField DataField="SerialNo" HeaderText="Serial No" />
            <asp:BoundField DataField="Name" HeaderText="Name" />
            <asp:BoundField DataField="ExpirationDate" HeaderText="Expires" />
            <asp:BoundField DataField="Status" HeaderText="Status" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource runat="server" ID="RegistrationDataSource" ConnectionString="<%$ ConnectionStrings:registrationEntities %>" ProviderName="System.Data.SQLite"
        CancelSelectOnNullParameter="false"
        SelectCommand="SELECT Id, BrandName, ProductName, SerialNo, Name, date(ExpirationDate) AS ExpirationDate, Status FROM vw_RegistrationsList
            WHERE (trim(ifnull(@BrandId, '')) = '' OR BrandId = @BrandId) AND (trim(ifnull(@ProductId, '')) = '' OR ProductId = @ProductId)
            AND (ifnull(@SerialNo, '') = '' OR SerialNo LIKE '%' || @SerialNo || '%') ORDER BY Id DESC">
        <SelectParameters>
            <asp:ControlParameter Name="BrandId" ControlID="ddlBrand" PropertyName="SelectedValue" />
            <asp:ControlParameter Name="ProductId" ControlID="ddlProduct" PropertyName="SelectedValue" />
            <asp:ControlParameter Name="SerialNo" ControlID="txtSerialNo" PropertyName="Text" />
        </SelectParameters>
    </asp:SqlDataSource>
</asp:Content>
