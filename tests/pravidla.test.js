// Pravidla klienta ze src/Qwirkle.Web/Pravidla.js, načtená jako skript stránky.
const test = require("node:test"), assert = require("node:assert"), fs = require("fs"), vm = require("vm");
const stranka = {};
vm.runInNewContext(fs.readFileSync(__dirname + "/../src/Qwirkle.Web/Pravidla.js", "utf8"), stranka);
const P = stranka.Pravidla;
const kamen = (barva, tvar) => barva * 6 + tvar;
const rada = (cisla, x, y) => cisla.map((c, i) => ({ Cislo: c, X: x + i, Y: y }));

test("řada navazující na stůl je platná, smíšená, oddělená, s mezerou nebo s dvojím kamenem ne", () => {
    const stul = { "108,108": kamen(0, 0) };
    assert.strictEqual(P.vyhodnotitTah(stul, rada([kamen(0, 1), kamen(0, 2)], 109, 108)).body, 3);
    assert.match(P.vyhodnotitTah(stul, rada([kamen(1, 1)], 109, 108)).chyba, /jednu barvu nebo jeden tvar/);
    assert.match(P.vyhodnotitTah(stul, rada([kamen(0, 1)], 110, 108)).chyba, /navazovat/);
    assert.match(P.vyhodnotitTah(stul, [{ Cislo: kamen(0, 1), X: 109, Y: 108 }, { Cislo: kamen(0, 3), X: 111, Y: 108 }]).chyba, /bez mezery/);
    assert.match(P.vyhodnotitTah(stul, [{ Cislo: kamen(0, 1), X: 109, Y: 108 }, { Cislo: kamen(0, 2), X: 108, Y: 109 }]).chyba, /bez mezery/);
    assert.match(P.vyhodnotitTah(stul, rada([kamen(0, 0) + 36], 109, 108)).chyba, /dvakrát/);
});

test("řada šesti dává dvanáct, křížová řada se počítá zvlášť, první samotný kámen jeden", () => {
    const stul = { "108,108": kamen(0, 0), "108,109": kamen(1, 0) };
    assert.strictEqual(P.vyhodnotitTah(stul, rada([1, 2, 3, 4, 5].map(t => kamen(0, t)), 109, 108)).body, 12);
    assert.strictEqual(P.vyhodnotitTah(stul, [{ Cislo: kamen(0, 1), X: 109, Y: 108 }, { Cislo: kamen(1, 1), X: 109, Y: 109 }]).body, 2 + 2 + 2);
    assert.strictEqual(P.vyhodnotitTah({}, rada([kamen(0, 0)], 108, 108)).body, 1);
});

test("hodnota losu je nejvíc kamenů jedné barvy nebo tvaru, dvojí druh jednou", () => {
    assert.strictEqual(P.hodnotaLosu([kamen(0, 0), kamen(0, 0) + 36, kamen(0, 1), kamen(1, 0), kamen(2, 0), kamen(3, 3)]), 3);
});
