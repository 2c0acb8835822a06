<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Qwirkle.Web.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Qwirkle</title>
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <h1>Qwirkle</h1>
    <p>Server spuštěn: <asp:Label ID="lblAplikace" runat="server" /><br />
       Soubor vytvořen: <asp:Label ID="lblSoubor" runat="server" /></p>
    <table>
        <tr><th>Hra</th><th>Stav</th><th></th></tr>
        <asp:Repeater ID="qgr" runat="server" OnItemCommand="qgr_ItemCommand">
            <ItemTemplate>
                <tr>
                    <td><%# Eval("Jmeno") %></td>
                    <td><%# popisStavu(Eval("Stav")) %></td>
                    <td><asp:PlaceHolder runat="server" Visible='<%# nezahajena(Eval("Stav")) %>'>
                        Jméno hráče: <asp:TextBox ID="tbJmeno" runat="server" />
                        <asp:LinkButton runat="server" CommandName="VstupHrace" CommandArgument='<%# Eval("Gid") %>' CausesValidation="false" Text="Vstoupit" />
                    </asp:PlaceHolder></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <p>Nová hra: <asp:TextBox ID="tbJmenoHry" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="tbJmenoHry" ErrorMessage="Zadejte jméno hry." />
        <asp:LinkButton ID="btnNovaHra" runat="server" OnClick="novaHra_Click" Text="Založit hru" /></p>
    </form>
</body>
</html>
