<%@ Page Title="Registration details" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="RegistrationDetails.aspx.cs" Inherits="TechSite.Admin.RegistrationDetails" %>

<asp:Content runat="server" ID="BodyContent" ContentPlaceHolderID="MainContent">
    <h2>Registration details</h2>
    <asp:FormView runat="server" ID="FormView1" DataSourceID="SqlDataSource1">
        <ItemTemplate>
            <p>Registration <%# Eval("Id") %>: <%# WarrantyStatus(Eval("ExpirationDate")) %></p>
            <p>Name: <%# HttpUtility.HtmlEncode(Eval("Name")) %><br />
                Address: <%# HttpUtility.HtmlEncode(Eval("Address")) %>, <%# HttpUtility.HtmlEncode(Eval("City")) %>, <%# HttpUtility.HtmlEncode(Eval("State")) %> <%# HttpUtility.HtmlEncode(Eval("PostCode")) %>, <%# HttpUtility.HtmlEncode(Eval("Country")) %><br />
                Email: <%# HttpUtility.HtmlEncode(Eval("EmailAddress")) %><br />
                Phone: <%# HttpUtility.HtmlEncode(Eval("PhoneNo")) %><br />
                Brand: <%# HttpUtility.HtmlEncode(Eval("BrandName")) %><br />
                Product: <%# HttpUtility.HtmlEncode(Eval("ProductName")) %><br />
                Serial no.: <%# HttpUtility.HtmlEncode(Eval("SerialNo")) %><br />
                Purchased: <%# HttpUtility.HtmlEncode(Eval("DatePurchased")) %><br />
                Submitted: <%# HttpUtility.HtmlEncode(Eval("DateSubmitted")) %> by <%# HttpUtility.HtmlEncode(Eval("CreatedBy")) %><br />
                Expires: <%# HttpUtility.HtmlEncode(Eval("ExpirationDate")) %></p>
        </ItemTemplate>
    </asp:FormView>
    <asp:SqlDataSource runat="server" ID="SqlDataSource1" ConnectionString="<%$ ConnectionStrings:registrationEntities %>" ProviderName="System.Data.SQLite"
        SelectCommand="SELECT r.*, p.ProductName, b.BrandName FROM Registration r JOIN Products p ON p.Id = r.ProductId JOIN Brands b ON b.Id = p.BrandId WHERE r.Id = @id">
        <SelectParameters>
            <asp:QueryStringParameter Name="id" QueryStringField="id" Type="Int32" />
        </SelectParameters>
    </asp:SqlDataSource>
    <h3>Notes</h3>
    <asp:GridView runat="server" ID="GridView1" DataSourceID="RegNotesDataSource" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField HeaderText="Date" DataField="CreatedDateTime" />
            <asp:BoundField HeaderText="User" DataField="UserId" />
            <asp:BoundField HeaderText="Note" DataField="Note" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource runat="server" ID="RegNotesDataSource" ConnectionString="<%$ ConnectionStrings:registrationEntities %>" ProviderName="System.Data.SQLite"
        SelectCommand="SELECT CreatedDateTime, UserId, Note FROM RegistrationNotes WHERE RegistrationID = @id ORDER BY Id">
        <SelectParameters>
            <asp:QueryStringParameter Name="id" QueryStringField="id" Type="Int32" />
        </SelectParameters>
    </asp:SqlDataSource>
    <p><asp:TextBox runat="server" ID="txtNote" TextMode="MultiLine" />
        <asp:Button runat="server" ID="btnSubmit" OnClick="btnSubmit_Click" Text="Add note" /></p>
    <h3>Files</h3>
    <asp:GridView runat="server" ID="GridViewFiles" DataSourceID="SqlDataSourceRegFiles" AutoGenerateColumns="false">
        <Columns>
            <asp:TemplateField HeaderText="File">
                <ItemTemplate>
                    <asp:LinkButton runat="server" ID="lnkDownload" OnClick="DownloadFile" CommandArgument='<%# Eval("Id") %>' Text='<%# HttpUtility.HtmlEncode(Eval("OriginalName")) %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:BoundField HeaderText="Type" DataField="ContentType" />
            <asp:BoundField HeaderText="Size" DataField="Size" />
            <asp:BoundField HeaderText="User" DataField="UserID" />
            <asp:BoundField HeaderText="Date" DataField="DateCreated" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource runat="server" ID="SqlDataSourceRegFiles" ConnectionString="<%$ ConnectionStrings:registrationEntities %>" ProviderName="System.Data.SQLite"
        SelectCommand="SELECT Id, OriginalName, ContentType, Size, UserID, DateCreated FROM RegistrationFiles WHERE RegistrationID = @id ORDER BY Id">
        <SelectParameters>
            <asp:QueryStringParameter Name="id" QueryStringField="id" Type="Int32" />
        </SelectParameters>
    </asp:SqlDataSource>
    <p><asp:FileUpload runat="server" ID="fileUpload" />
        <asp:Button runat="server" ID="btnSubmitFile" OnClick="btnSubmitFile_Click" Text="Upload" /></p>
    <p><asp:PlaceHolder runat="server" ID="ResultText" /></p>
</asp:Content>
