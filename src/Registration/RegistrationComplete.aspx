<%@ Page Title="Registration complete" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="RegistrationComplete.aspx.cs" Inherits="TechSite.Registration.RegistrationComplete" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Thank you</h2>
    <p>Your product registration has been received. A confirmation has been sent to your e-mail address.</p>
</asp:Content>
