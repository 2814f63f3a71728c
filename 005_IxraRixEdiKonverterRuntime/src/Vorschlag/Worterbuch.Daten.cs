/*
 * Builds the word and role tables that Feldbedeutung reads, in the static constructor that runs
 * before any of its static members is used. Erkenne walks Woerterbuch twice: first for a word
 * equal to the simplified column name, then, skipping the words in NurGanz, for any word contained
 * in it, longest first. Teil, Partei, Anschrift, IstGln, IstUStId and UStId read Anschriften and
 * Parteien. Feldform also reads Anschriften through Teil. The tables are assigned once here and
 * never changed afterwards.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxraRix.EdiKonverter.Runtime.Vorschlag;

public static partial class Feldbedeutung
{
    /// <summary>
    /// Assignment order matters: Woerterbuch concatenates Deutsch and Englisch, so both lists must
    /// already be set when it is built. If Woerterbuch were built first, Concat would receive a
    /// null source and throw ArgumentNullException. Any exception thrown here surfaces as a
    /// TypeInitializationException on the first use of Feldbedeutung, and every later use fails the
    /// same way.
    /// </summary>
    static Feldbedeutung()
    {
        // Every word must already be in the form Vereinfache produces: lower case, ä/ö/ü/ß spelled
        // out as ae/oe/ue/ss, and no spaces or punctuation. A word with a capital letter or an
        // umlaut could never equal or be contained in a simplified name, so it would never match.
        // For example, "LS-Nr." simplifies to "lsnr" and matches Lieferscheinnummer exactly. The
        // address words map only to the Lieferanschrift (DP) meanings, so Erkenne never returns
        // the buyer, supplier or invoicee address meanings; those are reached only through
        // Anschrift(teil, partei). Of the UStId meanings, only UStIdLieferant has words here.
        Deutsch = new[]
        {
            (Bedeutung.Belegdatum,    new[] { "belegdatum", "rechnungsdatum", "lieferscheindatum", "avisdatum", "dokumentdatum", "bestaetigungsdatum" }),
            (Bedeutung.Bestelldatum,  new[] { "bestelldatum", "auftragsdatum", "datumbestellung" }),
            (Bedeutung.Lieferdatum,   new[] { "lieferdatum", "liefertermin", "lieferzeitpunkt", "zustelldatum", "ankunftsdatum" }),
            (Bedeutung.Versanddatum,  new[] { "versanddatum", "versandtag", "abgangsdatum", "verladedatum" }),
            (Bedeutung.Belegnummer,   new[] { "belegnummer", "belegnr", "rechnungsnummer", "rechnungsnr", "avisnummer", "bestaetigungsnummer", "dokumentnummer" }),
            (Bedeutung.Lieferscheinnummer, new[] { "lieferscheinnummer", "lieferscheinnr", "lsnummer", "lsnr" }),
            (Bedeutung.Bestellnummer, new[] { "bestellnummer", "bestellnr", "auftragsnummer", "auftragsnr", "ordernummer", "ordernr", "bsnr", "bsnummer" }),
            (Bedeutung.GlnRechnungsempfaenger, new[] { "rechnungsempfaenger", "glnrechnungsempfaenger", "rechnungsadresse" }),
            (Bedeutung.GlnKaeufer,    new[] { "kaeufer", "besteller", "kunde", "kundengln", "glnbesteller", "glnkaeufer", "glnkunde", "auftraggeber" }),
            (Bedeutung.GlnLieferanschrift, new[] { "warenempfaenger", "lieferanschrift", "lieferadresse", "lieferort", "glnlieferort", "glnwarenempfaenger", "empfaenger" }),
            (Bedeutung.NameLieferanschrift, new[] { "name", "name1", "firmenname", "firma" }),
            (Bedeutung.StrasseLieferanschrift, new[] { "strasse", "str", "strassehausnummer" }),
            (Bedeutung.PlzLieferanschrift, new[] { "plz", "postleitzahl" }),
            (Bedeutung.OrtLieferanschrift, new[] { "ort", "stadt", "wohnort" }),
            (Bedeutung.LandLieferanschrift, new[] { "land", "laendercode", "landescode", "laenderkennzeichen" }),
            (Bedeutung.GlnLieferant,  new[] { "lieferant", "absender", "glnlieferant", "verkaeufer", "glnabsender" }),
            (Bedeutung.Waehrung,      new[] { "waehrung", "waehrungscode", "currency" }),
            (Bedeutung.Kopftext,      new[] { "auftragstext", "kopftext", "bestelltext", "belegtext", "rechnungstext", "hinweis" }),
            (Bedeutung.Positionsnummer, new[] { "positionsnummer", "positionsnr", "posnummer", "posnr", "position", "posi" }),
            (Bedeutung.Gtin,          new[] { "gtin", "ean", "artikelean", "eannummer", "gtinnummer" }),
            (Bedeutung.Artikelnummer, new[] { "artikelnummer", "artikelnr", "artnr", "lieferantenartikelnummer", "materialnummer", "sachnummer" }),
            (Bedeutung.Menge,         new[] { "menge", "bestellmenge", "anzahlartikel", "liefermenge", "rechnungsmenge", "versandmenge", "bestaetigtemenge" }),
            (Bedeutung.Einheit,       new[] { "einheit", "mengeneinheit", "me", "verpackungseinheit" }),
            (Bedeutung.Artikelbezeichnung, new[] { "artikelbezeichnung", "artikeltext", "bezeichnung", "artikelname", "warenbezeichnung", "beschreibung" }),
            (Bedeutung.Positionstext, new[] { "positionstext", "postext", "zusatztext", "bemerkung" }),
            (Bedeutung.Preis,         new[] { "preis", "nettopreis", "einzelpreis", "stueckpreis", "preisjeeinheit" }),
            (Bedeutung.Positionsbetrag, new[] { "positionsbetrag", "positionswert", "zeilenbetrag", "betragposition", "nettowert" }),
            (Bedeutung.Steuersatz, new[] { "steuersatz", "mwstsatz", "mwst", "ustsatz", "mehrwertsteuersatz", "steuerprozent", "prozentsatz" }),
            (Bedeutung.UStIdLieferant, new[] { "ustid", "ustidnr", "ustidnummer", "umsatzsteuerid", "umsatzsteueridnr", "vatid", "vatnummer", "uid", "uidnummer", "mwstnummer", "mwstnr" }),
            (Bedeutung.AnzahlPositionen, new[] { "anzahlposten", "anzahltposten", "anzahlpositionen", "positionszahl", "anzahlpos", "summepositionen", "posten" }),
            (Bedeutung.Warenwert,      new[] { "warenwert", "nettobetrag", "summenetto", "nettosumme", "positionssumme" }),
            (Bedeutung.Steuerbetrag,   new[] { "steuerbetrag", "mwstbetrag", "ustbetrag", "mehrwertsteuerbetrag", "steuersumme", "steuerwert", "steuer" }),
            (Bedeutung.Steuerbasis,    new[] { "basissteuerwert", "steuerbasis", "steuerpflichtigerbetrag", "bemessungsgrundlage", "steuerbasiswert" }),
            (Bedeutung.RabattProzent,  new[] { "rabatt", "rabattin", "rabattinprozent", "rabattprozent", "rabattsatz", "nachlassprozent" }),
            (Bedeutung.RabattBetrag,   new[] { "rabattbetrag", "rabattwert", "nachlass", "nachlassbetrag", "wert" }),
            (Bedeutung.ZuschlagProzent, new[] { "zuschlag", "zuschlagin", "zuschlaginprozent", "zuschlagprozent", "zuschlagsatz", "aufschlag", "aufschlagprozent" }),
            (Bedeutung.ZuschlagBetrag, new[] { "zuschlagbetrag", "zuschlagsbetrag", "zuschlagwert", "aufschlagbetrag" }),
            (Bedeutung.Lieferbedingung, new[] { "lieferbedingung", "lieferbedingungen", "lieferkondition", "incoterm", "incoterms" }),
            (Bedeutung.Rechnungsbetrag, new[] { "rechnungsbetrag", "gesamtbetrag", "bruttobetrag", "endbetrag", "rechnungssumme", "bruttosumme", "bruttowert" }),
            (Bedeutung.AnzahlPackstuecke, new[] { "anzahlpaletten", "anzahlpackstuecke", "anzahlcolli", "palettenanzahl", "anzahlnve", "anzahlsscc" }),
            (Bedeutung.SendungBrutto,  new[] { "sendungsgewichtbrutto", "bruttogewichtsendung", "sendungbrutto", "gesamtgewichtbrutto" }),
            (Bedeutung.SendungNetto,   new[] { "sendungsgewichtnetto", "nettogewichtsendung", "sendungnetto", "gesamtgewichtnetto" }),
            (Bedeutung.PackstueckNummer, new[] { "lfdnrderpalette", "lfdnrpalette", "palettennummer", "palettennr", "packstuecknummer", "packstuecknr" }),
            (Bedeutung.Sscc,          new[] { "sscc", "nve", "nummerderversandeinheit", "versandeinheitnummer" }),
            (Bedeutung.Bruttogewicht, new[] { "bruttogewicht", "brutto", "gewichtbrutto" }),
            (Bedeutung.Nettogewicht,  new[] { "nettogewicht", "netto", "gewichtnetto" }),
            (Bedeutung.Losnummer,       new[] { "losnummer", "losnr", "charge", "chargennummer", "chargennr", "batch" }),
            (Bedeutung.Mindesthaltbarkeit, new[] { "mindesthaltbarkeitsdatum", "mindesthaltbarkeit", "haltbarkeitsdatum", "haltbarkeit", "mhd" }),
        };

        // The English list has an entry for every German meaning except Waehrung, so
        // Schluesselwoerter(Waehrung, true) returns an empty list. "currency" sits in the German
        // entry instead and still matches through Woerterbuch. Some words appear in both
        // languages, such as "incoterm", "gtinnumber" and "materialnumber", but always under the
        // same meaning, so the duplicate does not change the result. As an example, "Invoice Date
        // (UTC)" simplifies to "invoicedateutc". It has no exact match, and the longest contained
        // word is "invoicedate" (11 letters), so the result is Belegdatum.
        Englisch = new[]
        {
            (Bedeutung.Belegdatum,    new[] { "documentdate", "invoicedate", "despatchdate", "deliverynotedate", "advicedate", "responsedate" }),
            (Bedeutung.Bestelldatum,  new[] { "orderdate", "purchaseorderdate", "podate" }),
            (Bedeutung.Lieferdatum,   new[] { "deliverydate", "requesteddeliverydate", "arrivaldate", "duedate" }),
            (Bedeutung.Versanddatum,  new[] { "shipdate", "shippingdate", "dispatchdate", "loadingdate" }),
            (Bedeutung.Belegnummer,   new[] { "documentnumber", "documentno", "invoicenumber", "invoiceno", "advicenumber", "responsenumber", "despatchadvicenumber" }),
            (Bedeutung.Lieferscheinnummer, new[] { "deliverynotenumber", "deliverynoteno", "packingslipnumber" }),
            (Bedeutung.Bestellnummer, new[] { "ordernumber", "orderno", "purchaseordernumber", "ponumber", "pono" }),
            (Bedeutung.GlnRechnungsempfaenger, new[] { "invoicee", "invoiceegln", "billto", "billtogln", "invoiceaddress" }),
            (Bedeutung.GlnKaeufer,    new[] { "buyer", "buyergln", "customer", "customergln", "orderedby", "soldto" }),
            (Bedeutung.GlnLieferanschrift, new[] { "shipto", "shiptogln", "deliveryparty", "deliveryaddress", "deliverypoint", "consignee", "consigneegln", "deliverylocation" }),
            (Bedeutung.NameLieferanschrift, new[] { "companyname", "company" }),
            (Bedeutung.StrasseLieferanschrift, new[] { "street", "streetaddress", "address1" }),
            (Bedeutung.PlzLieferanschrift, new[] { "zip", "zipcode", "postcode", "postalcode" }),
            (Bedeutung.OrtLieferanschrift, new[] { "city", "town" }),
            (Bedeutung.LandLieferanschrift, new[] { "country", "countrycode" }),
            (Bedeutung.GlnLieferant,  new[] { "supplier", "suppliergln", "seller", "sellergln", "vendor", "vendorgln", "sender", "sendergln" }),
            (Bedeutung.Kopftext,      new[] { "headertext", "ordertext", "documenttext", "invoicetext", "note", "notes" }),
            (Bedeutung.Positionsnummer, new[] { "linenumber", "lineno", "lineitemnumber", "itemline" }),
            (Bedeutung.Gtin,          new[] { "gtinnumber", "eancode", "barcode" }),
            (Bedeutung.Artikelnummer, new[] { "articlenumber", "articleno", "itemnumber", "itemno", "productnumber", "productcode", "sku", "supplierarticlenumber", "materialnumber" }),
            (Bedeutung.Menge,         new[] { "quantity", "qty", "orderedquantity", "orderquantity", "deliveredquantity", "invoicedquantity", "shippedquantity" }),
            (Bedeutung.Einheit,       new[] { "unit", "uom", "unitofmeasure", "measureunit" }),
            (Bedeutung.Artikelbezeichnung, new[] { "articledescription", "itemdescription", "description", "productname", "itemname", "articlename", "productdescription" }),
            (Bedeutung.Positionstext, new[] { "linetext", "itemtext", "remark", "comment" }),
            (Bedeutung.Preis,         new[] { "price", "unitprice", "netprice", "priceperunit", "itemprice" }),
            (Bedeutung.Positionsbetrag, new[] { "lineamount", "linetotal", "linevalue", "lineitemamount", "netvalue" }),
            (Bedeutung.Steuersatz, new[] { "taxrate", "vatrate", "vatpercent", "taxpercent" }),
            (Bedeutung.UStIdLieferant, new[] { "vatnumber", "vatno", "taxid", "vatregistrationnumber" }),
            (Bedeutung.AnzahlPositionen, new[] { "numberoflines", "linecount", "totallines", "numberofitems", "itemcount" }),
            (Bedeutung.Warenwert,      new[] { "goodsvalue", "netamount", "nettotal", "subtotal", "totalnet" }),
            (Bedeutung.Steuerbetrag,   new[] { "taxamount", "vatamount", "taxtotal", "totaltax", "totalvat" }),
            (Bedeutung.Steuerbasis,    new[] { "taxbase", "taxableamount", "taxbasis" }),
            (Bedeutung.RabattProzent,  new[] { "discount", "discountpercent", "discountrate", "discountpercentage" }),
            (Bedeutung.RabattBetrag,   new[] { "discountamount", "discountvalue", "allowanceamount" }),
            (Bedeutung.ZuschlagProzent, new[] { "surcharge", "surchargepercent", "surchargerate", "chargepercent" }),
            (Bedeutung.ZuschlagBetrag, new[] { "surchargeamount", "surchargevalue", "chargeamount" }),
            (Bedeutung.Lieferbedingung, new[] { "deliveryterms", "termsofdelivery", "incoterm" }),
            (Bedeutung.Rechnungsbetrag, new[] { "invoiceamount", "totalamount", "grossamount", "grandtotal", "invoicetotal", "totalgross" }),
            (Bedeutung.AnzahlPackstuecke, new[] { "numberofpallets", "palletcount", "numberofpackages", "packagecount", "numberofsscc" }),
            (Bedeutung.SendungBrutto,  new[] { "shipmentgrossweight", "totalgrossweight" }),
            (Bedeutung.SendungNetto,   new[] { "shipmentnetweight", "totalnetweight" }),
            (Bedeutung.PackstueckNummer, new[] { "palletnumber", "palletno", "packagenumber", "packageno" }),
            (Bedeutung.Sscc,          new[] { "serialshippingcontainercode" }),
            (Bedeutung.Bruttogewicht, new[] { "grossweight", "gross" }),
            (Bedeutung.Nettogewicht,  new[] { "netweight" }),
            (Bedeutung.Losnummer,       new[] { "lotnumber", "lotno", "lot", "batchnumber", "batchno" }),
            (Bedeutung.Mindesthaltbarkeit, new[] { "bestbeforedate", "bestbefore", "expirydate", "expirationdate", "bbd" }),
        };

        // German comes before English, and this order decides ties. In the exact pass, the first
        // entry with an equal word wins. In the substring pass, OrderByDescending is stable, so
        // among words of equal length the German one is tried first. Longest-first matters here:
        // "Gesamtgewicht Brutto (kg)" simplifies to "gesamtgewichtbruttokg", which contains
        // "gesamtgewichtbrutto" (19 letters, SendungBrutto) before "brutto" (6 letters,
        // Bruttogewicht). The result is therefore SendungBrutto, not Bruttogewicht.
        Woerterbuch = Deutsch.Concat(Englisch).ToArray();

        // Kurze Woerter, die als Wortteile in fremden Feldnamen vorkommen
        // (etwa "name" in "abteilungsname", "city" in "electronic"), zaehlen
        // nur als ganzer Feldname.
        NurGanz = new HashSet<string> { "name", "str", "ort", "land",
            "wert", "steuer", "uid", "unit", "note", "lot", "gross", "zip", "city", "town", "me" };

        // Anschriftenteile je Partei.
        Anschriften = new[]
        {
            (Bedeutung.NameLieferanschrift,   Adressteil.Name,   "DP"),
            (Bedeutung.StrasseLieferanschrift, Adressteil.Strasse, "DP"),
            (Bedeutung.PlzLieferanschrift,    Adressteil.Plz,    "DP"),
            (Bedeutung.OrtLieferanschrift,    Adressteil.Ort,    "DP"),
            (Bedeutung.LandLieferanschrift,   Adressteil.Land,   "DP"),
            (Bedeutung.NameKaeufer,           Adressteil.Name,   "BY"),
            (Bedeutung.StrasseKaeufer,        Adressteil.Strasse, "BY"),
            (Bedeutung.PlzKaeufer,            Adressteil.Plz,    "BY"),
            (Bedeutung.OrtKaeufer,            Adressteil.Ort,    "BY"),
            (Bedeutung.LandKaeufer,           Adressteil.Land,   "BY"),
            (Bedeutung.NameLieferant,         Adressteil.Name,   "SU"),
            (Bedeutung.StrasseLieferant,      Adressteil.Strasse, "SU"),
            (Bedeutung.PlzLieferant,          Adressteil.Plz,    "SU"),
            (Bedeutung.OrtLieferant,          Adressteil.Ort,    "SU"),
            (Bedeutung.LandLieferant,         Adressteil.Land,   "SU"),
            (Bedeutung.NameRechnungsempfaenger, Adressteil.Name, "IV"),
            (Bedeutung.StrasseRechnungsempfaenger, Adressteil.Strasse, "IV"),
            (Bedeutung.PlzRechnungsempfaenger, Adressteil.Plz,   "IV"),
            (Bedeutung.OrtRechnungsempfaenger, Adressteil.Ort,   "IV"),
            (Bedeutung.LandRechnungsempfaenger, Adressteil.Land, "IV"),
        };

        // Holds one row per party code (BY, DP, SU, IV), pairing that party's GLN meaning with its
        // UStId meaning. UStId(partei) uses First, so a code with no row here throws
        // InvalidOperationException. Partei(b) looks in Anschriften before Parteien. For example,
        // Partei(GlnLieferant) finds no address row, falls through to this table, and returns
        // "SU".
        Parteien = new[]
        {
            (Bedeutung.GlnKaeufer,        Bedeutung.UStIdKaeufer,        "BY"),
            (Bedeutung.GlnLieferanschrift, Bedeutung.UStIdLieferanschrift, "DP"),
            (Bedeutung.GlnLieferant,      Bedeutung.UStIdLieferant,      "SU"),
            (Bedeutung.GlnRechnungsempfaenger, Bedeutung.UStIdRechnungsempfaenger, "IV"),
        };
    }
}
