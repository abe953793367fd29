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
