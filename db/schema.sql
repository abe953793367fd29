-- Schema of the business layer (PostgreSQL); applied by start.sh and test.sh, so every statement is repeatable.

create table if not exists ustawienia (
    nazwa varchar(100) primary key,
    wartosc text
);

create table if not exists kontrahent (
    kontr_id serial primary key,
    skrot varchar(40) unique,
    nazwa varchar(200),
    ulica varchar(100),
    ulica_nr varchar(20),
    droga_instalacji varchar(100),
    miejscowosc varchar(100),
    kod varchar(10),
    panstwo varchar(3) not null default 'PL',
    nip varchar(20),
    podatnik char(1) not null default 'T',
    regon varchar(20),
    nr_klienta varchar(20),
    uwagi text,
    fiks varchar(20),
    nr_motonet varchar(20),
    aktywny char(1) not null default 'T',
    motoprofit char(1) not null default 'N',
    pin varchar(20),
    pobieranie_faktur char(1) not null default 'N',
    rodzaj char(1) not null default 'O',
    filia_id int,
    nr_waluty int not null default 1,
    obsluga_id int,
    sposob_plat_id int,
    faktor varchar(50),
    status_spolki int not null default 0,
    blokada char(1) not null default 'N',
    kontr_mpf int,
    kontr_centrala int references kontrahent on delete set null,
    nr_profilu int
);

create table if not exists log_bledow (
    id serial primary key,
    data timestamp not null default now(),
    funkcja text,
    opis text,
    komunikat text,
    stos text
);

create table if not exists ws_log (
    log_id serial primary key,
    data timestamp not null default now(),
    data_odpowiedzi timestamp,
    metoda varchar(100),
    kontr_id int,
    adres_ip varchar(50),
    nr_przekierowanego varchar(50),
    guid varchar(50),
    zrodlo varchar(50),
    uwagi text,
    pytanie text,
    odpowiedz text
);

insert into ustawienia (nazwa, wartosc) values ('wersja_bazy', '3')
    on conflict (nazwa) do update set wartosc = excluded.wartosc;
insert into ustawienia (nazwa, wartosc) values ('ksef_link', 'https://ksef.mf.gov.pl/')
    on conflict (nazwa) do nothing;

create table if not exists filia (
    filia_id serial primary key,
    skrot varchar(20) not null unique,
    nazwa varchar(200),
    ulica varchar(100),
    kod_pocztowy varchar(10),
    miejscowosc varchar(100),
    nip varchar(20),
    centrala char(1) not null default 'N',
    filia_nadrzedna int references filia on delete set null,
    kontr_tech_id int
);

create table if not exists magazyn (
    nr_mag serial primary key,
    filia_id int references filia on delete cascade,
    nazwa varchar(100)
);

create table if not exists uzytkownik (
    uzyt_id serial primary key,
    login varchar(50) not null unique,
    haslo varchar(32),
    win_login varchar(100),
    imie varchar(50),
    nazwisko varchar(100),
    typ char(1),
    aktywny char(1) not null default 'T',
    kod_kreskowy varchar(13),
    sprzedawca char(1) not null default 'N',
    handlowiec char(1) not null default 'N',
    magazynier char(1) not null default 'N',
    obsluga_kontrahentow char(1) not null default 'N',
    obsluga_artykulow char(1) not null default 'N',
    product_manager varchar(50)
);

create table if not exists uzytkownik_filia (
    uzyt_id int not null references uzytkownik on delete cascade,
    filia_id int not null references filia on delete cascade,
    domyslna char(1) not null default 'N'
);

create table if not exists uprawnienie_uzytkownika (
    uzyt_id int not null references uzytkownik on delete cascade,
    filia_id int not null references filia on delete cascade,
    kod varchar(50) not null
);

create table if not exists logowanie_uzytkownika (
    uzyt_id int not null references uzytkownik on delete cascade,
    uzytkownik varchar(100),
    nazwa_komp varchar(100),
    guid varchar(50),
    data timestamp not null default now()
);

create table if not exists log_pb (
    log_id serial primary key,
    uzyt_id int,
    uzytkownik varchar(100),
    wersja varchar(50),
    nazwa_komp varchar(100),
    system_operacyjny varchar(100),
    data_zalogowania timestamp not null default now(),
    data_wylogowania timestamp
);

create table if not exists kontrahent_hist (
    hist_id serial primary key,
    kontr_id int not null references kontrahent on delete cascade,
    data timestamp not null default now(),
    uzyt_id int,
    kolumna varchar(50) not null,
    wartosc_stara text,
    wartosc_nowa text
);

create table if not exists kontrahent_odbiorca (
    kontr_id int primary key references kontrahent on delete cascade,
    nazwa varchar(200),
    ulica varchar(100),
    kod varchar(10),
    miejscowosc varchar(100),
    panstwo varchar(3)
);

create table if not exists kontrahent_pesel (
    kontr_id int not null references kontrahent on delete cascade,
    pesel varchar(11) not null,
    uzyt_id int,
    data timestamp not null default now()
);

create table if not exists blokada_kontrahenta (
    kontr_id int primary key references kontrahent on delete cascade,
    uzyt_id int,
    data timestamp not null default now()
);

create table if not exists baza_rabatowa (
    baza int primary key,
    nazwa varchar(100)
);

create table if not exists kontrahent_rabat (
    id serial primary key,
    kontr_id int not null references kontrahent on delete cascade,
    baza int not null,
    rabat numeric(9,2),
    priorytet int not null default 0,
    bezpiecznik char(1) not null default 'T',
    min_marza numeric(9,2),
    zeruj char(1) not null default 'N',
    czas timestamp not null default now(),
    offer_date date,
    data_od date,
    data_do date,
    kurs numeric(12,4),
    s_indeks varchar(50),
    indeks_oryg varchar(50),
    unique (kontr_id, baza)
);

create table if not exists motoprofit (
    id serial primary key,
    nip varchar(20) not null,
    data_od date not null,
    segment varchar(20),
    mnoznik numeric(9,4)
);

create table if not exists sposob_platnosci (
    sposob_plat_id int primary key,
    nazwa varchar(100) not null,
    dni int not null default 0
);
insert into sposob_platnosci values (1, 'Gotówka', 0), (2, 'Przelew 14 dni', 14), (3, 'Przelew 30 dni', 30) on conflict do nothing;

create table if not exists obsluga (
    obsluga_id int primary key,
    nazwa varchar(100) not null
);
insert into obsluga values (1, 'Obsługa centralna'), (2, 'Obsługa terenowa') on conflict do nothing;

create table if not exists faktor (
    nazwa varchar(50) primary key
);
insert into faktor values ('Brak'), ('Faktor krajowy'), ('Faktor eksportowy') on conflict do nothing;

create table if not exists status_spolki (
    nr int primary key,
    nazwa varchar(50) not null
);
insert into status_spolki values (0, 'nie jest'), (1, 'jest') on conflict do nothing;

create table if not exists waluta (
    nr_waluty int primary key,
    symbol varchar(3) not null,
    kurs numeric(12,4) not null
);
insert into waluta values (1, 'PLN', 1), (2, 'EUR', 4.25), (3, 'USD', 3.95) on conflict do nothing;

create table if not exists wierzytelnosc (
    wierz_id serial primary key,
    kontr_id int not null references kontrahent on delete cascade,
    filia_id int,
    nr_dokumentu varchar(50),
    kwota numeric(12,2) not null,
    zaplacono numeric(12,2) not null default 0,
    termin_platnosci date not null,
    sposob_plat_id int,
    wz char(1) not null default 'N'
);

create table if not exists dokument (
    dok_id serial primary key,
    kontr_id int references kontrahent on delete set null,
    nr_dokumentu varchar(50),
    data date not null default current_date
);

create table if not exists pozycja_oczekujaca (
    poz_id serial primary key,
    kontr_id int not null references kontrahent on delete cascade,
    indeks varchar(50) not null,
    ilosc numeric(12,3) not null,
    cena numeric(12,2),
    nr_waluty int not null default 1,
    uzyt_id int
);

create table if not exists rezerwacja (
    rez_id serial primary key,
    kontr_id int not null references kontrahent on delete cascade,
    indeks varchar(50) not null,
    ilosc_blokady numeric(12,3) not null default 0,
    ilosc_zlecenia numeric(12,3) not null default 0,
    ilosc_specyfikacji numeric(12,3) not null default 0,
    termin date not null
);

create table if not exists edi_kontrahent (
    id serial primary key,
    kontr_id int not null unique references kontrahent on delete cascade,
    skrot varchar(40),
    nazwa varchar(200),
    edi_id varchar(50),
    edi_id_type varchar(10),
    miejscowosc varchar(100),
    kod varchar(10),
    ulica_nr varchar(100),
    panstwo varchar(3),
    nip varchar(20),
    aktywny char(1) not null default 'T',
    edi_id_nasze varchar(50),
    edi_id_type_nasze varchar(10),
    dodatkowe_dane text,
    wymiana_typ varchar(20),
    login varchar(100),
    haslo varchar(100),
    api_id varchar(100),
    kod_umowy varchar(100),
    host varchar(200)
);

create table if not exists edi_transmisja (
    transmisja_id serial primary key,
    unb_0020 varchar(14),
    dialekt varchar(20),
    data_utworzenia timestamp,
    data_transmisji timestamp,
    nadawca_id int,
    odbiorca_id int,
    kontekst varchar(20),
    transmisja text,
    status varchar(20),
    powiazana int,
    dok_id int,
    uzyt_id int
);

create table if not exists edi_jednostka (
    kontr_id int not null references kontrahent on delete cascade,
    id_jednostki int not null,
    nazwa varchar(20),
    primary key (kontr_id, id_jednostki)
);

create table if not exists pna (
    kod varchar(6) not null,
    miejscowosc varchar(100) not null,
    gmina varchar(100),
    powiat varchar(100),
    wojewodztwo varchar(50)
);
insert into baza_rabatowa values (1, 'Części silnikowe'), (2, 'Hamulce'), (3, 'Oleje') on conflict do nothing;

-- WSSlowniki: discount groups (baza_rabatowa), discount profiles and the price-shaping dictionary
alter table baza_rabatowa add column if not exists prawo_edycji char(1) not null default 'T';
alter table baza_rabatowa add column if not exists min_marza numeric(9,2);
alter table baza_rabatowa add column if not exists nowa char(1) not null default 'N';

create table if not exists profil_rabatowy (
    nr_prof serial primary key,
    nazwa varchar(100) not null unique,
    znacznik varchar(20)
);

create table if not exists slow_rab (
    nr_grupy_rabatowej int not null references baza_rabatowa on delete cascade,
    nr_profilu int not null references profil_rabatowy on delete cascade,
    wartosc numeric(9,2) not null default 0,
    primary key (nr_grupy_rabatowej, nr_profilu)
);

create table if not exists podgrupa_rabatowa (
    id serial primary key,
    nazwa varchar(100) not null
);

create table if not exists rotacja (
    rot_id serial primary key,
    nazwa varchar(100) not null
);

create table if not exists przedzial_cenowy (
    id serial primary key,
    nazwa varchar(100) not null,
    cena_od numeric(12,2),
    cena_do numeric(12,2)
);

create table if not exists slowniki_grupy_rabatowe (
    nr_grupy int not null references baza_rabatowa on delete cascade,
    id_podgrupy int not null default 0,
    id_rotacji int not null default 0,
    id_przedzialu int not null default 0,
    nr_profilu int not null references profil_rabatowy on delete cascade,
    wartosc numeric(9,2) not null default 0,
    min_marza numeric(9,2),
    primary key (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu, nr_profilu)
);

create table if not exists kontrahent_grupa_rabatowa (
    kontr_id int not null references kontrahent on delete cascade,
    nr_grupy int not null references baza_rabatowa on delete cascade,
    id_podgrupy int not null default 0,
    id_rotacji int not null default 0,
    id_przedzialu int not null default 0,
    wartosc numeric(9,2),
    min_marza numeric(9,2),
    dla_wszystkich char(1) not null default 'N',
    nr_profilu int,
    primary key (kontr_id, nr_grupy, id_podgrupy, id_rotacji, id_przedzialu)
);

-- WSSlowniki: contractor attributes, GTU codes, extra VAT procedures, colour markers
create table if not exists atrybut_kontrahenta (
    atrybut_id serial primary key,
    nazwa varchar(100) not null unique
);

create table if not exists kontrahent_atrybut (
    kontr_id int not null references kontrahent on delete cascade,
    atrybut_id int not null references atrybut_kontrahenta on delete cascade,
    primary key (kontr_id, atrybut_id)
);

-- rodzaj: A artykuł, S dokument sprzedaży, Z dokument zakupu
create table if not exists gtu_definicja (
    rodzaj char(1) not null,
    kod varchar(20) not null,
    opis varchar(300),
    uzyt_id_dodal int,
    data_dodania timestamp not null default now(),
    uzyt_id_usunal int,
    data_usuniecia timestamp,
    primary key (rodzaj, kod)
);

create table if not exists gtu_dokument (
    dok_id int not null,
    doc_type varchar(20) not null,
    kod varchar(20) not null,
    uzyt_id int,
    czas timestamp not null default now(),
    primary key (dok_id, doc_type, kod)
);

create table if not exists procedury_vat_kontrahent (
    kontr_id int primary key references kontrahent on delete cascade,
    tp boolean not null,
    sw boolean not null,
    ee boolean not null,
    mpp boolean not null
);

create table if not exists procedury_vat_artykul (
    art_id int primary key,
    ee boolean not null,
    mr_t boolean not null,
    mr_uz boolean not null
);

create table if not exists procedury_vat_dokument_zak (
    dokmag_id int primary key,
    imp boolean not null,
    mpp boolean not null,
    uzyt_id int,
    czas timestamp not null default now()
);

-- rodzaj: A artykuł, K kontrahent
create table if not exists znacznik_koloru (
    rodzaj char(1) not null,
    id_color int not null,
    kolor varchar(9) not null,
    opis varchar(100),
    primary key (rodzaj, id_color)
);
insert into znacznik_koloru values
    ('A', 1, '#FF0000', 'Czerwony'), ('A', 2, '#00B050', 'Zielony'), ('A', 3, '#0070C0', 'Niebieski'), ('A', 4, '#FFC000', 'Pomarańczowy'), ('A', 5, '#7030A0', 'Fioletowy'),
    ('K', 1, '#FF0000', 'Czerwony'), ('K', 2, '#00B050', 'Zielony'), ('K', 3, '#0070C0', 'Niebieski'), ('K', 4, '#FFC000', 'Pomarańczowy'), ('K', 5, '#7030A0', 'Fioletowy')
on conflict do nothing;

-- WSSlowniki: waluty, tabele kursów, stawki VAT, przeliczniki prefiksów, jednostki miary, faktorzy, adnotacje
alter table waluta add column if not exists panstwo varchar(50);
alter table waluta add column if not exists aktywna char(1) not null default 'T';
alter table waluta add column if not exists domyslna char(1) not null default 'N';
alter table waluta alter column kurs set default 1;
create unique index if not exists waluta_symbol on waluta (symbol);
update waluta set domyslna = 'T' where nr_waluty = 1 and not exists (select 1 from waluta where domyslna = 'T');
alter table dokument add column if not exists nr_waluty int not null default 1;

create table if not exists tabela_kursow (
    id_tabeli serial primary key,
    rodzaj char(1) not null,
    numer varchar(50) not null,
    data_obowiazywania date not null,
    data_publikacji date not null,
    unique (rodzaj, numer)
);

create table if not exists kurs_waluty (
    id_tabeli int not null references tabela_kursow on delete cascade,
    nr_waluty int not null references waluta on delete cascade,
    kurs numeric(12,4) not null,
    primary key (id_tabeli, nr_waluty)
);

create table if not exists stawka_vat (
    nr_stawki int primary key,
    procent int not null,
    aktywna char(1) not null default 'T',
    zwrotna char(1) not null default 'N'
);
insert into stawka_vat values (0, 0, 'T', 'T'), (1, 23, 'T', 'N'), (2, 5, 'T', 'N'), (3, 8, 'T', 'N'), (4, 0, 'T', 'N') on conflict do nothing;

create table if not exists prefiks (
    prefiks varchar(20) primary key,
    przelicznik numeric not null default 1
);
alter table prefiks add column if not exists pref_id serial unique;

create table if not exists jednostka_miary (
    nr_jm serial primary key,
    jm varchar(20) not null unique,
    domyslna char(1) not null default 'N',
    aktywna char(1) not null default 'T'
);
insert into jednostka_miary (jm, domyslna) values ('szt', 'T'), ('kpl', 'N') on conflict do nothing;

alter table faktor add column if not exists nr_faktora serial;
alter table faktor add column if not exists uwagi text;
alter table faktor add column if not exists aktywny char(1) not null default 'T';
alter table faktor add column if not exists zewnetrzny char(1) not null default 'N';

create table if not exists adnotacja (
    adn_id serial primary key,
    aktywna char(1) not null default 'T',
    nazwa varchar(100) not null,
    tekst text,
    na_fv char(1) not null default 'N',
    na_wz char(1) not null default 'N',
    na_faex char(1) not null default 'N',
    na_fp char(1) not null default 'N',
    nr_waluty int,
    skonterm varchar(50),
    kontr_id int,
    uzyt_id int,
    przedprocesowe char(1) not null default 'N',
    przypomnienie char(1) not null default 'N',
    taxfree_stopka char(1) not null default 'N',
    split_payment_value numeric(12,2) not null default 0,
    split_payment_currency boolean not null default false,
    split_payment_pln boolean not null default false
);

-- WSArtykul: articles and what every service reads of them (stock, MP stock, barcodes, supplier symbols, special prices)
create table if not exists artykul (
    art_id serial primary key,
    prefiks varchar(20) not null,
    indeks varchar(50) not null,
    nazwa varchar(200),
    nr_jm int,
    nr_stawki int not null default 1,
    cena_zbytu numeric(12,2) not null default 0,
    nr_waluty_zbytu int not null default 1,
    cena_zakupu numeric(12,2) not null default 0,
    taryfa_celna varchar(20),
    kod_kraju varchar(3),
    manager_id int,
    aktywny char(1) not null default 'T',
    rot_id int,
    uzyt_id int,
    data_utworzenia timestamp not null default now(),
    nowy char(1) not null default 'T',
    nr_grupy int,
    id_podgrupy int not null default 0,
    id_rotacji int not null default 0,
    id_przedzialu int not null default 0,
    unique (prefiks, indeks)
);

create table if not exists stan_magazynowy (
    art_id int not null references artykul on delete cascade,
    nr_mag int not null,
    stan numeric(12,3) not null default 0,
    primary key (art_id, nr_mag)
);

create table if not exists stan_mp (
    art_id int primary key references artykul on delete cascade,
    stan int not null default 0
);

create table if not exists kod_kreskowy (
    kod varchar(50) primary key,
    art_id int not null references artykul on delete cascade,
    typ varchar(10)
);

create table if not exists artykul_dostawca (
    art_id int not null references artykul on delete cascade,
    kontr_id int not null references kontrahent on delete cascade,
    symbol varchar(50) not null,
    primary key (art_id, kontr_id, symbol)
);

create table if not exists cena_specjalna (
    art_id int not null references artykul on delete cascade,
    kontr_id int not null references kontrahent on delete cascade,
    cena numeric(12,2) not null,
    data_od date not null,
    data_do date not null,
    primary key (art_id, kontr_id)
);

-- WSArtykul: prefixes, rotation classes, kits, substitutes, regenerated articles, extra and supplier numbers
alter table prefiks add column if not exists nazwa varchar(100);
alter table prefiks add column if not exists manager_id int;
alter table prefiks add column if not exists oferowany char(1) not null default 'N';
alter table prefiks add column if not exists uzyt_id int;
alter table rotacja add column if not exists opis text;
alter table rotacja add column if not exists dni_od int;
alter table rotacja add column if not exists dni_do int;
alter table rotacja add column if not exists uzyt_id int;
alter table artykul add column if not exists zestaw char(1) not null default 'N';
alter table artykul add column if not exists regeneracja char(1) not null default 'N';

create table if not exists zestaw (
    zest_id int not null references artykul on delete cascade,
    art_id int not null references artykul on delete cascade,
    ilosc numeric(12,3) not null default 1,
    primary key (zest_id, art_id)
);

create table if not exists zamiennik (
    art_id int not null references artykul on delete cascade,
    zam_id int not null references artykul on delete cascade,
    typ int not null default 0,
    primary key (art_id, zam_id)
);
create index if not exists zamiennik_zam_id on zamiennik (zam_id);

create table if not exists regeneracja (
    reg_id int primary key references artykul on delete cascade,
    artzr_id int not null references artykul on delete cascade,
    opis text,
    tylko_fa char(1) not null default 'N'
);

create table if not exists regeneracja_mapowanie (
    art_id int not null references artykul on delete cascade,
    reg_id int not null references regeneracja on delete cascade,
    primary key (art_id, reg_id)
);

create table if not exists artykul_numer (
    art_id int not null references artykul on delete cascade,
    numer varchar(50) not null,
    primary key (art_id, numer)
);

-- WSArtykul: barcode counters, photo folders, article locations, MP stock, lost sales and the orders of an article
alter table prefiks add column if not exists nr_kodu int not null default 0;
alter table prefiks add column if not exists sciezka_zdjec varchar(500);
alter table magazyn add column if not exists mp char(1) not null default 'N';

create table if not exists lokalizacja (
    lok_id serial primary key,
    nr_mag int not null references magazyn on delete cascade,
    nazwa varchar(50) not null,
    unique (nr_mag, nazwa)
);

-- domyslna: the article's default location in the warehouse; komis_domyslna: its default consignment location
create table if not exists artykul_lokalizacja (
    art_id int not null references artykul on delete cascade,
    lok_id int not null references lokalizacja on delete cascade,
    stan numeric(12,3) not null default 0,
    domyslna char(1) not null default 'N',
    komis_domyslna char(1) not null default 'N',
    primary key (art_id, lok_id)
);

-- operacja: U taken off the location, Z its stock zeroed; stan: the stock before
create table if not exists lokalizacja_hist (
    art_id int not null,
    lok_id int not null,
    stan numeric(12,3),
    uzyt_id int,
    operacja char(1) not null,
    czas timestamp not null default now()
);

-- MP stock is the stock of the warehouses marked mp 'T'; articles without stock rows there keep the value set from outside
create or replace function przelicz_stany_mp() returns int language sql as $$
    insert into stan_mp (art_id, stan)
    select s.art_id, round(sum(s.stan))::int from stan_magazynowy s join magazyn m on m.nr_mag = s.nr_mag where m.mp = 'T' group by s.art_id
    on conflict (art_id) do update set stan = excluded.stan;
    select 0;
$$;

create table if not exists utracona_sprzedaz (
    art_id int not null references artykul on delete cascade,
    data date not null default current_date,
    ilosc numeric(12,3) not null,
    kontr_id int,
    uzyt_id int
);

create table if not exists zamowienie (
    zam_id serial primary key,
    filia_id int,
    kontr_id int,
    data timestamp not null default now(),
    nr_zamowienia varchar(50)
);

create table if not exists zamowienie_pozycja (
    zam_id int not null references zamowienie on delete cascade,
    art_id int not null references artykul on delete cascade,
    ilosc numeric(12,3) not null default 0
);

-- WSArtykul: article lists, lookup and maintenance (regeneration flag, last changer, record version, prefix.index lookups)
alter table artykul add column if not exists zmienil int;
alter table artykul add column if not exists record_update int not null default 0;
create index if not exists artykul_prefiks_indeks on artykul ((prefiks || '.' || indeks));

-- Documents: sales documents (dokument, doksp_id = dok_id) and warehouse documents (dokument_magazynowy), with positions
alter table dokument add column if not exists typ varchar(5) not null default 'FA';
alter table dokument add column if not exists filia_id int;
alter table dokument add column if not exists nr_mag int;
alter table dokument add column if not exists uzyt_id int;
alter table dokument add column if not exists dok_id_korygowany int references dokument on delete set null;

create table if not exists dokument_pozycja (
    poz_id serial primary key,
    dok_id int not null references dokument on delete cascade,
    art_id int not null references artykul,
    ilosc numeric(12,3) not null,
    cena numeric(12,2) not null default 0,
    nr_stawki int not null default 1
);

create table if not exists dokument_magazynowy (
    dokmag_id serial primary key,
    rodzaj varchar(5) not null,
    numer varchar(50),
    data date not null default current_date,
    filia_id int,
    nr_mag int,
    kontr_id int references kontrahent on delete set null,
    doksp_id int references dokument on delete set null,
    status char(1) not null default 'N',
    uzyt_id int
);

create table if not exists dokmag_pozycja (
    pozmag_id serial primary key,
    dokmag_id int not null references dokument_magazynowy on delete cascade,
    art_id int not null references artykul,
    ilosc numeric(12,3) not null,
    cena numeric(12,2) not null default 0
);

-- WSUprawnienia: permission dictionary, permission profiles, brand-prefix permissions, change history
create table if not exists uprawnienie (
    numer int primary key,
    kod varchar(50) not null unique,
    nazwa varchar(200)
);
insert into uprawnienie (numer, kod, nazwa) values
    (1, 'ADMIN', 'Administracja systemem'), (2, 'UZYTKOWNICY', 'Użytkownicy i uprawnienia'),
    (3, 'ARTYKULY', 'Edycja artykułów'), (4, 'CENY', 'Zmiana cen'), (5, 'RABATY', 'Rabaty kontrahentów'),
    (6, 'KONTRAHENCI', 'Edycja kontrahentów'), (7, 'SPRZEDAZ', 'Dokumenty sprzedaży'),
    (8, 'ZAKUP', 'Dokumenty zakupu'), (9, 'MAGAZYN', 'Operacje magazynowe'), (10, 'RAPORTY', 'Raporty')
    on conflict do nothing;
create table if not exists profil_uprawnien (
    nr_profilu serial primary key,
    nazwa varchar(100) not null unique,
    zmienil int,
    data_zmiany timestamp
);
create table if not exists profil_uprawnien_kod (
    nr_profilu int not null references profil_uprawnien on delete cascade,
    kod varchar(50) not null,
    primary key (nr_profilu, kod)
);
create table if not exists uprawnienie_prefiks (
    uzyt_id int not null references uzytkownik on delete cascade,
    prefiks varchar(20) not null references prefiks on delete cascade,
    primary key (uzyt_id, prefiks)
);
create table if not exists uprawnienie_hist (
    hist_id serial primary key,
    uzyt_id int,
    nr_profilu int,
    zapisujacy_id int,
    zmiana text,
    data timestamp not null default now()
);

-- WSKontrolaWydruku: the print queue every print job writes into (one row per request) and the users' changes to it
-- status: N new (waiting), W printed, B not printed (the print program's error), P printer error; rodzaj: the document
-- kind (FA, WZ, KP, …) that the rights string PrawoDoDok lists; blad: the error text the print program records
create table if not exists kolejka_wydruku (
    druk_id serial primary key,
    dok_id int,
    rodzaj varchar(20),
    stacja varchar(100),
    filia_id int,
    drukarka varchar(200),
    status char(1) not null default 'N',
    kopie int not null default 1,
    pdf char(1) not null default 'N',
    uzyt_id int,
    czas timestamp not null default now(),
    czas_wydruku timestamp,
    blad text
);
create index if not exists kolejka_wydruku_czas on kolejka_wydruku (czas);

-- operacja: P printed again (opis: status and printer), U removed from the queue, S SQL run by PrzeniesDoDruku (opis: the SQL)
create table if not exists kolejka_wydruku_zmiana (
    druk_id int,
    uzyt_id int,
    operacja char(1) not null,
    opis text,
    czas timestamp not null default now()
);

-- WSHistoria: the audited tables (a history table holds <klucz>, data, uzyt_id, kolumna, wartosc_stara, wartosc_nowa) and stock changes
create table if not exists historia_tabela (
    nr_tabeli int primary key,
    nazwa varchar(100) not null,
    h_tabela varchar(100) not null,
    klucz varchar(50) not null
);
insert into historia_tabela values (1, 'kontrahent', 'kontrahent_hist', 'kontr_id') on conflict do nothing;

create table if not exists stan_magazynowy_hist (
    hist_id serial primary key,
    art_id int not null,
    nr_mag int not null,
    stan_przed numeric(12,3) not null,
    stan_po numeric(12,3) not null,
    czas timestamp not null default now()
);

create or replace function zapisz_zmiane_stanu() returns trigger language plpgsql as $$
begin
    if old.stan is distinct from new.stan then
        insert into stan_magazynowy_hist (art_id, nr_mag, stan_przed, stan_po) values (new.art_id, new.nr_mag, coalesce(old.stan, 0), new.stan);
    end if;
    return null;
end $$;
create or replace trigger stan_magazynowy_hist after insert or update on stan_magazynowy for each row execute function zapisz_zmiane_stanu();

-- WSCeny, WSRotacja, WSMCOnlineCennik: VAT rate labels and fiscal codes, warehouse purchase prices, clearance flag, partner currency numbers
alter table stawka_vat add column if not exists domyslna char(1) not null default 'N';
alter table stawka_vat add column if not exists oznaczenie varchar(20);
alter table stawka_vat add column if not exists fisk_char varchar(10);
alter table stawka_vat add column if not exists fisk_int varchar(10);
create unique index if not exists stawka_vat_oznaczenie on stawka_vat (oznaczenie);
update stawka_vat set domyslna = 'T' where nr_stawki = 1 and not exists (select 1 from stawka_vat where domyslna = 'T');
alter table stan_magazynowy add column if not exists cena_zak_fifo numeric(12,2);
alter table stan_magazynowy add column if not exists cena_zak_ostatnia numeric(12,2);
alter table stan_magazynowy add column if not exists cena_zak_srednia numeric(12,2);
alter table artykul add column if not exists wyprzedaz char(1) not null default 'N';
alter table waluta add column if not exists nr_waluty_mp int;

-- WSMagazyn: location dictionary, articles on locations and location consistency
-- mag_id: the article's record in a warehouse; lada: the counter, zwroty: returns, komis: consignment, komis_temp: the temporary
-- consignment location, zwrot_tymcz: temporary returns. lokalizacja_hist.operacja also D (put on; stan: the stock put) and S (stock set; stan: before)
alter table stan_magazynowy add column if not exists mag_id serial unique;
alter table lokalizacja add column if not exists kolejnosc int not null default 0, add column if not exists opis varchar(200),
    add column if not exists kod_kreskowy varchar(50), add column if not exists komis char(1) not null default 'N',
    add column if not exists lada char(1) not null default 'N', add column if not exists zwroty char(1) not null default 'N',
    add column if not exists komis_temp char(1) not null default 'N', add column if not exists zwrot_tymcz char(1) not null default 'N';

-- WSMagazyn: goods issue, issue shortages, issue/receipt printing, receipts and cancelled warehouse documents
-- wydanie: the issue of a WZ; status 0 to issue, 1 being picked, 2 issued (czas_statusu: the last status change)
create table if not exists wydanie (
    wydanie_id serial primary key,
    dokmag_id int not null unique references dokument_magazynowy on delete cascade,
    status int not null default 0,
    priorytet int not null default 0,
    uzyt_id int,
    weryfikowal int,
    czas timestamp not null default now(),
    czas_statusu timestamp
);
-- uwzgledniony 'T': the WZ position was already reduced by the shortage (UwzglednnijBrakiWZ)
create table if not exists wydanie_brak (
    brak_id serial primary key,
    wydanie_id int not null references wydanie on delete cascade,
    pozmag_id int not null references dokmag_pozycja on delete cascade,
    ilosc numeric(12,3) not null,
    uwzgledniony char(1) not null default 'N',
    uzyt_id int,
    czas timestamp not null default now()
);
-- rodzaj_dok: 1 WZ, 2 PZ; dokument_magazynowy.status: N new, Z approved (a PZ received onto stock), A cancelled
create table if not exists dokument_anulowany (
    rodzaj_dok int not null,
    dok_id int not null,
    uzyt_id int,
    uwagi text,
    czas timestamp not null default now(),
    primary key (rodzaj_dok, dok_id)
);
alter table dokument_magazynowy add column if not exists nr_waluty int not null default 1;
-- parametry: print options for the print program (CMR: rodzaj_wydruku|stan_przed|stan_po|znacznik)
alter table kolejka_wydruku add column if not exists priorytet int not null default 0;
alter table kolejka_wydruku add column if not exists parametry text;
-- zwroty 'T': the warehouse's returns location

-- WSMagazyn: warehouses (main, terminal and active flags), article stock data, terminal-app versions, terminal locks of documents
alter table magazyn add column if not exists skrot varchar(20);
alter table magazyn add column if not exists glowny char(1) not null default 'N';
alter table magazyn add column if not exists terminal char(1) not null default 'N';
alter table magazyn add column if not exists aktywny char(1) not null default 'T';
alter table stan_magazynowy add column if not exists stan_rezerwacji numeric(12,3) not null default 0;
alter table stan_magazynowy add column if not exists stan_wz numeric(12,3) not null default 0;
alter table stan_magazynowy add column if not exists stan_max numeric(12,3) not null default 0;
alter table stan_magazynowy add column if not exists stan_min numeric(12,3) not null default 0;
alter table stan_magazynowy add column if not exists lokalizacja text;
alter table stan_magazynowy add column if not exists uzyt_id int;
alter table dokument_magazynowy add column if not exists blokada_terminal char(1) not null default 'N';

-- sciezka: the local folder that WSTerminal serves the version's files from
create table if not exists terminal_wersja (
    wersja_id serial primary key,
    aplikacja varchar(100) not null,
    nr_wersji varchar(50) not null,
    sciezka varchar(500),
    data_wersji date,
    zaktualizowano text,
    unique (aplikacja, nr_wersji)
);

-- a terminal's report of its update to a version
create table if not exists terminal_aktualizacja (
    wersja_id int not null references terminal_wersja on delete cascade,
    ip varchar(50),
    pc varchar(100),
    zaktualizowano text,
    data timestamp not null default now()
);

-- WSMagazyn: return protocols (zwrot, status: 0 open, then as UstawStatusProtokoluZwrotu sets it) with positions;
-- a position may be linked to a correction position (pozkor_id, ilosc_kor, mag_sp 'T' booked on the sales warehouse)
-- and has a status 'N' open / 'T' settled; waybills (LP, rodzaj 'L') of a route (tr_id) with their corrections
-- (rodzaj 'K', doklp_id_zrodlo); a position carries the WZ taken (wydanie_id = dokmag_id) and its sales document
create table if not exists zwrot (
    zwrot_id serial primary key,
    kontr_id int not null references kontrahent on delete cascade,
    filia_id int,
    uzyt_id int,
    status int not null default 0,
    data timestamp not null default now()
);
create table if not exists zwrot_pozycja (
    pozzwr_id serial primary key,
    zwrot_id int not null references zwrot on delete cascade,
    art_id int not null references artykul,
    ilosc numeric(12,3) not null,
    pozkor_id int,
    ilosc_kor numeric(12,3),
    mag_sp char(1),
    status char(1) not null default 'N'
);
alter table zwrot add column if not exists status_przyjecia int;
alter table zwrot add column if not exists zatwierdzil int;
alter table zwrot add column if not exists czas_zatwierdzenia timestamp;
-- what the contractor bought of the article in the branch (corrections left out) less what is on its return protocols there
create or replace function ilosc_do_zwrotu(a int, k int, f int) returns numeric language sql stable as $$
    select coalesce((select sum(p.ilosc) from dokument_pozycja p join dokument d using (dok_id)
        where p.art_id = a and d.kontr_id = k and d.filia_id = f and d.dok_id_korygowany is null), 0)
      - coalesce((select sum(z.ilosc) from zwrot_pozycja z join zwrot r using (zwrot_id)
        where z.art_id = a and r.kontr_id = k and r.filia_id = f), 0)
$$;
-- the route (tr_id) and delivery (dost_id) a WZ travels by; skanowany 'T' once its picking scan is finished
alter table dokument_magazynowy add column if not exists tr_id int;
alter table dokument_magazynowy add column if not exists dost_id int;
alter table dokument_magazynowy add column if not exists skanowany char(1) not null default 'N';
create table if not exists lista_przewozowa (
    doklp_id serial primary key,
    rodzaj char(1) not null default 'L',
    doklp_id_zrodlo int references lista_przewozowa on delete cascade,
    tr_id int,
    filia_id int,
    uzyt_id int,
    pc varchar(100),
    uwagi text,
    data timestamp not null default now()
);
create table if not exists lista_przewozowa_pozycja (
    pozlp_id serial primary key,
    doklp_id int not null references lista_przewozowa on delete cascade,
    wydanie_id int,
    doksp_id int references dokument on delete set null,
    do_zaplaty numeric(12,2) not null default 0,
    do_zaplaty_przed numeric(12,2),
    pozlp_id_zrodlo int references lista_przewozowa_pozycja on delete cascade
);

-- WSDokument: Tax Free, Xpertis reconciliation, KSeF and split payment
-- Tax Free documents for receipts (doksp_id, dokument typ 'PG') issued to travellers (passport data); a receipt position is on
-- one Tax Free document at most; rozliczony 'T' settled (then it can't be removed); a traveller with documents is only deactivated
create table if not exists taxfree_kontrahent (
    tf_kontr_id serial primary key,
    nazwisko varchar(100),
    imie varchar(100),
    panstwo varchar(100),
    kod varchar(20),
    miasto varchar(100),
    ulica varchar(200),
    nr_paszportu varchar(50),
    uzyt_id int,
    aktywny char(1) not null default 'T'
);
create table if not exists taxfree (
    tf_id serial primary key,
    filia_id int,
    numer varchar(50),
    doksp_id int not null references dokument on delete cascade,
    data_wystawienia date not null default current_date,
    tf_kontr_id int references taxfree_kontrahent,
    uzyt_id int,
    rozliczony char(1) not null default 'N',
    wydrukow int not null default 0,
    uzyt_id_wydruku int,
    data_wydruku timestamp
);
create table if not exists taxfree_pozycja (
    tf_id int not null references taxfree on delete cascade,
    poz_id int not null references dokument_pozycja on delete cascade,
    ilosc numeric(12,3) not null
);
-- the documents booked in the Xpertis accounting system, as its import leaves them (kwota: net value)
create table if not exists xpertis_dokument (
    numer varchar(50) not null,
    typ varchar(5) not null,
    data date not null,
    kwota numeric(12,2) not null,
    import timestamp not null default now()
);
-- KSeF number of a sales document, or the sending error; mpp 'T': split payment
alter table dokument add column if not exists ksef_numer varchar(50);
alter table dokument add column if not exists ksef_blad text;
alter table dokument add column if not exists mpp char(1) not null default 'N';

-- WSDokument: receipts and invoices, proformas (typ 'PF'), corrections (FK; in preparation until issued) and collective
-- corrections (FKZ), MM transfers (typ 'MM': from filia_id/nr_mag to filia_docel_id/nr_mag_docel, issued with a WZ at the
-- source and a PZ at the target). w_przygotowaniu 'T': not issued yet; dok_id_zrodlowy: the receipt an invoice was made for;
-- dok_id_zbiorczy: the FKZ of a correction; wartosc_kasy: the cash paid with an FKZ; wydrukow: prints of the document
alter table dokument add column if not exists w_przygotowaniu char(1) not null default 'N',
    add column if not exists fiskalny char(1) not null default 'N', add column if not exists uwagi text,
    add column if not exists drukowanie_uwag char(1) not null default 'N', add column if not exists skonto numeric(12,2) not null default 0,
    add column if not exists sposob_plat_id int, add column if not exists wartosc_kasy numeric(12,2),
    add column if not exists wydrukow int not null default 0, add column if not exists dok_id_zrodlowy int,
    add column if not exists dok_id_zbiorczy int, add column if not exists filia_docel_id int, add column if not exists nr_mag_docel int;

-- WSDokument: numbering, printing, header editing and WZ priorities
-- numeracja: registers num_id, each with one numbering per kind (F invoice, P receipt, R reservation, T basket, A invoice
-- correction; other kinds such as WZ get one on first use); format: {N} number, {RRRR}/{RR} year, {MM} month, {F} branch;
-- zerowanie: R yearly, M monthly, N never; numer: the last number given (on okres); domyslny 'T': the kind's default register.
-- A branch numbers in its register filia.num_id, else in the kind's default one (else register 1).
create table if not exists numeracja (
    num_id int not null,
    rodzaj varchar(5) not null,
    format varchar(50) not null,
    zerowanie char(1) not null default 'R',
    numer int not null default 0,
    okres date not null default current_date,
    domyslny char(1) not null default 'N',
    primary key (num_id, rodzaj)
);
alter table filia add column if not exists num_id int;
create or replace function nastepny_numer(r text, f int) returns text language sql as $$
    insert into numeracja as n (num_id, rodzaj, format, numer)
    values (coalesce((select num_id from filia where filia_id = f), (select num_id from numeracja where rodzaj = r and domyslny = 'T' limit 1), 1), r, r || '/{N}/{RRRR}', 1)
    on conflict (num_id, rodzaj) do update set okres = current_date, numer = case when n.zerowanie = 'N' or
        to_char(n.okres, case n.zerowanie when 'M' then 'YYYYMM' else 'YYYY' end) = to_char(current_date, case n.zerowanie when 'M' then 'YYYYMM' else 'YYYY' end)
        then n.numer + 1 else 1 end
    returning replace(replace(replace(replace(replace(n.format, '{N}', n.numer::text), '{RRRR}', to_char(n.okres, 'YYYY')), '{RR}', to_char(n.okres, 'YY')),
        '{MM}', to_char(n.okres, 'MM')), '{F}', coalesce((select skrot from filia where filia_id = f), ''))
$$;
-- header fields of sales (dokument) and warehouse documents; wydrukow: printed copies; zmienil: the last editor;
-- dod_sposob_plat_id/dod_wartosc: the additional payment method of a sales document and its amount
alter table dokument add column if not exists termin_platnosci date,
    add column if not exists nr_faktora int, add column if not exists tytul_korekty_id int, add column if not exists tytul_korekty text,
    add column if not exists pochodzenie_korekty text, add column if not exists nr_fak_dostawcy varchar(50), add column if not exists data_transakcji date,
    add column if not exists pomijany_rotacja char(1) not null default 'N',
    add column if not exists zmienil int, add column if not exists dod_sposob_plat_id int, add column if not exists dod_wartosc numeric(12,2);
-- komisowa: consignment WZ; zbiorcze_wydanie 'T': part of a multi-issue; odbior_osobisty 'T': collected by the customer
alter table dokument_magazynowy add column if not exists sposob_plat_id int, add column if not exists termin_platnosci date,
    add column if not exists uwagi text, add column if not exists drukowanie_uwag char(1) not null default 'N', add column if not exists nr_fak_dostawcy varchar(50),
    add column if not exists data_transakcji date, add column if not exists docelowo varchar(10), add column if not exists zbiorcze_wydanie char(1) not null default 'N',
    add column if not exists auto_fa varchar(10), add column if not exists komisowa char(1) not null default 'N', add column if not exists odbior_osobisty char(1) not null default 'N',
    add column if not exists specjalna char(1) not null default 'N', add column if not exists trasa_odbior varchar(100), add column if not exists numer_przewozowy varchar(100),
    add column if not exists priorytet_id int, add column if not exists wydrukow int not null default 0, add column if not exists zmienil int;
create table if not exists priorytet_wz (
    priorytet_id serial primary key,
    kolejnosc int not null default 0,
    nazwa varchar(50) not null unique,
    opis text
);
-- deliveries (dzien: ISO weekday 1-7, 0 every day) and the contractors' deliveries on routes (tr_id)
create table if not exists dostawa (
    dost_id serial primary key,
    nazwa varchar(100),
    godzina time not null,
    dzien int not null default 0
);
create table if not exists kontrahent_dostawa (
    kontr_id int not null references kontrahent on delete cascade,
    tr_id int,
    dost_id int not null references dostawa on delete cascade,
    primary key (kontr_id, dost_id)
);

-- WSDokument: article turnover, document browser, customer's documents and WZ reports
-- uwagi: the remarks; wydrukow: copies printed (0: not printed yet); skonto: the early-payment discount (%); docelowo: where a WZ
-- goes; external_id: the web shop's id (an RZ with one is an internet reservation); reklamowa 'T': a complaint reservation
alter table dokument_magazynowy add column if not exists external_id varchar(100), add column if not exists reklamowa char(1) not null default 'N';

-- WSDokument: WZ scan check, WZ invoicing and splitting, change of contractor, sources of supplier returns
-- skanowanie_wz: the quantities scanned on WZ positions (a row per scan); skanowal: who finished the WZ scan; kurs: the
-- currency rate; kontr_skrot, fiks: the supplier as the PZ names it; zmienil: the last changer; pozmag_id_zrodlo: the PZ
-- position that a supplier-return (WZD) or PZ-correction (PZK, ilosc: the change) position refers to
alter table dokument_magazynowy add column if not exists skanowal int, add column if not exists kurs numeric(12,4) not null default 1,
    add column if not exists kontr_skrot varchar(40), add column if not exists fiks varchar(20);
alter table dokmag_pozycja add column if not exists pozmag_id_zrodlo int references dokmag_pozycja on delete set null;
create table if not exists skanowanie_wz (
    pozmag_id int not null references dokmag_pozycja on delete cascade,
    ilosc numeric(12,3) not null,
    uzyt_id int,
    czas timestamp not null default now()
);

-- WSDokument: opening documents, lookups, edit locks and the WSAPI download log (the header columns read here, skonto,
-- sposob_plat_id, data_transakcji, dok_id_zbiorczy, docelowo, external_id, come with the other WSDokument parts)
-- automatyczny 'T': a WZD made automatically; dokmag_id_zrodlowy: the document this one was made from (a ZD from a PZ)
alter table dokument_magazynowy add column if not exists automatyczny char(1) not null default 'N',
    add column if not exists dokmag_id_zrodlowy int references dokument_magazynowy on delete set null;
-- a document's annotations (mag: of a warehouse document): from the dictionary (adn_id, its text copied) or free text (no adn_id)
create table if not exists dokument_adnotacja (
    dokadn_id serial primary key,
    dok_id int not null,
    mag boolean not null,
    adn_id int references adnotacja on delete set null,
    tekst text
);
-- edit locks (rodzaj: the client's document kind, upper-case) and the released ones that were to be logged
create table if not exists blokada_dokumentu (
    dok_id int not null,
    rodzaj varchar(10) not null,
    uzyt_id int,
    data timestamp not null default now(),
    primary key (dok_id, rodzaj)
);
create table if not exists blokada_dokumentu_hist (
    dok_id int not null,
    rodzaj varchar(10) not null,
    uzyt_id int,
    data timestamp,
    zwolnil int,
    data_zwolnienia timestamp not null default now()
);
-- documents downloaded by WSAPI clients (rodzaj: the type the client names); zakonczone 'T': the client confirmed the download
create table if not exists pobranie_dokumentu (
    pobranie_id serial primary key,
    dok_id int not null,
    rodzaj varchar(20) not null,
    kontr_id int,
    ip varchar(50),
    data timestamp not null default now(),
    zakonczone char(1) not null default 'N'
);

-- WSPozycje: sale↔delivery source links and margin, article programmes and contests, PH returns and return protocols
-- pozmag_id_dost: the PZ position a sales position was sold from; marza: its price less that purchase price (else the
-- article's cena_zakupu); zmienil: the last changer; motoprofit_segment/_mnoznik: the customer's MotoProfit data on a
-- MotoProfit article's position. artykul.motoprofit, ekoprofit, nzw 'T': the article is in that programme
alter table dokument_pozycja add column if not exists pozmag_id_dost int references dokmag_pozycja on delete set null,
    add column if not exists marza numeric(12,2), add column if not exists zmienil int,
    add column if not exists motoprofit_segment varchar(20), add column if not exists motoprofit_mnoznik numeric(9,4);
alter table artykul add column if not exists motoprofit char(1) not null default 'N',
    add column if not exists ekoprofit char(1) not null default 'N', add column if not exists nzw char(1) not null default 'N';
-- contests on the articles of some prefixes in a period; a mark per sales position that counts in a contest
create table if not exists konkurs (
    konkurs_id serial primary key,
    nazwa varchar(100) not null,
    data_od date not null,
    data_do date not null,
    prefiksy varchar(20)[] not null default '{}'
);
create table if not exists konkurs_znacznik (
    konkurs_id int not null references konkurs on delete cascade,
    poz_id int not null references dokument_pozycja on delete cascade,
    ilosc numeric(12,3) not null,
    wartosc numeric(12,2) not null,
    czas timestamp not null default now(),
    primary key (konkurs_id, poz_id)
);
-- returns collected by sales reps (PH) on a WZD's positions (status: the client's codes) and their protocols
create table if not exists protokol_zwrotu_ph (
    protokol_id serial primary key,
    kontr_id int not null references kontrahent on delete cascade,
    uzyt_id int,
    data timestamp not null default now(),
    rozliczony char(1) not null default 'N'
);
create table if not exists zwrot_ph (
    zwrot_ph_id serial primary key,
    wzd_id int not null references dokument_magazynowy on delete cascade,
    pozmag_id int not null references dokmag_pozycja on delete cascade,
    kontr_id int not null references kontrahent on delete cascade,
    art_id int not null references artykul,
    ilosc numeric(12,3) not null default 0,
    status int not null default 0,
    protokol_id int references protokol_zwrotu_ph on delete set null
);

-- WSPozycje: pending delivery positions, return-document positions, MM positions
-- pozycja_oczekujaca: an article (art_id) awaited from the supplier kontr_id in the branch filia_id; pozmag_id: the PZ position it
-- was received on (null: still pending). A delivery is a PZD (the supplier's delivery document; komisowa 'T': consignment) whose
-- positions are received on PZ positions (pozmag_id_zrodlo: the PZD position); a supplier-return WZD's positions point at the PZ
-- positions the goods came from. dokmag_pozycja.docelowo: where a position's goods go; zmienil: its last editor
alter table pozycja_oczekujaca add column if not exists filia_id int, add column if not exists art_id int references artykul on delete cascade,
    add column if not exists pozmag_id int references dokmag_pozycja on delete set null;
alter table dokmag_pozycja add column if not exists docelowo varchar(10), add column if not exists zmienil int;

-- WSPozycje: editing positions, corrections of positions, position history and deleted WZ positions
-- dokmag_pozycja: rabat (%), nr_stawki (VAT), nazwa (the name printed), sztywna_cena 'T' (fixed price), docelowo, uwagi, specjalna,
-- niezwracalny, lada 'T' (collected at the counter), kaucja 'T' (a deposit position), zmienil (the last editor; kept in the history)
alter table dokmag_pozycja add column if not exists rabat numeric(9,2) not null default 0, add column if not exists nr_stawki int not null default 1,
    add column if not exists nazwa varchar(200), add column if not exists sztywna_cena char(1) not null default 'N',
    add column if not exists uwagi text, add column if not exists specjalna char(1) not null default 'N', add column if not exists niezwracalny char(1) not null default 'N',
    add column if not exists lada char(1) not null default 'N', add column if not exists kaucja char(1) not null default 'N';
-- poz_id_korygowana: the position that a correction position corrects; korekta 'I' (ilosc: the change of quantity, cena: the price)
-- or 'C' (cena: the change of price, ilosc: the quantity after the correction)
alter table dokument_pozycja add column if not exists rabat numeric(9,2) not null default 0, add column if not exists nazwa varchar(200),
    add column if not exists sztywna_cena char(1) not null default 'N', add column if not exists korekta char(1),
    add column if not exists poz_id_korygowana int references dokument_pozycja on delete cascade;
-- changes of warehouse-document positions field by field (uzyt_id: zmienil), and WZ positions removed (zeskanowano: the quantity scanned)
create table if not exists dokmag_pozycja_hist (
    pozmag_id int not null,
    data timestamp not null default now(),
    uzyt_id int,
    kolumna varchar(50) not null,
    wartosc_stara text,
    wartosc_nowa text
);
create index if not exists dokmag_pozycja_hist_poz on dokmag_pozycja_hist (pozmag_id);
create table if not exists dokmag_pozycja_usunieta (
    pozmag_id int primary key,
    dokmag_id int not null,
    art_id int not null,
    ilosc numeric(12,3) not null,
    cena numeric(12,2) not null,
    zeskanowano numeric(12,3) not null,
    uzyt_id int,
    czas timestamp not null default now(),
    powod text
);
create or replace function zapisz_zmiane_pozycji() returns trigger language plpgsql as $$
begin
    if tg_op = 'DELETE' then
        insert into dokmag_pozycja_usunieta (pozmag_id, dokmag_id, art_id, ilosc, cena, zeskanowano, uzyt_id)
        select old.pozmag_id, old.dokmag_id, old.art_id, old.ilosc, old.cena, coalesce((select sum(ilosc) from skanowanie_wz where pozmag_id = old.pozmag_id), 0), old.zmienil
        from dokument_magazynowy where dokmag_id = old.dokmag_id and rodzaj = 'WZ';
        return old;
    end if;
    insert into dokmag_pozycja_hist (pozmag_id, uzyt_id, kolumna, wartosc_stara, wartosc_nowa)
    select new.pozmag_id, new.zmienil, n.key, o.value, n.value from jsonb_each_text(to_jsonb(new)) n join jsonb_each_text(to_jsonb(old)) o using (key)
    where n.value is distinct from o.value and n.key <> 'zmienil';
    return new;
end $$;
create or replace trigger dokmag_pozycja_hist before update or delete on dokmag_pozycja for each row execute function zapisz_zmiane_pozycji();

-- WSSprzedaz: sales documents in preparation (WZ positions attached), WZ for invoicing, issuing and cancelling
-- dokument: kurs, id_tabeli_kursu (currency rate), elektroniczny 'T' e-invoice, numer_przewozowy, data_sprzedazy (set on issue);
-- dokument_pozycja: pozmag_id the WZ/RW position it invoices, promocja 'T', ze_stanu 'T' its quantity is taken off the stock of that
-- document's warehouse (by trigger, given back when the position goes or ze_stanu turns 'N'); dokument_anulowany.rodzaj_dok 3: a
-- cancelled sales document; the article USL.TRANSPORT is the transport-cost position
alter table dokument add column if not exists kurs numeric(12,4) not null default 1, add column if not exists id_tabeli_kursu int,
    add column if not exists elektroniczny char(1) not null default 'N', add column if not exists numer_przewozowy varchar(100),
    add column if not exists data_sprzedazy date;
alter table dokument_pozycja add column if not exists pozmag_id int references dokmag_pozycja on delete set null,
    add column if not exists promocja char(1) not null default 'N', add column if not exists ze_stanu char(1) not null default 'N';
create index if not exists dokument_pozycja_pozmag_id on dokument_pozycja (pozmag_id);
insert into artykul (prefiks, indeks, nazwa) values ('USL', 'TRANSPORT', 'Koszt transportu') on conflict do nothing;
create or replace function dokument_pozycja_stan() returns trigger language plpgsql as $$
begin
    insert into stan_magazynowy (art_id, nr_mag, stan) select z.art_id, m.nr_mag, sum(z.ilosc)
    from (select old.pozmag_id, old.art_id, old.ilosc where tg_op <> 'INSERT' and old.ze_stanu = 'T'
        union all select new.pozmag_id, new.art_id, -new.ilosc where tg_op <> 'DELETE' and new.ze_stanu = 'T') z (pozmag_id, art_id, ilosc)
    join dokmag_pozycja p on p.pozmag_id = z.pozmag_id join dokument_magazynowy m on m.dokmag_id = p.dokmag_id where m.nr_mag is not null
    group by z.art_id, m.nr_mag on conflict (art_id, nr_mag) do update set stan = stan_magazynowy.stan + excluded.stan;
    return null;
end $$;
create or replace trigger dokument_pozycja_stan after insert or delete or update of ze_stanu on dokument_pozycja
    for each row execute function dokument_pozycja_stan();

-- WSSprzedaz: reservations (RZ; koszyk 'T': a basket, numbered in register kind T, else R), pending reservations (RZO, register kind
-- RZO) holding only pending items, pending items and lost sales. An RZ line raises stan_magazynowy.stan_rezerwacji of the RZ's warehouse
-- (a kit line, zest_id = art_id, that of the kit's components); a cancelled RZ/RZO has status 'A' and a dokument_anulowany row with rodzaj_dok 3
alter table dokument_magazynowy add column if not exists koszyk char(1) not null default 'N', add column if not exists id_tabeli_kursu int,
    add column if not exists wyslana_mailem char(1) not null default 'N';
-- RZ lines: nazwa the changed name, cena_pln, cena_bez_wyp the price without clearance, cena_zakupu, drukuj_gtu 'T', poz_id_reg the linked regeneration line
alter table dokmag_pozycja add column if not exists cena_pln numeric(12,2),
    add column if not exists cena_bez_wyp numeric(12,2), add column if not exists cena_zakupu numeric(12,2), add column if not exists drukuj_gtu char(1) not null default 'N',
    add column if not exists zest_id int, add column if not exists poz_id_reg int;
-- pending items of a reservation (dokmag_id: RZ or RZO) in its warehouse; dostepna 'T': free stock covers it (AnalizujStatusOczekujacych)
alter table pozycja_oczekujaca add column if not exists dokmag_id int references dokument_magazynowy on delete set null, add column if not exists nr_mag int,
    add column if not exists uwagi text, add column if not exists specjalna char(1) not null default 'N', add column if not exists dostepna char(1) not null default 'N',
    add column if not exists data timestamp not null default now();

-- WSSprzedaz: proformas, deposit and credit notes, reports and deletion logs, stock-taking entries
-- a proforma is a dokument of typ 'PF' numbered in the register kind 'PF'; kurs, id_tabeli: its currency rate and rate table;
-- dokument_pozycja: rabat (%), nazwa (the name printed), sztywna_cena 'T' (fixed price)
alter table dokument add column if not exists id_tabeli int;
-- deposit notes: rodzaj 'NKO' charges the deposit of deposit articles sold (the issue of a sales document with deposit positions
-- should write it); zwrocona 'T': the article came back; a credit note (rodzaj as the client names it, NKU) credits returned NKO
-- positions (nota_poz_id_zrodlo), each once; nr_dostawcy: the supplier's number of the note
create table if not exists nota (
    nota_id serial primary key,
    rodzaj varchar(5) not null,
    numer varchar(50),
    data date not null default current_date,
    filia_id int,
    kontr_id int references kontrahent on delete set null,
    uzyt_id int,
    sposob_plat_id int,
    termin_platnosci date,
    nr_dostawcy varchar(50),
    wydrukow int not null default 0
);
create table if not exists nota_pozycja (
    nota_poz_id serial primary key,
    nota_id int not null references nota on delete cascade,
    art_id int not null references artykul,
    ilosc numeric(12,3) not null,
    cena numeric(12,2) not null default 0,
    zwrocona char(1) not null default 'N',
    nota_poz_id_zrodlo int references nota_pozycja on delete set null
);
-- deletion logs: deleted warehouse documents (rodzaj 'RZ': SkasujRezerwacje should write it; 'PZD': WSDostawa's
-- SkasujDokumentDostawy), uzyt_id: who deleted; deleted positions of prepared sales documents (UsunPozycjeZDokSp and
-- SkasujDokumentSpPrzygotowanie should write it)
create table if not exists dokmag_skasowany (
    dokmag_id int not null,
    rodzaj varchar(5) not null,
    numer varchar(50),
    data date,
    kontr_id int,
    filia_id int,
    wartosc numeric(12,2) not null default 0,
    uzyt_id int,
    czas timestamp not null default now()
);
create table if not exists pozycja_przyg_skasowana (
    poz_id int not null,
    dok_id int not null,
    kontr_id int,
    filia_id int,
    art_id int,
    ilosc numeric(12,3),
    cena numeric(12,2),
    uzyt_id int,
    czas timestamp not null default now()
);

-- WSSprzedaz: deleting WZs and WZ positions, corrections, "-R" documents
-- deleted WZ positions are kept by the trigger in dokmag_pozycja_usunieta (powod: the reason given); kurs, id_tabeli_kursu: the
-- currency rate of a sales document and its rate table; dokument_magazynowy.rodzaj '-R': the stock-taking minus (goods found missing), open 'N'

-- WSDostawa: prices and margins, logistic minimum
-- artykul.cena_bazowa: the article's base price; dokmag_pozycja.cena_zbytu: a PZD line's sale price (UstawMarzeDlaDOstawy: purchase
-- price plus the margin %), cena_bazowa: its base price (null: none). minimum_logistyczne: a contractor's logistic minimum variants
-- (nr 0 the basic one): net value the open RZs since data_utworzenia must reach, dni to the expected shipping date (data_wysylki)
alter table artykul add column if not exists cena_bazowa numeric(12,2) not null default 0;
alter table dokmag_pozycja add column if not exists cena_zbytu numeric(12,2), add column if not exists cena_bazowa numeric(12,2);
alter table dokument_magazynowy add column if not exists data_wysylki date;
create table if not exists minimum_logistyczne (
    kontr_id int not null references kontrahent on delete cascade,
    nr int not null default 0,
    wartosc numeric(12,2) not null,
    dni int not null default 0,
    data_utworzenia timestamp not null default now(),
    primary key (kontr_id, nr)
);

-- WSDostawa: scanning and checking deliveries, the terminal scan queue, delivery confirmation endpoints
-- skanowanie_dostawy: a row per scan of a PZD line (znacznik: the scan's marker, 'S' scanned by article; komis 'T': into consignment;
-- paleta_id: the pallet's delivery); dostawa_plus: surplus goods scanned that are on no line; dostawa_skan: each PZD line with the
-- quantity scanned; dostawa_sprawdzona: a delivery checked (mag_pm: where, 'M' warehouse) by uzyt_id; dokument_magazynowy.do_skanowania
-- 'T': a delivery queued for the terminals (skanowany 'T' once its collective scan is finished); dostawca_potwierdzenie: the supplier's
-- URLs (per branch) that a scanned delivery is confirmed to
create table if not exists skanowanie_dostawy (
    poz_skan_id serial primary key,
    pozmag_id int not null references dokmag_pozycja on delete cascade,
    ilosc numeric(12,3) not null,
    znacznik char(1) not null default 'S',
    komis char(1) not null default 'N',
    paleta_id int,
    uzyt_id int,
    czas timestamp not null default now()
);
create table if not exists dostawa_plus (
    plus_id serial primary key,
    dokmag_id int not null references dokument_magazynowy on delete cascade,
    ilosc int not null,
    opis text,
    paleta_id int,
    czas timestamp not null default now()
);
create or replace view dostawa_skan as
    select p.pozmag_id, p.dokmag_id, p.art_id, a.prefiks, a.indeks, a.nazwa, p.ilosc,
        coalesce((select sum(s.ilosc) from skanowanie_dostawy s where s.pozmag_id = p.pozmag_id), 0) as zeskanowano
    from dokmag_pozycja p join artykul a on a.art_id = p.art_id;
create table if not exists dostawa_sprawdzona (
    dokmag_id int not null references dokument_magazynowy on delete cascade,
    mag_pm varchar(5) not null,
    uzyt_id int,
    dane_do_akt_pz text,
    czas timestamp not null default now(),
    primary key (dokmag_id, mag_pm)
);
alter table dokument_magazynowy add column if not exists do_skanowania char(1) not null default 'N';
create table if not exists dostawca_potwierdzenie (
    kontr_id int not null references kontrahent on delete cascade,
    filia_id int not null,
    url text not null
);

-- WSDostawa: shortages and surpluses, returns to the supplier (WZD), goods exchange (ZT)
-- dokument_magazynowy.braki 'T': a shortage WZD of the delivery dokmag_id_zrodlowy (its lines point at the delivery lines missing);
-- nr_dok_powiazanego: the related document's number; a ZT holds the incoming lines, its WZD (dokmag_id_zrodlowy = ZT) the outgoing ones
-- and its PZ (dokmag_id_zrodlowy = ZT) receives the ZT lines; dokmag_pozycja.ilosc_plus: surplus found on a delivery line;
-- dokmag_skasowany.uwagi: the reason given (deleted shortage WZDs are logged with rodzaj 'WZD')
alter table dokument_magazynowy add column if not exists braki char(1) not null default 'N', add column if not exists nr_dok_powiazanego varchar(100);
alter table dokmag_pozycja add column if not exists ilosc_plus numeric(12,3) not null default 0;
alter table dokmag_skasowany add column if not exists uwagi text;

-- WSDostawa: supplier symbol map, online/MPF suppliers, delivery lookups, inbound history
-- (the supplier symbol map is artykul_dostawca) dostawca_online: a supplier served online in a branch, rodzaj 'I' internet supplier,
-- 'S' asked for stock and prices, 'M' the MPF supplier; adres_ws1/2: its service addresses, fiks/motonet/pin: the login data
create table if not exists dostawca_online (
    kontr_id int not null references kontrahent on delete cascade,
    filia_id int not null references filia on delete cascade,
    rodzaj char(1) not null,
    adres_ws1 varchar(200),
    adres_ws2 varchar(200),
    fiks varchar(20),
    motonet varchar(20),
    pin varchar(20),
    primary key (kontr_id, filia_id, rodzaj)
);
-- inbound history of delivery (PZD) positions (pozmag_id) by document number; potwierdzone 'T': confirmed
create table if not exists przyjecie_historia (
    przyj_id serial primary key,
    numer_dokumentu varchar(50) not null,
    pozmag_id int not null references dokmag_pozycja on delete cascade,
    art_id int not null,
    ilosc numeric(12,3) not null default 0,
    potwierdzone char(1) not null default 'N',
    uzyt_id int not null default 0,
    czas timestamp not null default now()
);

-- WSDostawa: PZD header, delivery lines, receiving onto PZ
-- a PZD's header: wartosc/netto/vat (the supplier's totals), elektroniczny 'T', rodzaj_pz (the client's kind, e.g. 'S', 'P'), zerowy_vat,
-- wz_komis, kontrola_detalu, marza_narzut 'T' flags, numer_ksef; w_trakcie_przyjecia 'T': being received on partial PZs during the delivery.
-- PZD lines: ilosc_w_dostawie (the supplier's quantity), cena_zbytu, cena_bazowa; poz_id_reg: the line's regeneration line
alter table dokument_magazynowy add column if not exists wartosc numeric(12,2), add column if not exists netto numeric(12,2),
    add column if not exists vat numeric(12,2), add column if not exists elektroniczny char(1) not null default 'N', add column if not exists rodzaj_pz char(1),
    add column if not exists zerowy_vat char(1) not null default 'N', add column if not exists wz_komis char(1) not null default 'N',
    add column if not exists kontrola_detalu char(1) not null default 'N', add column if not exists marza_narzut char(1) not null default 'N',
    add column if not exists numer_ksef varchar(100), add column if not exists w_trakcie_przyjecia char(1) not null default 'N';
alter table dokmag_pozycja add column if not exists ilosc_w_dostawie numeric(12,3);
-- WSZamowienie: order headers (user, guid, status and its date, special flag, customer ordered for, notes) and lines (warehouse,
-- price, status, source, quantities ordered/sent/confirmed/from MP, substitute article); edit locks are blokada_dokumentu rows of rodzaj 'ZAM'
alter table zamowienie add column if not exists uzyt_id int, add column if not exists guid varchar(50), add column if not exists status int not null default 0,
    add column if not exists data_statusu timestamp, add column if not exists specjalne char(1) not null default 'N',
    add column if not exists kontr_id_zam int, add column if not exists uwagi text;
alter table zamowienie_pozycja add column if not exists poz_id serial, add column if not exists nr_magazynu int, add column if not exists cena numeric(12,2) not null default 0,
    add column if not exists status int not null default 0, add column if not exists zrodlo varchar(50), add column if not exists uzyt_id int,
    add column if not exists uwagi text, add column if not exists uzyt_id_rzo int, add column if not exists ilosc_zamowiona numeric(12,3) not null default 0,
    add column if not exists ilosc_potw numeric(12,3) not null default 0, add column if not exists ilosc_mp int not null default 0, add column if not exists art_id_zast int;

-- WSTrasyDostawy: routes, delivery slots, customer deliveries and codes per route, route-with-deliveries templates
-- trasa: a route (tr_id as dokument_magazynowy.tr_id and kontrahent_dostawa.tr_id hold it); przewoznik: the carrier's name only.
-- dostawa: opis, rodzaj (the client's kind), symbol (unique); kontrahent_dostawa.komentarz; trasa_kod: a customer's code on a route
-- ('' cleared); szablon_trasy: templates of routes (szablon_trasa) with their deliveries (szablon_dostawa)
create table if not exists trasa (
    tr_id serial primary key,
    symbol varchar(20) unique,
    nazwa varchar(100),
    opis text,
    priorytet int,
    przewoznik varchar(100)
);
alter table dostawa add column if not exists opis text, add column if not exists rodzaj char(1), add column if not exists symbol varchar(20);
create unique index if not exists dostawa_symbol on dostawa (symbol);
alter table kontrahent_dostawa add column if not exists komentarz text;
create table if not exists trasa_kod (
    tr_id int not null references trasa on delete cascade,
    kontr_id int not null references kontrahent on delete cascade,
    kod varchar(20) not null,
    uzyt_id int,
    data timestamp not null default now(),
    primary key (tr_id, kontr_id)
);
create table if not exists szablon_trasy (
    szablon_id serial primary key,
    nazwa varchar(100)
);
create table if not exists szablon_trasa (
    szablon_id int not null references szablon_trasy on delete cascade,
    tr_id int not null references trasa on delete cascade,
    primary key (szablon_id, tr_id)
);
create table if not exists szablon_dostawa (
    szablon_id int not null,
    tr_id int not null,
    dost_id int not null references dostawa on delete cascade,
    primary key (szablon_id, tr_id, dost_id),
    foreign key (szablon_id, tr_id) references szablon_trasa on delete cascade
);

-- WSZamowienie: order proposals, online supplier setup, supplier account numbers, online order responses
-- artykul.opakowanie: the quantity in a package (proposals rounded up to it); dostawca_online: dos_id the record's id, aktywny,
-- pobierz_dok 'T' flags, edi_mp_ref/edi_std the EDI settings (sprawdzStanCene 'T' keeps a twin row rodzaj 'S'); kontrahent.nr_interfejsu:
-- the online interface a supplier is reached by; dostawca_numery: the supplier's login accounts (glowne 'T' the main one), the account an
-- order uses is zamowienie.dostnumery_id; zamowienie_odpowiedz: the supplier's online answer per order line (poz_id)
alter table artykul add column if not exists opakowanie numeric(12,3);
alter table kontrahent add column if not exists nr_interfejsu int;
alter table dostawca_online add column if not exists dos_id serial unique, add column if not exists aktywny char(1) not null default 'T',
    add column if not exists pobierz_dok char(1) not null default 'N', add column if not exists edi_mp_ref varchar(50), add column if not exists edi_std varchar(50);
create table if not exists dostawca_numery (
    dostnumery_id serial primary key,
    dos_id int not null references dostawca_online (dos_id) on delete cascade,
    fiks varchar(20),
    motonet varchar(20),
    pin varchar(20),
    glowne char(1) not null default 'N'
);
alter table zamowienie add column if not exists dostnumery_id int;
create table if not exists zamowienie_odpowiedz (
    poz_id int primary key,
    ilosc numeric(12,3),
    cena numeric(12,2),
    data_dostawy timestamp,
    komunikat text,
    czas timestamp not null default now()
);

-- WSKasa: cash reports, internal registers, cash documents (KP/KW) and their lines
-- raport_kasowy: main cash report of register nr_kasy in a branch, stan O open / Z closed, one open per branch and register
create table if not exists raport_kasowy (rap_id serial primary key, nr_kasy int not null, filia_id int, uzyt_id int, stan char(1) not null default 'O',
    data_otw timestamp not null default now(), data_zam timestamp, uzyt_zam_id int);
create unique index if not exists raport_kasowy_otwarty on raport_kasowy (filia_id, nr_kasy) where stan = 'O';
-- kasa_wew: internal registers (their K+ twin and its SERVICE_DESK register are outside) of workstation pc_id under main register kasa_gl_id
create table if not exists kasa_wew (kasawew_id serial primary key, nazwa varchar(100) not null, pc_id varchar(100), filia_id int, kasa_gl_id int, unique (filia_id, nazwa));
-- raport_kasowy_wew: internal sub-report of an internal register within main report rap_gl_id
create table if not exists raport_kasowy_wew (rapwew_id serial primary key, kasawew_id int not null references kasa_wew, rap_gl_id int references raport_kasowy,
    uzyt_id int, stan char(1) not null default 'O', data_otw timestamp not null default now(), data_zam timestamp);
-- dokument_kasowy: rodzaj P (KP) / W (KW), dok_nr from nastepny_numer('K' || rodzaj, filia_id); usuniety 'T': deleted; zmienil: last editor
create table if not exists dokument_kasowy (dok_id serial primary key, dok_nr varchar(50), rap_id int references raport_kasowy, rapwew_id int, rodzaj char(1) not null,
    status char(1), kontr_id int, uzyt_id int, filia_id int, data timestamp not null default now(), uwagi text, przygotowanie char(1) not null default 'N',
    dokid_old int, usuniety char(1) not null default 'N', zmienil int);
-- dokument_kasowy_pozycja: doksp_id is the sales document (dokument) whose receivable (wierzytelnosc by kontr_id, nr_dokumentu) the line pays
create table if not exists dokument_kasowy_pozycja (poz_id serial primary key, dok_id int not null references dokument_kasowy on delete cascade, poz_nr int not null,
    opis text, wartosc numeric(12,2) not null, doksp_id int, uzyt_id int, usunieta char(1) not null default 'N');

-- WSWierzytelnosc: receivable date and waybill number, payments (splata), deleted payments (splata_skasowana, read by WSKasa), customer overpayment
alter table wierzytelnosc add column if not exists data date not null default current_date;
alter table wierzytelnosc add column if not exists numer_przewozowy varchar(50);
alter table kontrahent add column if not exists nadplata numeric(12,2) not null default 0;

create table if not exists splata (
    splata_id serial primary key,
    wierz_id int not null references wierzytelnosc on delete cascade,
    kwota numeric(12,2) not null,
    kwota_pln numeric(12,2) not null,
    data date not null,
    calkowita char(1) not null default 'N',
    import char(1) not null default 'N',
    uzyt_id int,
    sposob_plat_id int
);

create table if not exists splata_skasowana (
    splata_id int primary key,
    wierz_id int,
    filia_id int,
    kwota numeric(12,2),
    kwota_pln numeric(12,2),
    data date,
    uzyt_id int,
    usunal int,
    data_usuniecia timestamp not null default now()
);

-- WSKasa: cash document browser, transfers between registers, printing and cash reporting
-- protokol_raportowy: funds handed from cash report rap_zrodlo_id to rap_docelowo_id (on a change of contractor), at workstation pc
create table if not exists protokol_raportowy (prot_id serial primary key, rap_zrodlo_id int, rap_docelowo_id int, uzyt_id int, wartosc numeric(12,2) not null,
    filia_id int, pc varchar(100), czas timestamp not null default now());

-- Reports (WSObroty, WSRaport): usluga 'T' marks a service article (labour, transport), kept apart from goods in the
-- turnover and margin reports; regenerations are the articles with regeneracja 'T'
alter table artykul add column if not exists usluga char(1) not null default 'N';

-- WSRemanent: stock-taking (remanent). A snapshot (migawka, remanent_migawka) freezes the stock of a warehouse's
-- articles that match its filter: one remanent_snapshot row (rs_id) per article with stan the system stock then, stan_rez
-- its reserved (RZ) part, policzono the counted quantity (null until counted), blokada the user counting it ("locked"),
-- lok_id the location of a partial or consignment inventory. Scans (remanent_skan) add up to policzono; barcodes that
-- matched no article or the wrong one are kept in remanent_bledny_kod. The differences become remanent documents in
-- dokument_magazynowy, rodzaj '+R' surplus and '-R' shortage, with their lines in dokmag_pozycja (nazwa, sztywna_cena
-- 'T' fixed price); a closed one (status 'Z') has moved the stock.
create table if not exists remanent_migawka (mig_id serial primary key, nr_mag int not null, filia_id int, filtr text,
    data timestamp not null default now(), uzyt_id int, zamknieta char(1) not null default 'N');
create table if not exists remanent_snapshot (rs_id serial primary key, mig_id int not null references remanent_migawka on delete cascade,
    art_id int not null references artykul, nr_mag int not null, stan numeric(12,3) not null default 0, stan_rez numeric(12,3) not null default 0,
    policzono numeric(12,3), cena numeric(12,2) not null default 0, lokalizacja text, lok_id int, blokada int, uwagi text,
    zerowanie char(1) not null default 'N', data_dodania timestamp not null default now());
create table if not exists remanent_skan (rskan_id serial primary key, rs_id int not null references remanent_snapshot on delete cascade,
    art_id int not null, kod varchar(50), ilosc numeric(12,3) not null, uzyt_id int, lok_id int, czas timestamp not null default now());
create table if not exists remanent_bledny_kod (id serial primary key, art_id int, kod varchar(50), uzyt_id int, powod text, nr_mag int,
    czas timestamp not null default now());

-- WSObroty: turnover pre-computed per contractor, branch, warehouse and day (FKN_TabObrotow; ZapiszWartoscTabObrotow,
-- GenerateTurnoversForDate with uzyt_id the generating user, PodsumujWartoscObotow), regeneration ('R') and service ('U')
-- turnover per day, and the warehouse value ledger per warehouse and day (the first row the opening value, later rows increments)
create table if not exists obroty_dzien (kontr_id int not null, filia_id int not null, nr_mag int not null, data date not null, uzyt_id int,
    netto numeric(14,2) not null, marza numeric(14,2) not null, ilosc numeric(14,3) not null, primary key (kontr_id, filia_id, nr_mag, data));
create table if not exists obroty_reg_usl (data date not null, rodzaj char(1) not null, netto numeric(14,2) not null, marza numeric(14,2) not null,
    ilosc numeric(14,3) not null, primary key (data, rodzaj));
create table if not exists magazyn_wartosc (filia_id int not null, nr_mag int not null, data date not null, netto numeric(14,2) not null,
    ilosc numeric(14,3) not null, primary key (filia_id, nr_mag, data));

-- WSRaport: an article's GTU code (gtu_definicja rodzaj 'A') and split-payment flag (mpp 'T') for the GTU/MPP report
alter table artykul add column if not exists gtu varchar(20), add column if not exists mpp char(1) not null default 'N';

-- WSTerminal: delivery put-away, location moves, WZ picking. skanowanie_dostawy.lok_id: the location the scanned goods were put on;
-- dokument_magazynowy.terminal_uzyt_id: who holds the terminal lock (blokada_terminal 'T') of a WZ
alter table skanowanie_dostawy add column if not exists lok_id int;
alter table dokument_magazynowy add column if not exists terminal_uzyt_id int;

-- WSRemanent: partial (per-location) inventory. remanent_lokalizacja: the location's inventory status (no row: 0 none,
-- 1 in progress), the user who started it and when; reset when the location's inventory is closed or reverted.
create table if not exists remanent_lokalizacja (lok_id int primary key references lokalizacja on delete cascade, status int not null default 0,
    uzyt_id int, data timestamp not null default now());

-- WSTerminal: label queue for the outside label-print program (one row per label: the article's barcode; status 'N' waiting)
create table if not exists etykieta_wydruk (etyk_id serial primary key, uzyt_id int, art_id int not null, kod varchar(50) not null,
    status char(1) not null default 'N', czas timestamp not null default now());

-- WSImportEksport: kinds of extra article numbers, ProfiAuto special prices, contractor phone and e-mail (ie-a)
alter table artykul_numer add column if not exists rodzaj int not null default 0;
alter table cena_specjalna add column if not exists profi_auto boolean not null default false;
alter table kontrahent add column if not exists telefon varchar(50), add column if not exists email varchar(100);

-- WSImportEksport: CDN Optima sync queue read by the outside sync program: rodzaj K contractor, D document (typ_dok its
-- kind), C cash report, R the report of a day (data); status N new (the program marks what it took)
create table if not exists optima_kolejka (id serial primary key, rodzaj char(1) not null, obiekt_id int, typ_dok char(1), data date,
    status char(1) not null default 'N', czas timestamp not null default now());

-- WSECommerce: common-address name and invoice address of a shop's contractor (its e-mail is kontrahent.email)
alter table kontrahent add column if not exists adres_nazwa varchar(200),
    add column if not exists fakt_nazwa varchar(200), add column if not exists fakt_miejscowosc varchar(100),
    add column if not exists fakt_kod varchar(10), add column if not exists fakt_panstwo varchar(3);

-- WSReklamacje: market complaints (numer from register REK; status 'T' until changed; usunal: who deleted it), edit locks as
-- blokada_dokumentu rows of kind 'REK'; reklamacja_hist: changes logged by trigger, uzyt_id the deleting user, else the lock holder;
-- dokmag_pozycja.powiazania: comma list of the complaint positions a replacement WZD line was issued for
create table if not exists reklamacja (rekl_id serial primary key, numer varchar(50), data timestamp not null default now(), poz_id int, art_id int,
    kontr_id int, filia_id int, uzyt_id int, numer_fabryczny text, marka text, model text, rok_produkcji text, numer_nadwozia text, numer_silnika text,
    montaz_warsztat text, montaz_adres text, montaz_data date, montaz_stan_licznika int, demontaz_warsztat text, demontaz_adres text, demontaz_data date,
    demontaz_stan_licznika int, opis_wady text, wykrycie_wady text, uwagi text, wymiana_korekta text, czy_zwrot_kosztow numeric(12,2), ilosc numeric(12,3),
    czy_montowane text, uwagi_operator text, numer_dokumentu_sp text, data_sprzedazy date, termin_rozpatrzenia date, status varchar(5) not null default 'T', usunal int);
create table if not exists reklamacja_hist (hist_id serial primary key, rekl_id int not null, data timestamp not null default now(), uzyt_id int,
    kolumna text, wartosc_stara text, wartosc_nowa text);
insert into historia_tabela values (2, 'reklamacja', 'reklamacja_hist', 'rekl_id') on conflict do nothing;
create or replace function zapisz_zmiane_reklamacji() returns trigger language plpgsql as $$
begin
    insert into reklamacja_hist (rekl_id, uzyt_id, kolumna, wartosc_stara, wartosc_nowa)
    select new.rekl_id, coalesce(new.usunal, (select uzyt_id from blokada_dokumentu where dok_id = new.rekl_id and rodzaj = 'REK')), n.key, o.value, n.value
    from jsonb_each_text(to_jsonb(new)) n join jsonb_each_text(to_jsonb(old)) o using (key) where n.value is distinct from o.value;
    return new;
end $$;
create or replace trigger reklamacja_hist after update on reklamacja for each row execute function zapisz_zmiane_reklamacji();
alter table dokmag_pozycja add column if not exists powiazania text;

-- WSGenerowanieOferty: the offered-article flag of offers (tylko oferowane artykuły)
alter table artykul add column if not exists oferowany char(1) not null default 'T';

-- WSImportEksport: JPK files (the tax office code KodUrzedu and the taxpayer's e-mail of the JPK headers; set the real ones)
insert into ustawienia (nazwa, wartosc) values ('kod_urzedu', '0000'), ('jpk_email', '') on conflict do nothing;

-- WSTerminal: stock-taking scans. remanent_migawka.lok_id: the location of a partial or consignment snapshot (null: a warehouse snapshot)
alter table remanent_migawka add column if not exists lok_id int;

-- WSKomis, WSProfiKomis: consignment branches
-- filia.komis_fiks/komis_motonet: the customer numbers at MP that name a consignment branch; komis_zrodlo_id: its source branch, whose MPF
-- supplier (dostawca_online 'M'), consignment PZD/PZ (komisowa 'T') and sales (pozmag_id_dost) the consignment jobs work on
alter table filia add column if not exists komis_fiks varchar(20), add column if not exists komis_motonet varchar(20),
    add column if not exists komis_zrodlo_id int references filia;

-- WSMotoKlient: the OptiSync program's result of a queue row (ImportLog: status 'T' synchronized, 'B' error with its message in blad)
alter table optima_kolejka add column if not exists blad text;

-- WSMotoKlient: stock & prices, online orders, credit limit. artykul.nr_motonet: the article's Motonet number; kontrahent.limit_kupiecki:
-- the credit limit (used: unpaid receivables); dostawca_online rodzaj 'N': the parent branch's service that a branch's shortages are ordered
-- from, 'G': the GP supplier; ws_log.potwierdzone: when an online order (RZ with its GUID in external_id) was confirmed
alter table artykul add column if not exists nr_motonet varchar(20);
alter table kontrahent add column if not exists limit_kupiecki numeric(12,2) not null default 0;
alter table ws_log add column if not exists potwierdzone timestamp;

-- WSMotoKlient (mk-b): invoices, corrections and WZ for customers; odbior_*: the customer's receipt of a sales document it downloaded as a
-- supplier's invoice (status 'W' received, its IP and time); payment methods paid by card (karta_platnicza) or cash (gotowka)
alter table dokument add column if not exists odbior_status char(1), add column if not exists odbior_ip varchar(50), add column if not exists odbior_data timestamp;
alter table sposob_platnosci add column if not exists karta_platnicza char(1) not null default 'N', add column if not exists gotowka char(1) not null default 'N';

-- WSInne: advances (poz_id 0: on the document), print templates, HTML prints, e-commerce settings
create table if not exists zaliczka (zal_id serial primary key, dok_id int not null, rodzaj_dok varchar(5) not null, poz_id int not null,
    kwota numeric(12,2) not null, data timestamp not null default now(), rozliczona char(1) not null default 'N');
create table if not exists szablon_wydruku (typ varchar(5) primary key, nazwa varchar(99) not null, szablon text not null default '');
insert into szablon_wydruku values ('F', 'Faktura'), ('P', 'Paragon') on conflict do nothing;
alter table dokument add column if not exists html text;
insert into ustawienia values ('wydruk_kopie', '1'), ('wydruk_stopka', ''), ('ecommerce',
    '{"BaseLinkerToken": "", "BaseLinkerRunning": false, "AutomaticOrdering": false, "DiscountProfile": 0}') on conflict do nothing;

-- WSInne: BaseLinker: an article's shop product, variant base (parent_id), SKU and stock JSON; further contractor addresses (rodzaj 0 common, 1 invoice)
create table if not exists artykul_baselinker (art_id int primary key references artykul on delete cascade, product_id int, parent_id int, sku text, stock_config text);
create table if not exists kontrahent_adres (adres_id serial primary key, kontr_id int references kontrahent on delete cascade, rodzaj int, nazwa text, ulica text,
    miejscowosc text, kod text, panstwo text);
alter table kontrahent add column if not exists fakt_ulica varchar(100);

-- WSInne: ustawienia keys lower case (logo_* in Base64, modyfikator_ceny); system_operacyjny: a client PC's system by IP;
-- kontrahent.mupa 'T': a customer of the market's parcel store, mupa_skan: the scanned quantity of its WZ line
alter table sposob_platnosci add column if not exists zadluzajacy bool, add column if not exists posrednik bool, add column if not exists kasa bool,
    add column if not exists wydruk_eko bool, add column if not exists faktura bool, add column if not exists paragon bool, add column if not exists rozliczenia varchar(50),
    add column if not exists korekta_fa bool, add column if not exists korekta_pg bool, add column if not exists natychmiast bool;
create table if not exists system_operacyjny (komputer varchar(100) primary key, nazwa varchar(100) not null);
alter table kontrahent add column if not exists zgoda_rodo char(1) not null default 'N', add column if not exists mupa char(1) not null default 'N';
create materialized view if not exists rodo_opt_in as select kontr_id, skrot, nazwa from kontrahent where zgoda_rodo = 'T';
create materialized view if not exists rodo_opt_out as select kontr_id, skrot, nazwa from kontrahent where zgoda_rodo <> 'T';
create table if not exists mupa_skan (skan_id serial primary key, pozmag_id int not null unique references dokmag_pozycja on delete cascade, ilosc int not null,
    uzyt_id int, data timestamp not null default now());
create table if not exists wms_locations (id serial primary key, nr_mag int not null, nazwa varchar(50));
alter table filia add column if not exists wms_rozdzielenie_wz char(1) not null default 'N', add column if not exists wms_obsluga_magazynowa char(1) not null default 'N';

-- WSInne: online suppliers (uprawnienia: bit mask of actions, dane_polaczenia: FTP adres|login|haslo), interfaces, log
alter table dostawca_online add column if not exists priorytet int not null default 0, add column if not exists uprawnienia int not null default 0,
    add column if not exists dane_polaczenia text;
alter table kontrahent add column if not exists konfiguracja_dostawcy text;
create table if not exists interfejs_dostawcy (nr_interfejsu int primary key, nazwa text);
create table if not exists dostawca_komunikat (id serial primary key, nr_interfejsu int, metoda text, zadanie text, odpowiedz text, blad text,
    guid text, pbr_id int, czas timestamp default now());

-- WSInne: bonus thresholds (prefixes and discount groups as arrays) and their bonus invoices; article categories and attributes (at most one an article)
create table if not exists bonus_prog (id serial primary key, kontr_id int references kontrahent on delete cascade, data_od date, data_do date, prog numeric(12,2), procent numeric(5,2), prefiksy text[], bazy int[]);
create table if not exists bonus_faktura (id serial primary key, prog_id int unique references bonus_prog on delete cascade, kontr_id int, obrot numeric(12,2), premia numeric(12,2), data date default current_date);
create table if not exists kategoria (kat_id serial primary key, nazwa varchar(100));
create table if not exists atrybut (atr_id serial primary key, kat_id int references kategoria on delete cascade, nazwa varchar(100));
create table if not exists artykul_atrybut (art_id int primary key references artykul on delete cascade, atr_id int references atrybut on delete cascade);

-- WSInne: price-shaping tree parents, discount ranges, quotation groups, price history, next discount group number
alter table podgrupa_rabatowa add column if not exists nr_grupy int references baza_rabatowa on delete cascade;
alter table rotacja add column if not exists id_podgrupy int references podgrupa_rabatowa on delete cascade;
alter table przedzial_cenowy add column if not exists id_rotacji int references rotacja on delete cascade;
create table if not exists zakres_rabatu (id serial primary key, nr_grupy int not null, id_podgrupy int not null default 0, id_rotacji int not null default 0,
    id_przedzialu int not null default 0, rabat_od numeric(9,2), rabat_do numeric(9,2), unique (nr_grupy, id_podgrupy, id_rotacji, id_przedzialu));
create table if not exists grupa_notowan (id serial primary key, nazwa varchar(100) not null, art_id int not null unique references artykul on delete cascade, nr_grupy int);
create table if not exists historia_ceny (id serial primary key, zmiana varchar(50) not null, art_id int not null references artykul on delete cascade,
    cena_stara numeric(12,2), cena_nowa numeric(12,2), uzyt_id int, data timestamp not null default now(), cofnieta char(1) not null default 'N', cofnal int);
create or replace function nastepna_baza() returns int language sql as 'select coalesce(max(baza), 0) + 1 from baza_rabatowa';
alter table baza_rabatowa alter column baza set default nastepna_baza();
