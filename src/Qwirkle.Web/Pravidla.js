// Pravidla hry Qwirkle pro klienta: tvary, barvy, hodnota losu, kontrola tahu a body.
var Pravidla = {
    tvar: function (c) { return c % 6; },
    barva: function (c) { return Math.floor(c / 6) % 6; },

    // Nejvíce kamenů shodné barvy nebo tvaru, dvakrát držený druh se počítá jednou.
    hodnotaLosu: function (cisla) {
        var druhy = {}, pocty = {}, max = 0;
        cisla.forEach(function (c) {
            if (druhy[c % 36]) return;
            druhy[c % 36] = true;
            ["b" + Pravidla.barva(c), "t" + Pravidla.tvar(c)].forEach(function (k) {
                pocty[k] = (pocty[k] || 0) + 1;
                max = Math.max(max, pocty[k]);
            });
        });
        return max;
    },

    // Pole souvislé řady kamenů přes pole [x, y] ve směru s.
    rada: function (pole, x, y, s) {
        while (pole[(x - s[0]) + "," + (y - s[1])] !== undefined) { x -= s[0]; y -= s[1]; }
        var rada = [];
        for (; pole[x + "," + y] !== undefined; x += s[0], y += s[1])
            rada.push(x + "," + y);
        return rada;
    },

    // stul: { "x,y": cislo } vyložených kamenů, polozene: [{ Cislo, X, Y }] kameny tahu.
    // Vrací { chyba: text } nebo { body: body za řady tahu }.
    vyhodnotitTah: function (stul, polozene) {
        var pole = {}, rady = {}, m, body = 0, pripojeno = false;
        for (m in stul) pole[m] = stul[m];
        polozene.forEach(function (p) { pole[p.X + "," + p.Y] = p.Cislo; });

        var smer = polozene.every(function (p) { return p.Y == polozene[0].Y; }) ? [1, 0] :
            polozene.every(function (p) { return p.X == polozene[0].X; }) ? [0, 1] : null;
        var hlavni = smer && Pravidla.rada(pole, polozene[0].X, polozene[0].Y, smer);
        if (!hlavni || !polozene.every(function (p) { return hlavni.indexOf(p.X + "," + p.Y) >= 0; }))
            return { chyba: "Kameny musí ležet v jedné řadě bez mezery." };

        polozene.forEach(function (p) {
            [[1, 0], [0, 1]].forEach(function (s) {
                var rada = Pravidla.rada(pole, p.X, p.Y, s);
                rady[rada[0] + "/" + s] = rada;
            });
        });
        for (var r in rady) {
            var druhy = {}, barvy = {}, tvary = {};
            rady[r].forEach(function (m) {
                druhy[pole[m] % 36] = barvy[Pravidla.barva(pole[m])] = tvary[Pravidla.tvar(pole[m])] = true;
                if (stul[m] !== undefined) pripojeno = true;
            });
            if (Object.keys(druhy).length < rady[r].length)
                return { chyba: "Stejný kámen nesmí být v řadě dvakrát." };
            if (Object.keys(barvy).length > 1 && Object.keys(tvary).length > 1)
                return { chyba: "Řada musí mít jednu barvu nebo jeden tvar." };
            if (rady[r].length > 1)
                body += rady[r].length == 6 ? 12 : rady[r].length;
        }
        if (!pripojeno && Object.keys(stul).length > 0)
            return { chyba: "Kameny musí navazovat na kameny na stole." };
        return { body: Math.max(body, 1) };
    }
};
