<%@ Page Title="Registration" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="RegistrationDetails.aspx.cs" Inherits="TechSite.Tech.RegistrationDetails" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Registration</h2>
    <asp:FormView runat="server" ID="FormView1" DataSourceID="RegistrationSource">
        <ItemTemplate>
            <p>Registration <%# Eval("Id") %>: <%# WarrantyStatus(Eval("ExpirationDate")) %></p>
            <p>Brand: <%# HttpUtility.HtmlEncode(Eval("BrandName")) %><br />
                Product: <%# HttpUtility.HtmlEncode(Eval("ProductName")) %><br />
                Serial No: <%# HttpUtility.HtmlEncode(Eval("SerialNo")) %><br />
                Purchased: <%# Eval("DatePurchased", "{0:d}") %><br />
                Submitted: <%# Eval("DateSubmitted", "{0:d}") %><br />
                Expires: <%# Eval("ExpirationDate", "{0:d}") %></p>
            <p>Name: <%# HttpUtility.HtmlEncode(Eval("Name")) %><br />
                Email: <%# HttpUtility.HtmlEncode(Eval("EmailAddress")) %><br />
                Phone: <%# HttpUtility.HtmlEncode(Eval("PhoneNo")) %><br />
                Address: <%# HttpUtility.HtmlEncode(Eval("Address")) %>, <%# HttpUtility.HtmlEncode(Eval("City")) %>, <%# HttpUtility.HtmlEncode(Eval("State")) %> <%# HttpUtility.HtmlEncode(Eval("PostCode")) %>, <%# HttpUtility.HtmlEncode(Eval("Country")) %></p>
        </ItemTemplate>
        <EmptyDataTemplate><p>No registration found.</p></EmptyDataTemplate>
    </asp:FormView>
    <asp:ObjectDataSource runat="server" ID="RegistrationSource" TypeName="TechSite.Tech.RegistrationDetails" SelectMethod="GetRegistration">
        <SelectParameters>
            <asp:QueryStringParameter Name="id" QueryStringField="id" Type="Int32" />
        </SelectParameters>
    </asp:ObjectDataSource>
    <h3>Notes</h3>
    <p><asp:TextBox runat="server" ID="txtNote" TextMode="MultiLine" />
        <asp:Button runat="server" ID="btnSubmit" Text="Add note" OnClick="btnSubmit_Click" /></p>
    <asp:GridView runat="server" ID="GridView1" DataSourceID="RegNotesDataSource" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="CreatedDateTime" HeaderText="Date" />
            <asp:BoundField DataField="UserId" HeaderText="User" />
            <asp:BoundField DataField="Note" HeaderText="Note" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource runat="server" ID="RegNotesDataSource" ConnectionString="<%$ ConnectionStrings:registrationEntities %>" ProviderName="System.Data.SQLite"
        SelectCommand="SELECT CreatedDateTime, UserId, Note FROM RegistrationNotes WHERE RegistrationID = @id ORDER BY Id">
        <SelectParameters>
            <asp:QueryStringParameter Name="id" QueryStringField="id" Type="Int32" />
        </SelectParameters>
    </asp:SqlDataSource>
</asp:Content>
