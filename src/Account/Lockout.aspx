<%@ Page Title="Locked out" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Lockout.aspx.cs" Inherits="TechSite.Account.Lockout" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Locked out.</h2>
    <p>This account has been locked out, please try again later.</p>
</asp:Content>
