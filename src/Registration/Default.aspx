<%@ Page Title="Register a product" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="TechSite.Registration.Default" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Register a product</h2>
    <p><asp:Label runat="server" ID="LabelFN" AssociatedControlID="FullName">Full name</asp:Label>
        <asp:TextBox runat="server" ID="FullName" /></p>
    <p><asp:Label runat="server" ID="Label1" AssociatedControlID="StreetAddress">Street address</asp:Label>
        <asp:TextBox runat="server" ID="StreetAddress" /></p>
    <p><asp:Label runat="server" ID="Label2" AssociatedControlID="City">City</asp:Label>
        <asp:TextBox runat="server" ID="City" /></p>
    <p><asp:Label runat="server" ID="Label3" AssociatedControlID="County">State / county</asp:Label>
        <asp:TextBox runat="server" ID="County" /></p>
    <p><asp:Label runat="server" ID="Label4" AssociatedControlID="PostCode">Post code</asp:Label>
        <asp:TextBox runat="server" ID="PostCode" /></p>
    <p><asp:Label runat="server" ID="Label5" AssociatedControlID="CountryCode">Country code</asp:Label>
        <asp:TextBox runat="server" ID="CountryCode" /></p>
    <p><asp:Label runat="server" ID="Label10" AssociatedControlID="EmailAddress">Email address</asp:Label>
        <asp:TextBox runat="server" ID="EmailAddress" TextMode="Email" /></p>
    <p><asp:Label runat="server" ID="Label6" AssociatedControlID="PhoneNo">Phone no.</asp:Label>
        <asp:TextBox runat="server" ID="PhoneNo" /></p>
    <p><asp:Label runat="server" ID="Label7" AssociatedControlID="CompanyName">Company name</asp:Label>
        <asp:TextBox runat="server" ID="CompanyName" /></p>
    <p><asp:Label runat="server" ID="labelBrand" AssociatedControlID="ddlBrand">Brand</asp:Label>
        <asp:DropDownList runat="server" ID="ddlBrand" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" /></p>
    <p><asp:Label runat="server" ID="labelProduct" AssociatedControlID="ddlProduct">Product</asp:Label>
        <asp:DropDownList runat="server" ID="ddlProduct" Enabled="false" AutoPostBack="true" OnSelectedIndexChanged="ddlProduct_SelectedIndexChanged" /></p>
    <p><asp:Label runat="server" ID="Label12" AssociatedControlID="SerialNo">Serial no.</asp:Label>
        <asp:TextBox runat="server" ID="SerialNo" />
        <asp:Label runat="server" ID="SerialFormatLabel" /></p>
    <p><asp:Label runat="server" ID="Label9" AssociatedControlID="DateOfPurchase">Date of purchase</asp:Label>
        <asp:TextBox runat="server" ID="DateOfPurchase" /></p>
    <p>Receipt <asp:FileUpload runat="server" ID="fileUploadReceipt" /></p>
    <p><asp:Button runat="server" ID="btnSubmit" OnClick="btnSubmit_Click" Text="Submit" /></p>
    <p style="color:red"><asp:PlaceHolder runat="server" ID="ResultText" /></p>
</asp:Content>
