<%@ Page Title="Forgot password" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ForgotPassword.aspx.cs" Inherits="TechSite.Account.ForgotPassword" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Forgot your password?</h2>
    <asp:PlaceHolder runat="server" ID="loginForm">
        <asp:PlaceHolder runat="server" ID="ErrorMessage" Visible="false">
            <p style="color:red"><asp:Literal runat="server" ID="FailureText" /></p>
        </asp:PlaceHolder>
        <p><asp:Label runat="server" AssociatedControlID="Email">Email</asp:Label>
            <asp:TextBox runat="server" ID="Email" TextMode="Email" /></p>
        <p><asp:Button runat="server" ID="ForgotButton" OnClick="Forgot" Text="Email link" /></p>
    </asp:PlaceHolder>
    <asp:PlaceHolder runat="server" ID="DisplayEmail" Visible="false">
        <p>Please check your email to reset your password.</p>
    </asp:PlaceHolder>
</asp:Content>
