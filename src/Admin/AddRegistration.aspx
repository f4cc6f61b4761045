<%@ Page Title="Add a registration" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="AddRegistration.aspx.cs" Inherits="TechSite.Admin.AddRegistration" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Add a registration</h2>
    <p>Name <asp:TextBox runat="server" ID="regName" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator0" ControlToValidate="regName" ErrorMessage="*" /></p>
    <p>Street address <asp:TextBox runat="server" ID="regAddress" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator1" ControlToValidate="regAddress" ErrorMessage="*" /></p>
    <p>City <asp:TextBox runat="server" ID="regCity" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator2" ControlToValidate="regCity" ErrorMessage="*" /></p>
    <p>State <asp:TextBox runat="server" ID="regState" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator3" ControlToValidate="regState" ErrorMessage="*" /></p>
    <p>Post code <asp:TextBox runat="server" ID="regPostCode" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator4" ControlToValidate="regPostCode" ErrorMessage="*" /></p>
    <p>Country code <asp:TextBox runat="server" ID="regCountry" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator5" ControlToValidate="regCountry" ErrorMessage="*" /></p>
    <p>Email address <asp:TextBox runat="server" ID="regEmail" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator6" ControlToValidate="regEmail" ErrorMessage="*" /></p>
    <p>Phone no. <asp:TextBox runat="server" ID="regPhone" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator7" ControlToValidate="regPhone" ErrorMessage="*" /></p>
    <p>Company <asp:TextBox runat="server" ID="regCompany" /></p>
    <p>Brand <asp:DropDownList runat="server" ID="ddlBrand" AutoPostBack="true" OnSelectedIndexChanged="ddlBrand_SelectedIndexChanged" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator8" ControlToValidate="ddlBrand" ErrorMessage="*" /></p>
    <p>Product <asp:DropDownList runat="server" ID="ddlProduct" AutoPostBack="true" OnSelectedIndexChanged="ddlProduct_SelectedIndexChanged" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator9" ControlToValidate="ddlProduct" ErrorMessage="*" /></p>
    <p>Serial no. <asp:TextBox runat="server" ID="regSerial" /> <asp:Label runat="server" ID="SerialFormatLabel" />
        <asp:RequiredFieldValidator runat="server" ID="RequiredFieldValidator10" ControlToValidate="regSerial" ErrorMessage="*" /></p>
    <p>Date of purchase <asp:TextBox runat="server" ID="DateOfPurchase" /></p>
    <p><asp:Button runat="server" ID="btnSubmit" OnClick="btnSubmit_Click" Text="Submit" /></p>
    <p style="color:red"><asp:PlaceHolder runat="server" ID="ResultText" /></p>
</asp:Content>
