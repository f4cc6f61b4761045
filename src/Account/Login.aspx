<%@ Page Title="Log in" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="TechSite.Account.Login" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Log in</h2>
    <asp:PlaceHolder runat="server" ID="ErrorMessage" Visible="false">
        <p style="color:red"><asp:Literal runat="server" ID="FailureText" /></p>
    </asp:PlaceHolder>
    <p><asp:Label runat="server" AssociatedControlID="Email">Email</asp:Label>
        <asp:TextBox runat="server" ID="Email" TextMode="Email" /></p>
    <p><asp:Label runat="server" AssociatedControlID="Password">Password</asp:Label>
        <asp:TextBox runat="server" ID="Password" TextMode="Password" /></p>
    <p><asp:CheckBox runat="server" ID="RememberMe" /> <asp:Label runat="server" AssociatedControlID="RememberMe">Remember me?</asp:Label></p>
    <p><asp:Button runat="server" ID="LogInButton" OnClick="LogIn" Text="Log in" /></p>
    <p><asp:HyperLink runat="server" ID="ForgotPasswordHyperLink">Forgot your password?</asp:HyperLink></p>
</asp:Content>
