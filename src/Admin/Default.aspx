<%@ Page Title="Admin" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="TechSite.Admin.Default" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Administration</h2>
    <ul>
        <li><a href="Brands">Brands and products</a></li>
        <li><a href="AddRegistration">Add a registration</a></li>
        <li><a href="Registrations">Registrations</a></li>
        <li><a href="UserAdministration">Users</a></li>
    </ul>
</asp:Content>
