<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Desk/Desk.aspx.cs" Inherits="Qwirkle.Web.Desk" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Qwirkle - stůl</title>
    <style>
        td.pole { width: 2em; height: 2em; border: 1px solid #ccc; text-align: center; font-size: 1.5em; background: #333; cursor: pointer; }
        button.kamen { width: 2.2em; height: 2.2em; font-size: 1.5em; background: #333; }
        .vybrany { outline: 3px solid #fff; } .vymena { opacity: .4; } .novy { background: #666 !important; }
    </style>
    <script type="text/javascript" src="Pravidla.js"></script>
    <script type="text/javascript" src="Desk.js"></script>
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
    <script type="text/javascript">var tAktualizace = <%= System.Web.Configuration.WebConfigurationManager.AppSettings["t_aktualizace"] %>;</script>
    <p><a href="Default.aspx">Zpět na seznam her</a></p>
    <table id="hraci"></table>
    <p id="zprava" style="color: red"></p>
    <p>Zásoba: <span id="zasoba"></span> kamenů</p>
    <table id="stul"></table>
    <p>Vaše kameny: <span id="ruka"></span></p>
    <p><button type="button" id="btnTah" onclick="tah()">Ukončit tah</button>
        <button type="button" id="btnVymena" onclick="oznacitVymenu()">Označit k výměně</button></p>
    </form>
</body>
</html>
