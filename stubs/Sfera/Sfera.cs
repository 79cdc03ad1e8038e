// A stand-in for the GT host program's COM objects ("Sfera"), for runs and tests only: plain managed classes that
// implement the host interfaces the connector (003, namespace ZenleZa) calls, only the members it calls. The
// connector creates the application object by its ProgId "InsERT.GT" through Interaction.CreateObject, which on Mono
// finds this class among the assemblies in the connector's folder. Signing in checks the operator and password
// against pd_Uzytkownik; saving a customer or a document writes it into the ERP's tables (kh__Kontrahent, adr__Ewid,
// tel__Ewid, dok__Dokument, dok_Pozycja) through the SQL Server stand-in, ids from ins_ident, numbers per year.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices;
using ZenleZa;

namespace Sfera
{
    /// <summary>
    /// GT.Uruchom signs in to SQL Server with Windows or SQL credentials and returns an App
    /// wrapping a Db, which opens a new connection for each call. Customer and order objects handed
    /// out by App's managers only collect values until Zapisz checks them and runs all of their
    /// writes in one transaction. Saving a customer deletes its main address, delivery address and
    /// phones and writes them again. A loaded order gets only its header updated, and an order that
    /// another document references can't be saved. For example, a line of 2 at 100.00 gross, 123.00
    /// before discount, 23% VAT gives discount 18.70%, gross 200.00, net 162.60.
    /// </summary>
    [ProgId("InsERT.GT")]
    public class GT : _GT
    {
        public ProduktEnum Produkt { get; set; }
        public string Serwer { get; set; }
        public string Baza { get; set; }
        public string Uzytkownik { get; set; }
        public string UzytkownikHaslo { get; set; }
        public string Operator { get; set; }
        public string OperatorHaslo { get; set; }
        public AutentykacjaEnum Autentykacja { get; set; }

        public Aplikacja Uruchom(int TypDopasowania = 0, int TypUruchomienia = 0)
        {
            var cs = new SqlConnectionStringBuilder { DataSource = Serwer, InitialCatalog = Baza };
            if (Autentykacja == AutentykacjaEnum.gtaAutentykacjaWindows) cs.IntegratedSecurity = true;
            else { cs.UserID = Uzytkownik; cs.Password = UzytkownikHaslo; }
            var db = new Db(cs.ToString());
            var password = db.Scalar("SELECT uz_Haslo FROM pd_Uzytkownik WHERE uz_Identyfikator = @p0", Operator);
            if (password == null || (string)password != (OperatorHaslo ?? ""))
                throw new COMException("Nieprawidłowa nazwa operatora lub hasło.", unchecked((int)0x80040E4D));
            return new App(db);
        }
    }

    // Parameterised SQL on one connection per call (or the given transaction); parameters @p0, @p1, ….
    internal class Db
    {
        public readonly string ConnectionString;
        public Db(string connectionString) { ConnectionString = connectionString; }

        public object Scalar(string sql, params object[] args) { return Run(null, sql, args, c => c.ExecuteScalar()); }
        public List<object[]> Rows(string sql, params object[] args)
        {
            return Run(null, sql, args, c =>
            {
                var rows = new List<object[]>();
                using (var r = c.ExecuteReader())
                    while (r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); rows.Add(row.Select(v => v is DBNull ? null : v).ToArray()); }
                return rows;
            });
        }
        public void InTransaction(Action<SqlTransaction> work)
        {
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();
                var tr = con.BeginTransaction();
                work(tr);
                tr.Commit();
            }
        }
        public static object Exec(SqlTransaction tr, string sql, params object[] args) { return RunIn(tr, sql, args, c => c.ExecuteScalar()); }
        // The counter in ins_ident holds the id the next row takes.
        public static int NextId(SqlTransaction tr, string table)
        {
            Exec(tr, "UPDATE ins_ident SET ido_wartosc = ido_wartosc + 1 WHERE ido_nazwa = @p0", table);
            return Convert.ToInt32(Exec(tr, "SELECT ido_wartosc - 1 FROM ins_ident WHERE ido_nazwa = @p0", table));
        }

        private T Run<T>(SqlTransaction tr, string sql, object[] args, Func<SqlCommand, T> run)
        {
            if (tr != null) return RunIn(tr, sql, args, run);
            using (var con = new SqlConnection(ConnectionString))
            {
                con.Open();
                using (var cmd = Command(con, null, sql, args)) return run(cmd);
            }
        }
        private static T RunIn<T>(SqlTransaction tr, string sql, object[] args, Func<SqlCommand, T> run)
        {
            using (var cmd = Command(tr.Connection, tr, sql, args)) return run(cmd);
        }
        private static SqlCommand Command(SqlConnection con, SqlTransaction tr, string sql, object[] args)
        {
            var cmd = new SqlCommand(sql, con, tr);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, Value(args[i]));
            return cmd;
        }
        // Host values arrive as VARIANTs: empty and dictionary "none" values are NULL, enums their numbers.
        private static object Value(object v)
        {
            if (v == null || v is SlownikEnum) return DBNull.Value;
            if (v is Enum) return Convert.ToInt32(v);
            return v;
        }
    }

    internal class App : Aplikacja
    {
        internal readonly Db Db;
        public App(Db db) { Db = db; }
        public object MagazynId { get; set; }
        public SuDokumentyManager SuDokumentyManager { get { return new Dokumenty(this); } }
        public KontrahenciManager KontrahenciManager { get { return new Kontrahenci(Db); } }
        public void Zakoncz() { }
    }

    internal class Kontrahenci : KontrahenciManager
    {
        private readonly Db _db;
        public Kontrahenci(Db db) { _db = db; }
        public Kontrahent DodajKontrahenta() { return new Kh(_db, false); }
        public KontrahentJednorazowy DodajKontrahentaJednorazowego() { return new Kh(_db, true); }
        public object Wczytaj(object Id) { return Kh.Load(_db, Convert.ToInt32(Id)); }
    }

    internal class Kh : Kontrahent, KontrahentJednorazowy
    {
        private const int AdrGlowny = 1, AdrDostawy = 11;
        private readonly Db _db;
        private readonly bool _jednorazowy;
        private int _id;

        public Kh(Db db, bool jednorazowy) { _db = db; _jednorazowy = jednorazowy; Telefony = new Telefony(); }

        public object Identyfikator { get { return _id; } }
        public object Symbol { get; set; }
        public object Typ { get; set; }
        public object Nazwa { get; set; }
        public object NazwaPelna { get; set; }
        public object Ulica { get; set; }
        public object NrDomu { get; set; }
        public object NrLokalu { get; set; }
        public object KodPocztowy { get; set; }
        public object Miejscowosc { get; set; }
        public object Wojewodztwo { get; set; }
        public object Panstwo { get; set; }
        public object NIP { get; set; }
        public object Email { get; set; }
        public object CentrumKart { get; set; }
        public object CentrumRat { get; set; }
        public KhTelefony Telefony { get; private set; }
        public object CrmZgodaOsobowe { get; set; }
        public object Uwagi { get; set; }
        public bool Osoba { get; set; }
        public string OsobaImie { get; set; }
        public string OsobaNazwisko { get; set; }
        public object AdresDostawy { get; set; }
        public object AdrDostNazwa { get; set; }
        public object AdrDostUlica { get; set; }
        public object AdrDostNrDomu { get; set; }
        public object AdrDostNrLokalu { get; set; }
        public object AdrDostKodPocztowy { get; set; }
        public object AdrDostMiejscowosc { get; set; }
        public object AdrDostWojewodztwo { get; set; }
        public object AdrDostPanstwo { get; set; }
        public bool PowielNIPBezUI { get; set; }
        public bool PowielPESELBezUI { get; set; }
        public object ZgodaNewsletterTorrorex { get; set; }

        public static Kh Load(Db db, int id)
        {
            var k = db.Rows("SELECT kh_Symbol, kh_EMail, kh_Osoba, kh_Imie, kh_Nazwisko, kh_Typ, kh_Uwagi, kh_CentrumKart, kh_CentrumRat, " +
                "kh_CrmZgodaOsobowe, kh_ZgodaNewsletterTorrorex, kh_Jednorazowy FROM kh__Kontrahent WHERE kh_Id = @p0", id).FirstOrDefault();
            if (k == null) throw new COMException("Nie znaleziono kontrahenta o identyfikatorze " + id + ".", unchecked((int)0x80040E14));
            var kh = new Kh(db, Equals(k[11], true)) { _id = id, Symbol = k[0], Email = k[1], Osoba = Equals(k[2], true), OsobaImie = (string)k[3],
                OsobaNazwisko = (string)k[4], Typ = k[5], Uwagi = k[6], CentrumKart = k[7], CentrumRat = k[8], CrmZgodaOsobowe = k[9], ZgodaNewsletterTorrorex = k[10] };
            foreach (var a in db.Rows("SELECT adr_TypAdresu, adr_Nazwa, adr_NazwaPelna, adr_Ulica, adr_NrDomu, adr_NrLokalu, adr_Kod, adr_Miejscowosc, " +
                "adr_IdWojewodztwo, adr_IdPanstwo, adr_NIP FROM adr__Ewid WHERE adr_IdObiektu = @p0 AND adr_TypAdresu IN (@p1, @p2)", id, AdrGlowny, AdrDostawy))
            {
                if (Convert.ToInt32(a[0]) == AdrGlowny)
                {
                    kh.Nazwa = a[1]; kh.NazwaPelna = a[2]; kh.Ulica = a[3]; kh.NrDomu = a[4]; kh.NrLokalu = a[5]; kh.KodPocztowy = a[6];
                    kh.Miejscowosc = a[7]; kh.Wojewodztwo = a[8]; kh.Panstwo = a[9]; kh.NIP = a[10];
                }
                else
                {
                    kh.AdresDostawy = true; kh.AdrDostNazwa = a[1]; kh.AdrDostUlica = a[3]; kh.AdrDostNrDomu = a[4]; kh.AdrDostNrLokalu = a[5];
                    kh.AdrDostKodPocztowy = a[6]; kh.AdrDostMiejscowosc = a[7]; kh.AdrDostWojewodztwo = a[8]; kh.AdrDostPanstwo = a[9];
                }
            }
            foreach (var t in db.Rows("SELECT tel_Nazwa, tel_Numer, tel_Rodzaj, tel_Typ, tel_Podstawowy FROM tel__Ewid WHERE tel_IdObiektu = @p0 ORDER BY tel_Id", id))
                ((Telefony)kh.Telefony).Items.Add(new Telefon((Telefony)kh.Telefony) { Nazwa = t[0], Numer = t[1], Rodzaj = t[2], Typ = (TelefonTypEnum)Convert.ToInt32(t[3]), Podstawowy = t[4] });
            return kh;
        }

        // A customer needs a symbol (one-time customers get their id) and a name; the host checks the symbol is unique.
        public void Zapisz()
        {
            string nazwa = (string)(Nazwa ?? NazwaPelna) ?? (Osoba ? (OsobaNazwisko + " " + OsobaImie).Trim() : null);
            if (String.IsNullOrEmpty(nazwa)) throw new COMException("Nazwa kontrahenta jest wymagana.", unchecked((int)0x80040E2F));
            if (!_jednorazowy && String.IsNullOrEmpty(Symbol as string)) throw new COMException("Symbol kontrahenta jest wymagany.", unchecked((int)0x80040E2F));
            _db.InTransaction(tr =>
            {
                bool nowy = _id == 0;
                if (nowy) _id = Db.NextId(tr, "kh__Kontrahent");
                string symbol = _jednorazowy ? _id.ToString() : (string)Symbol;
                if (Convert.ToInt32(Db.Exec(tr, "SELECT COUNT(*) FROM kh__Kontrahent WHERE kh_Symbol = @p0 AND kh_Id <> @p1", symbol, _id)) > 0)
                    throw new COMException("Kontrahent o symbolu " + symbol + " już istnieje.", unchecked((int)0x80040E2F));
                var kh = new object[] { _id, symbol, Email, Osoba, OsobaImie, OsobaNazwisko, Typ, Uwagi, Equals(CentrumKart, true), Equals(CentrumRat, true),
                    Equals(CrmZgodaOsobowe, true), Equals(ZgodaNewsletterTorrorex, true), _jednorazowy };
                Db.Exec(tr, nowy
                    ? "INSERT INTO kh__Kontrahent (kh_Id, kh_Symbol, kh_EMail, kh_Osoba, kh_Imie, kh_Nazwisko, kh_Typ, kh_Uwagi, kh_CentrumKart, kh_CentrumRat, " +
                      "kh_CrmZgodaOsobowe, kh_ZgodaNewsletterTorrorex, kh_Jednorazowy) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)"
                    : "UPDATE kh__Kontrahent SET kh_Symbol = @p1, kh_EMail = @p2, kh_Osoba = @p3, kh_Imie = @p4, kh_Nazwisko = @p5, kh_Typ = @p6, kh_Uwagi = @p7, " +
                      "kh_CentrumKart = @p8, kh_CentrumRat = @p9, kh_CrmZgodaOsobowe = @p10, kh_ZgodaNewsletterTorrorex = @p11, kh_Jednorazowy = @p12 WHERE kh_Id = @p0", kh);
                Db.Exec(tr, "DELETE FROM adr__Ewid WHERE adr_IdObiektu = @p0 AND adr_TypAdresu IN (@p1, @p2)", _id, AdrGlowny, AdrDostawy);
                SaveAddress(tr, AdrGlowny, symbol, nazwa, NazwaPelna ?? nazwa, Ulica, NrDomu, NrLokalu, KodPocztowy, Miejscowosc, Wojewodztwo, Panstwo, NIP, Podstawowy());
                if (Equals(AdresDostawy, true))
                    SaveAddress(tr, AdrDostawy, symbol, AdrDostNazwa, AdrDostNazwa, AdrDostUlica, AdrDostNrDomu, AdrDostNrLokalu, AdrDostKodPocztowy,
                        AdrDostMiejscowosc, AdrDostWojewodztwo, AdrDostPanstwo, null, null);
                Db.Exec(tr, "DELETE FROM tel__Ewid WHERE tel_IdObiektu = @p0", _id);
                foreach (var t in ((Telefony)Telefony).Items)
                    Db.Exec(tr, "INSERT INTO tel__Ewid (tel_Id, tel_IdObiektu, tel_Nazwa, tel_Numer, tel_Rodzaj, tel_Typ, tel_Podstawowy) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                        Db.NextId(tr, "tel__Ewid"), _id, t.Nazwa, t.Numer, Equals(t.Rodzaj, true), t.Typ, Equals(t.Podstawowy, true));
            });
        }

        private object Podstawowy()
        {
            var t = ((Telefony)Telefony).Items.FirstOrDefault(p => Equals(p.Podstawowy, true));
            return t == null ? null : t.Numer;
        }

        private void SaveAddress(SqlTransaction tr, int typ, params object[] a)
        {
            Db.Exec(tr, "INSERT INTO adr__Ewid (adr_Id, adr_IdObiektu, adr_TypAdresu, adr_Symbol, adr_Nazwa, adr_NazwaPelna, adr_Ulica, adr_NrDomu, adr_NrLokalu, " +
                "adr_Kod, adr_Miejscowosc, adr_IdWojewodztwo, adr_IdPanstwo, adr_NIP, adr_Telefon) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14)",
                new object[] { Db.NextId(tr, "adr__Ewid"), _id, typ }.Concat(a).ToArray());
        }

        public void Zamknij() { }
    }

    internal class Telefony : KhTelefony
    {
        internal readonly List<Telefon> Items = new List<Telefon>();
        public int Liczba { get { return Items.Count; } }
        public object Dodaj(object Val) { var t = new Telefon(this) { Numer = Val }; Items.Add(t); return t; }
        public object Wczytaj(object Id) { return Items[Convert.ToInt32(Id) - 1]; }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    internal class Telefon : KhTelefon
    {
        private readonly Telefony _owner;
        public Telefon(Telefony owner) { _owner = owner; Typ = TelefonTypEnum.gtaTelefonTypSluzbowy; }
        public object Rodzaj { get; set; }
        public object Nazwa { get; set; }
        public object Numer { get; set; }
        public object Podstawowy { get; set; }
        public TelefonTypEnum Typ { get; set; }
        public void Usun() { _owner.Items.Remove(this); }
    }

    internal class Dokumenty : SuDokumentyManager
    {
        private readonly App _app;
        public Dokumenty(App app) { _app = app; }
        public SuDokument DodajZK() { return new Dokument(_app) { MagazynId = _app.MagazynId, DataWystawienia = DateTime.Today }; }
        public object Wczytaj(object Id) { return Dokument.Load(_app, Convert.ToInt32(Id)); }
    }

    // A sales order (ZK, dok_Typ 16). Its number is given on the first save: "ZK n[/extension]/year", n per year.
    internal class Dokument : SuDokument
    {
        private const int TypZK = 16;
        private readonly App _app;
        private readonly Pozycje _pozycje;
        private int _id;
        private bool _realizowany;

        public Dokument(App app) { _app = app; _pozycje = new Pozycje(app.Db); AutoPrzeliczanie = true; }
        internal object MagazynId;

        public object Identyfikator { get { return _id; } }
        public bool MoznaEdytowac { get { return !_realizowany; } }
        public SuPozycje Pozycje { get { return _pozycje; } }
        public object NumerRozszerzenie { get; set; }
        public object DataWystawienia { get; set; }
        public object DataMagazynowa { get; set; }
        public object KontrahentId { get; set; }
        public object LiczonyOdCenNetto { get; set; }
        public object WalutaSymbol { get; set; }
        public object PoziomCenyId { get; set; }
        public object PlatnoscGotowkaKwota { get; set; }
        public object PlatnoscKartaId { get; set; }
        public object PlatnoscKartaKwota { get; set; }
        public object PlatnoscRatyId { get; set; }
        public object PlatnoscRatyKwota { get; set; }
        public object PlatnoscPrzelewKwota { get; set; }
        public object KategoriaId { get; set; }
        public object Podtytul { get; set; }
        public object Uwagi { get; set; }
        public object UwagiExt { get; set; }
        public object StatusDokumentu { get; set; }
        public bool AutoPrzeliczanie { get; set; }
        public string FlagaNazwa { get; set; }
        public string FlagaKomentarz { get; set; }
        public object TorrorexId { get; set; }
        public object TorrorexSymbol { get; set; }
        public object TorrorexData { get; set; }
        public StatusZamowieniaTorrorexEnum TorrorexStatus { get; set; }

        // Totals from the lines: gross = quantity × price after discount, net from the line's VAT rate, to the grosz.
        public decimal WartBrutto, WartNetto;
        public void Przelicz()
        {
            foreach (var p in _pozycje.Items) p.Przelicz();
            WartBrutto = _pozycje.Items.Sum(p => p.WartBrutto);
            WartNetto = _pozycje.Items.Sum(p => p.WartNetto);
        }

        public static Dokument Load(App app, int id)
        {
            var d = app.Db.Rows("SELECT dok_MagId, dok_NrRoz, dok_DataWyst, dok_DataMag, dok_PlatnikId, dok_Waluta, dok_CenyPoziom, dok_KwGotowka, dok_PlatKartaId, " +
                "dok_KwKarta, dok_PlatRatyId, dok_KwRaty, dok_KwPrzelew, dok_KatId, dok_Podtytul, dok_Uwagi, dok_UwagiExt, dok_Status, dok_FlagaNazwa, " +
                "dok_FlagaKomentarz, dok_TorrorexId, dok_TorrorexSymbol, dok_TorrorexData, dok_TorrorexStatus, dok_WartBrutto, dok_WartNetto, " +
                "(SELECT COUNT(*) FROM dok__Dokument r WHERE r.dok_DoDokId = @p0) FROM dok__Dokument WHERE dok_Id = @p0 AND dok_Typ = @p1", id, TypZK).FirstOrDefault();
            if (d == null) throw new COMException("Nie znaleziono dokumentu o identyfikatorze " + id + ".", unchecked((int)0x80040E14));
            return new Dokument(app) { _id = id, MagazynId = d[0], NumerRozszerzenie = d[1], DataWystawienia = d[2], DataMagazynowa = d[3], KontrahentId = d[4],
                WalutaSymbol = d[5], PoziomCenyId = d[6], PlatnoscGotowkaKwota = d[7], PlatnoscKartaId = d[8], PlatnoscKartaKwota = d[9], PlatnoscRatyId = d[10],
                PlatnoscRatyKwota = d[11], PlatnoscPrzelewKwota = d[12], KategoriaId = d[13], Podtytul = d[14], Uwagi = d[15], UwagiExt = d[16], StatusDokumentu = d[17],
                FlagaNazwa = (string)d[18], FlagaKomentarz = (string)d[19], TorrorexId = d[20], TorrorexSymbol = d[21], TorrorexData = d[22],
                TorrorexStatus = (StatusZamowieniaTorrorexEnum)Convert.ToInt32(d[23] ?? 0), WartBrutto = Convert.ToDecimal(d[24]), WartNetto = Convert.ToDecimal(d[25] ?? 0m),
                _realizowany = Convert.ToInt32(d[26]) > 0 };
        }

        public void Zapisz()
        {
            if (!MoznaEdytowac) throw new COMException("Dokument zrealizowany nie może być zmieniany.", unchecked((int)0x80040E2F));
            if (KontrahentId == null || _app.Db.Scalar("SELECT kh_Id FROM kh__Kontrahent WHERE kh_Id = @p0", KontrahentId) == null)
                throw new COMException("Dokument wymaga kontrahenta.", unchecked((int)0x80040E2F));
            if (_id == 0 && _pozycje.Items.Count == 0) throw new COMException("Dokument nie zawiera pozycji.", unchecked((int)0x80040E2F));
            // A loaded document keeps its stored totals (its lines are not loaded).
            if (_pozycje.Items.Count > 0) Przelicz();
            _app.Db.InTransaction(tr =>
            {
                var header = new object[] { _id, MagazynId, NumerRozszerzenie, DataWystawienia, DataMagazynowa, KontrahentId, WalutaSymbol, PoziomCenyId,
                    PlatnoscGotowkaKwota, PlatnoscKartaId, PlatnoscKartaKwota, PlatnoscRatyId, PlatnoscRatyKwota, PlatnoscPrzelewKwota, KategoriaId, Podtytul,
                    Uwagi, UwagiExt, StatusDokumentu, FlagaNazwa, FlagaKomentarz, TorrorexId, TorrorexSymbol, TorrorexData, TorrorexStatus, WartBrutto, WartNetto };
                const string columns = "dok_Id, dok_MagId, dok_NrRoz, dok_DataWyst, dok_DataMag, dok_PlatnikId, dok_Waluta, dok_CenyPoziom, dok_KwGotowka, " +
                    "dok_PlatKartaId, dok_KwKarta, dok_PlatRatyId, dok_KwRaty, dok_KwPrzelew, dok_KatId, dok_Podtytul, dok_Uwagi, dok_UwagiExt, dok_Status, " +
                    "dok_FlagaNazwa, dok_FlagaKomentarz, dok_TorrorexId, dok_TorrorexSymbol, dok_TorrorexData, dok_TorrorexStatus, dok_WartBrutto, dok_WartNetto";
                var names = columns.Split(new[] { ", " }, StringSplitOptions.None);
                if (_id != 0)
                {
                    Db.Exec(tr, "UPDATE dok__Dokument SET " + string.Join(", ", names.Skip(1).Select((c, i) => c + " = @p" + (i + 1))) + " WHERE dok_Id = @p0", header);
                    return;
                }
                _id = Db.NextId(tr, "dok__Dokument");
                header[0] = _id;
                var wystawiony = Convert.ToDateTime(DataWystawienia);
                var rok = new DateTime(wystawiony.Year, 1, 1);
                int nr = Convert.ToInt32(Db.Exec(tr, "SELECT COALESCE(MAX(dok_Nr), 0) + 1 FROM dok__Dokument WHERE dok_Typ = @p0 AND dok_DataWyst >= @p1 AND dok_DataWyst < @p2",
                    TypZK, rok, rok.AddYears(1)));
                string roz = NumerRozszerzenie as string;
                string nrPelny = "ZK " + nr + (String.IsNullOrEmpty(roz) ? "" : "/" + roz) + "/" + wystawiony.Year;
                Db.Exec(tr, "INSERT INTO dok__Dokument (" + columns + ", dok_Typ, dok_Nr, dok_NrPelny) VALUES (" +
                    string.Join(", ", names.Select((c, i) => "@p" + i)) + ", @p27, @p28, @p29)", header.Concat(new object[] { TypZK, nr, nrPelny }).ToArray());
                int lp = 0;
                foreach (var p in _pozycje.Items)
                    Db.Exec(tr, "INSERT INTO dok_Pozycja (ob_Id, ob_DokHanId, ob_Lp, ob_TowId, ob_Opis, ob_Ilosc, ob_Jm, ob_CenaPrzedRabatem, ob_CenaBrutto, ob_Rabat, " +
                        "ob_VatProc, ob_WartNetto, ob_WartBrutto) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)",
                        Db.NextId(tr, "dok_Pozycja"), _id, ++lp, p.TowarId, p.UslJednNazwa, p.IloscJm, p.Jm, p.CenaBruttoPrzedRabatem, p.CenaBruttoPoRabacie,
                        p.RabatProcent, p.VatProcent, p.WartNetto, p.WartBrutto);
            });
        }

        public void Zamknij() { }
    }

    internal class Pozycje : SuPozycje
    {
        private readonly Db _db;
        internal readonly List<Pozycja> Items = new List<Pozycja>();
        public Pozycje(Db db) { _db = db; }
        public object this[int idx] { get { return Items[idx - 1]; } }
        public int Liczba { get { return Items.Count; } }

        // A product line: name, unit and VAT rate come from the product card.
        public object Dodaj(object Val)
        {
            var t = _db.Rows("SELECT tw_Nazwa, tw_JednMiary, vat_Stawka FROM tw__Towar LEFT JOIN sl_StawkaVAT ON vat_Id = tw_IdVatSp WHERE tw_Id = @p0",
                Convert.ToInt32(Val)).FirstOrDefault();
            if (t == null) throw new COMException("Nie znaleziono towaru o identyfikatorze " + Val + ".", unchecked((int)0x80040E14));
            return Add(new Pozycja { TowarId = Convert.ToInt32(Val), UslJednNazwa = t[0], Jm = t[1], VatProcent = t[2] ?? 0m });
        }
        public object DodajUslugeJednorazowa() { return Add(new Pozycja { Jm = "szt." }); }
        private Pozycja Add(Pozycja p) { Items.Add(p); return p; }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    // A document line, reached by the connector through IDispatch (late binding).
    public class Pozycja
    {
        public int? TowarId { get; set; }
        public object UslJednNazwa { get; set; }
        public object Jm { get; set; }
        public object IloscJm { get; set; }
        public object VatProcent { get; set; }
        public object CenaBruttoPrzedRabatem { get; set; }
        public object CenaBruttoPoRabacie { get; set; }
        public decimal RabatProcent { get; private set; }
        public decimal WartBrutto { get; private set; }
        public decimal WartNetto { get; private set; }

        internal void Przelicz()
        {
            decimal cena = Convert.ToDecimal(CenaBruttoPoRabacie ?? 0m), przed = Convert.ToDecimal(CenaBruttoPrzedRabatem ?? cena), vat = Convert.ToDecimal(VatProcent ?? 0m);
            CenaBruttoPrzedRabatem = przed;
            RabatProcent = przed > 0 ? Math.Round((1 - cena / przed) * 100, 2) : 0;
            WartBrutto = Math.Round(Convert.ToDecimal(IloscJm ?? 0m) * cena, 2);
            WartNetto = Math.Round(WartBrutto * 100 / (100 + vat), 2);
        }
    }
}
