// Klient stolu: aktualizační dotazy na Desk.aspx/Aktualizace, zobrazení hry a tah hráče.
var ZACATEK = 108; // první kámen: dost daleko od 0, aby žádný kámen nedosáhl záporné souřadnice
var TVARY = ["●", "■", "◆", "♣", "✦", "✸"];
var BARVY = ["red", "orange", "yellow", "lime", "dodgerblue", "violet"];

var pid = new URLSearchParams(location.search).get("pid");
var sid = "", aktCislo = 0, kameny = {}, hraci = {}, aktivita = false, konec = false;
var polozene = [], vymena = [], vybrany = null;
var cekam = false, kOdeslani = null, casovac = null;

window.onload = dotaz;

function dotaz() {
    clearTimeout(casovac);
    if (cekam) return;
    cekam = true;
    var odHrace = kOdeslani;
    kOdeslani = null;
    PageMethods.Aktualizace({ Pid: pid, Sid: sid, AktCislo: aktCislo, OdHrace: odHrace }, prijem,
        function (e) { zprava(e.get_message()); });
}

function prijem(d) {
    cekam = false;
    if (d.Sid) sid = d.Sid;
    aktCislo = d.AktCislo;
    d.ProHrace.Kameny.forEach(function (k) { kameny[k.Cislo] = k; });
    d.ProHrace.HraciInfo.forEach(function (h) { hraci[h.Jmeno] = h; });
    aktivita = d.ProHrace.Aktivita && !kOdeslani;
    konec = d.ProHrace.KonecHry;
    if (!aktivita) { polozene = []; vymena = []; vybrany = null; }
    kresli();
    casovac = setTimeout(dotaz, kOdeslani ? 0 : tAktualizace * 1000);
}

function zprava(text) { document.getElementById("zprava").textContent = text; }

// Kameny se souřadnicí Y (-1 zásoba, -2 vlastní ruka) seřazené podle X.
function vyber(y) {
    return Object.keys(kameny).map(function (c) { return kameny[c]; })
        .filter(function (k) { return k.Y == y; }).sort(function (a, b) { return a.X - b.X; });
}

function stul() {
    var s = {};
    for (var c in kameny) if (kameny[c].Y >= 0) s[kameny[c].X + "," + kameny[c].Y] = +c;
    return s;
}

function polozeny(c) { return polozene.some(function (p) { return p.Cislo == c; }); }

function kamen(c) { return '<span style="color:' + BARVY[Pravidla.barva(c)] + '">' + TVARY[Pravidla.tvar(c)] + "</span>"; }

function kresli() {
    var pole = stul(), xs = [], ys = [], m, x, y, html = "";
    polozene.forEach(function (p) { pole[p.X + "," + p.Y] = p.Cislo; });
    for (m in pole) { xs.push(+m.split(",")[0]); ys.push(+m.split(",")[1]); }
    if (!xs.length) { xs = [ZACATEK]; ys = [ZACATEK]; }
    for (y = Math.min.apply(null, ys) - 1; y <= Math.max.apply(null, ys) + 1; y++) {
        html += "<tr>";
        for (x = Math.min.apply(null, xs) - 1; x <= Math.max.apply(null, xs) + 1; x++)
            html += '<td class="pole' + (polozeny(pole[x + "," + y]) ? " novy" : "") + '" onclick="klikStul(' + x + "," + y + ')">' +
                (pole[x + "," + y] === undefined ? "" : kamen(pole[x + "," + y])) + "</td>";
        html += "</tr>";
    }
    document.getElementById("stul").innerHTML = html;
    document.getElementById("ruka").innerHTML = vyber(-2).filter(function (k) { return !polozeny(k.Cislo); }).map(function (k) {
        return '<button type="button" class="kamen' + (k.Cislo == vybrany ? " vybrany" : "") + (vymena.indexOf(k.Cislo) >= 0 ? " vymena" : "") +
            '" onclick="klikRuka(' + k.Cislo + ')">' + kamen(k.Cislo) + "</button>";
    }).join(" ");
    document.getElementById("zasoba").textContent = vyber(-1).length;
    document.getElementById("hraci").innerHTML = "<tr><th>Hráč</th><th>Body</th><th></th></tr>" +
        Object.keys(hraci).map(function (j) { return hraci[j]; }).sort(function (a, b) { return a.Index - b.Index; }).map(function (h) {
            return "<tr><td>" + h.Jmeno + "</td><td>" + h.Body + "</td><td>" + (h.Aktivita ? "na tahu " : "") + (h.Offline ? "offline" : "") + "</td></tr>";
        }).join("");
    var losovani = !vyber(-2).length;
    document.getElementById("btnTah").disabled = !aktivita || konec;
    document.getElementById("btnTah").textContent = losovani ? "Losovat kameny" : "Ukončit tah";
    document.getElementById("btnVymena").disabled = !aktivita || konec || losovani;
    if (konec) zprava("Konec hry, konečné pořadí je v tabulce hráčů.");
}

function klikRuka(c) {
    if (!aktivita) return;
    vybrany = vybrany == c ? null : c;
    kresli();
}

function klikStul(x, y) {
    var i = polozene.findIndex(function (p) { return p.X == x && p.Y == y; });
    if (i >= 0) polozene.splice(i, 1); // vrácení kamene do ruky
    else if (vybrany !== null && vymena.indexOf(vybrany) < 0 && stul()[x + "," + y] === undefined) {
        polozene.push({ Cislo: vybrany, X: x, Y: y });
        vybrany = null;
    }
    kresli();
}

function oznacitVymenu() {
    if (vybrany === null || polozeny(vybrany)) return;
    var i = vymena.indexOf(vybrany);
    if (i >= 0) vymena.splice(i, 1); else vymena.push(vybrany);
    vybrany = null;
    kresli();
}

// Ukončení tahu: losování o zahájení, vyložení, výměna nebo vzdání tahu.
function tah() {
    var zasoba = vyber(-1), ruka = vyber(-2), zmeny = [], body = 0;
    if (!ruka.length) {
        zmeny = zasoba.slice(0, 6).map(function (k, i) { return { Cislo: k.Cislo, X: i, Y: -2 }; });
        body = Pravidla.hodnotaLosu(zmeny.map(function (k) { return k.Cislo; }));
    } else if (polozene.length && vymena.length) {
        return zprava("V jednom tahu nelze kameny vykládat i vyměňovat.");
    } else if (polozene.length) {
        var v = Pravidla.vyhodnotitTah(stul(), polozene);
        if (v.chyba) return zprava(v.chyba);
        zmeny = polozene.slice();
        var obsazene = ruka.filter(function (k) { return !polozeny(k.Cislo); }).map(function (k) { return k.X; });
        var volne = [0, 1, 2, 3, 4, 5].filter(function (s) { return obsazene.indexOf(s) < 0; });
        zasoba.slice(0, volne.length).forEach(function (k, i) { zmeny.push({ Cislo: k.Cislo, X: volne[i], Y: -2 }); });
        body = v.body + (polozene.length == ruka.length && !zasoba.length ? 6 : 0);
    } else if (vymena.length) {
        if (vymena.length > zasoba.length) return zprava("V zásobě není dost kamenů k výměně.");
        var posledni = zasoba[zasoba.length - 1].X;
        vymena.forEach(function (c, i) { zmeny.push({ Cislo: zasoba[i].Cislo, X: kameny[c].X, Y: -2 }); });
        vymena.forEach(function (c, i) { zmeny.push({ Cislo: c, X: posledni + 1 + i, Y: -1 }); });
    }
    zmeny.forEach(function (k) { kameny[k.Cislo] = k; });
    polozene = []; vymena = []; vybrany = null; aktivita = false;
    kOdeslani = { Body: body, Kameny: zmeny };
    zprava("");
    kresli();
    dotaz();
}
