-- Schema of the business layer (PostgreSQL); applied by start.sh and test.sh, so every statement is repeatable.

create table if not exists ustawienia (
    nazwa varchar(100) primary key,
    wartosc text
);

create table if not exists kontrahent (
    kontr_id serial primary key,
    fiks varchar(20),
    nr_motonet varchar(20),
    nazwa varchar(200),
    aktywny char(1) not null default 'T',
    motoprofit char(1) not null default 'N',
    pin varchar(20),
    pobieranie_faktur char(1) not null default 'N'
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
