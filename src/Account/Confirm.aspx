<%@ Page Title="Account Confirmation" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Confirm.aspx.cs" Inherits="TechSite.Account.Confirm" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Account Confirmation</h2>
    <asp:PlaceHolder runat="server" ID="successPanel" Visible="false">
        <p>Thank you for confirming your account. Click <asp:HyperLink ID="login" runat="server" NavigateUrl="~/Account/Login">here</asp:HyperLink> to login.</p>
    </asp:PlaceHolder>
    <asp:PlaceHolder runat="server" ID="errorPanel" Visible="false">
        <p style="color:red">An error has occurred.</p>
    </asp:PlaceHolder>
</asp:Content>
