-- ObleNix database: schema and seed (SQLite).
-- The build runs this script with the sqlite3 command-line tool in the project folder
-- (readfile() below reads XMLS/reporting.xml from there) and puts ObleNix.db next to ObleNix.exe.

PRAGMA encoding = 'UTF-8';
BEGIN TRANSACTION;

-- System tables (Common, DataBaseSQLite)

CREATE TABLE _users (
    id char(10) NOT NULL PRIMARY KEY,
    login varchar(50) NOT NULL UNIQUE,
    fio varchar(255) NULL,
    status int NOT NULL DEFAULT 2,
    dt datetime NULL DEFAULT (datetime('now', 'localtime')),
    pwd varchar(100) NULL,
    is_active varchar(5) NOT NULL DEFAULT 'true'
);

CREATE TABLE _SystemValues (
    Name varchar(50) NOT NULL PRIMARY KEY,
    Value varchar(255) NULL
);

CREATE TABLE _Settings (
    set_id char(10) NOT NULL,
    cName varchar(50) NOT NULL,
    cValue text NULL,
    cValueType varchar(50) NULL,
    id_parameters varchar(50) NULL,
    dDate datetime NULL,
    PRIMARY KEY (set_id, cName)
);

CREATE TABLE _XML_Reports (
    id_user char(10) NOT NULL PRIMARY KEY,
    xml text NULL
);

CREATE TABLE _XML_ReportSet (
    userId char(10) NOT NULL PRIMARY KEY,
    xml text NULL
);

CREATE TABLE _Journal (
    id char(10) NOT NULL PRIMARY KEY,
    dDate datetime NOT NULL DEFAULT (datetime('now', 'localtime')),
    nOperationType int NULL,
    nRecordGroup int NULL,
    nMessageType int NULL,
    cTableAliase varchar(100) NULL,
    cID varchar(50) NULL,
    cMsg text NULL,
    cUserID char(10) NULL,
    cSessionID char(10) NULL,
    cJournalTemplate varchar(100) NULL,
    idAbonent char(10) NULL,
    nChannelID int NULL,
    cServerLoginID varchar(50) NULL,
    nQuality int NULL
);

CREATE TABLE _JournalRecDiff (
    id_journal char(10) NOT NULL,
    nFieldID int NOT NULL,
    cOldValue text NULL,
    cNewValue text NULL,
    cOldValueType text NULL,
    cNewValueType text NULL,
    PRIMARY KEY (id_journal, nFieldID)
);

CREATE TABLE _JournalTemplate (
    id varchar(100) NOT NULL PRIMARY KEY,
    cTemplate text NULL
);

CREATE TABLE _JournalOperation (
    id int NOT NULL PRIMARY KEY,
    cName varchar(100) NULL
);

CREATE TABLE _MessageType (
    id integer NOT NULL PRIMARY KEY AUTOINCREMENT,
    cName varchar(255) NULL,
    cTable varchar(100) NULL
);

CREATE TABLE _AuditExport (
    id char(10) NOT NULL PRIMARY KEY,
    id_journal char(10) NULL,
    dDateReports datetime NULL,
    cReport text NULL,
    bCopyDay bit NULL,
    bCopyMonth bit NULL
);

-- Журнал формирования отчетов (Common.Reporting.ReportLog, окно AuditReportLog).
CREATE TABLE _AuditReport (
    id char(10) NOT NULL PRIMARY KEY,
    dDate datetime NULL,
    cReportName varchar(255) NULL,
    cUserID char(10) NULL,
    ntime int NULL,
    lsuccess bit NULL,
    cerrorlog text NULL,
    xmlparameters text NULL
);

CREATE TABLE _Constraints (
    name varchar(100) NOT NULL PRIMARY KEY,
    value text NULL
);

CREATE TABLE _Changes (
    TableID varchar(100) NOT NULL,
    Date datetime NOT NULL,
    DatePost datetime NULL
);

-- Reference tables (downloaded from the IAS server, see Download/GalnoLinDownloader.cs)

CREATE TABLE Okrug (
    id char(10) NOT NULL PRIMARY KEY,
    year int NULL,
    cod varchar(10) NULL,
    act bit NULL,
    nSort int NULL,
    name varchar(255) NULL,
    sokr varchar(100) NULL
);

CREATE TABLE Ter (
    id char(10) NOT NULL PRIMARY KEY,
    id_alo char(10) NULL,
    id_okrug char(10) NULL,
    year int NULL,
    cod varchar(10) NULL,
    act bit NULL,
    nPl numeric(14,2) NULL,
    name varchar(255) NULL,
    PlAviaZone numeric(14,2) NULL
);

CREATE TABLE ALO (
    id char(10) NOT NULL PRIMARY KEY,
    cod varchar(10) NULL,
    name varchar(255) NULL,
    sokr varchar(100) NULL,
    id_ter char(10) NULL,
    year int NULL,
    loc varchar(255) NULL,
    poas varchar(255) NULL,
    act bit NULL,
    alo_bzo varchar(6) NULL,
    alo_sokr varchar(100) NULL,
    alo_name varchar(255) NULL
);

CREATE TABLE Lesnichestva (
    id char(10) NOT NULL PRIMARY KEY,
    name varchar(255) NULL,
    id_ter char(10) NULL,
    kod_OIV varchar(20) NULL,
    kod_LV varchar(20) NULL,
    kod_LV_unikalniy varchar(20) NULL,
    year int NULL
);

CREATE TABLE KatDolg (
    id char(10) NOT NULL PRIMARY KEY,
    cName varchar(255) NULL,
    cod varchar(10) NULL,
    Sokr varchar(100) NULL,
    Year int NULL
);

CREATE TABLE KatDolgTable1 (
    id char(10) NOT NULL PRIMARY KEY,
    name varchar(255) NULL,
    cod varchar(10) NULL,
    Year int NULL
);

CREATE TABLE KatDolgTable2 (
    id char(10) NOT NULL PRIMARY KEY,
    id_KatDolg char(10) NULL,
    name varchar(255) NULL,
    cod varchar(10) NULL,
    Year int NULL
);

CREATE TABLE Dolg (
    id char(10) NOT NULL PRIMARY KEY,
    cName varchar(255) NULL,
    id_katdolg char(10) NULL,
    nDolgOrSpec int NULL,
    cod1c varchar(20) NULL,
    id_KatDolgTable1 char(10) NULL,
    id_KatDolgTable2 char(10) NULL,
    cod varchar(10) NULL
);

CREATE TABLE ParachuteProp (
    ParachutePropId char(10) NOT NULL PRIMARY KEY,
    Name varchar(255) NULL,
    Code varchar(10) NULL,
    IsActive bit NULL,
    Year int NULL
);

CREATE TABLE Prinad (
    id char(10) NOT NULL PRIMARY KEY,
    name varchar(255) NULL,
    name_god varchar(255) NULL,
    cod varchar(10) NULL,
    year int NULL,
    act bit NULL,
    sokr varchar(100) NULL
);

CREATE TABLE Prich (
    id char(10) NOT NULL PRIMARY KEY,
    name varchar(255) NULL,
    cod varchar(10) NULL,
    year int NULL,
    act bit NULL,
    sokr varchar(100) NULL
);

CREATE TABLE Zona (
    id char(10) NOT NULL PRIMARY KEY,
    name varchar(255) NULL,
    cod varchar(10) NULL,
    year int NULL,
    act bit NULL,
    sokr varchar(100) NULL
);

CREATE TABLE Org (
    id char(10) NOT NULL PRIMARY KEY,
    name varchar(255) NULL,
    year int NULL,
    email varchar(100) NULL,
    id_ter char(10) NULL,
    id_prinad char(10) NULL,
    okpo varchar(20) NULL,
    fio varchar(255) NULL,
    phone varchar(50) NULL,
    fax varchar(50) NULL,
    teletype varchar(50) NULL,
    prim varchar(500) NULL
);

CREATE TABLE District (
    DistrictId char(10) NOT NULL PRIMARY KEY,
    Name varchar(255) NULL,
    Year int NULL,
    Code varchar(10) NULL,
    TerId char(10) NULL,
    IsActive bit NULL
);

CREATE TABLE Marka (
    MarkaId char(10) NOT NULL PRIMARY KEY,
    Name varchar(255) NULL,
    Year int NULL,
    MarkaCode varchar(10) NULL,
    AircraftKindId char(10) NULL,
    IsActive bit NULL
);

-- Application tables (forms, editors, reports, import)

CREATE TABLE Appraisal (
    id char(10) NOT NULL PRIMARY KEY,
    Name varchar(500) NULL,
    Code varchar(10) NULL
);

CREATE TABLE avia_1 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    alo char(10) NULL,
    nOsmPl numeric(12,2) NULL,
    nAll_RF numeric(12,2) NULL,
    nlDogAll_RF numeric(12,2) NULL,
    nlDogAvia_RF numeric(12,2) NULL,
    nlDogASS_RF numeric(12,2) NULL,
    nlDogCosm_RF numeric(12,2) NULL,
    nlDogCosmZk_RF numeric(12,2) NULL,
    nAll_FSN numeric(12,2) NULL,
    nDog_FSN numeric(12,2) NULL,
    nAll_MSH numeric(12,2) NULL,
    nAll_MO numeric(12,2) NULL,
    nAll_pr numeric(12,2) NULL
);

CREATE TABLE avia_13 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    pri_kpri char(10) NULL,
    ter char(10) NULL,
    alo char(10) NULL,
    nTipPodr numeric(12,2) NULL,
    cPodr varchar(500) NULL,
    dtBegRab datetime NULL,
    dtEndRab datetime NULL,
    nZatr numeric(12,2) NULL,
    cPrim varchar(500) NULL,
    nKolPodr int NULL,
    nOb numeric(12,2) NULL,
    nNalAll numeric(12,2) NULL,
    nNalBorba numeric(12,2) NULL,
    nNalProch numeric(12,2) NULL
);

CREATE TABLE avia_13_tech (
    id char(10) NOT NULL PRIMARY KEY,
    id_main char(10) NULL,
    cTipVs char(10) NULL,
    dtBegTech datetime NULL,
    dtEndTech datetime NULL,
    nKolTech int NULL,
    nObTech numeric(12,2) NULL,
    nNalAllTech numeric(12,2) NULL,
    nNalBorbaTech numeric(12,2) NULL,
    nNalProchTech numeric(12,2) NULL
);

CREATE TABLE avia_14 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    FIO varchar(500) NULL,
    nDrYear datetime NULL,
    dVypusk datetime NULL,
    cDolg varchar(255) NULL,
    nClass int NULL,
    AviaPatrolAdmission bit NULL,
    PpsAdmission bit NULL,
    DpsAdmission bit NULL,
    VsuAdmission bit NULL,
    OsadkiAdmission bit NULL,
    nKatObraz char(10) NULL,
    cObraz varchar(500) NULL,
    LetnabYear int NULL,
    nStag int NULL,
    nStagLetnab int NULL,
    nNalAll numeric(12,2) NULL,
    nNalOhr numeric(12,2) NULL,
    YearKpk int NULL,
    NameKpk varchar(500) NULL,
    YearVlek int NULL,
    NameVlek varchar(500) NULL,
    SeatKpk numeric(12,2) NULL,
    SeatVlek numeric(12,2) NULL
);

CREATE TABLE avia_15 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    zona char(10) NULL,
    ter char(10) NULL,
    alo char(10) NULL,
    nIsdmKol int NULL,
    nIsdmPl numeric(12,2) NULL,
    nIsdmPokr numeric(12,2) NULL,
    nAbKol int NULL,
    nAbPl numeric(12,2) NULL,
    nAbPokr numeric(12,2) NULL,
    nPotushKol int NULL,
    nPotushPl numeric(12,2) NULL,
    nPotushPokr numeric(12,2) NULL,
    nPotushKolPdps int NULL,
    nPotushPlPdps numeric(12,2) NULL,
    nPotushPokrPdps numeric(12,2) NULL,
    nPr numeric(12,2) NULL,
    nSp numeric(12,2) NULL,
    cVs varchar(500) NULL,
    nNal int NULL
);

CREATE TABLE avia_2_1 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    pri_kpri char(10) NULL,
    ter char(10) NULL,
    alo char(10) NULL,
    nVsego numeric(12,2) NULL,
    nObn numeric(12,2) NULL,
    nOsm numeric(12,2) NULL,
    nOtsAvia numeric(12,2) NULL,
    nOtsPog numeric(12,2) NULL,
    nOtsProch numeric(12,2) NULL,
    nOtsNeobh numeric(12,2) NULL,
    nOhrVsego numeric(12,2) NULL,
    nOhrBorba numeric(12,2) NULL,
    nProchVsego numeric(12,2) NULL,
    nProchTrain numeric(12,2) NULL,
    nOther numeric(12,2) NULL,
    nOpozd numeric(12,2) NULL
);

CREATE TABLE avia_2_2 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    pri_kpri char(10) NULL,
    ter char(10) NULL,
    cPred varchar(500) NULL,
    nKol int NULL,
    nNal numeric(12,2) NULL,
    nTarif numeric(12,2) NULL,
    nKol2 int NULL,
    nNal2 numeric(12,2) NULL,
    nTarif2 numeric(12,2) NULL,
    nKol3 int NULL,
    nNal3 numeric(12,2) NULL,
    nTarif3 numeric(12,2) NULL,
    nKol4 int NULL,
    nNal4 numeric(12,2) NULL,
    nTarif4 numeric(12,2) NULL,
    nKol5 int NULL,
    nNal5 numeric(12,2) NULL,
    nTarif5 numeric(12,2) NULL,
    nKol6 int NULL,
    nNal6 numeric(12,2) NULL,
    nTarif6 numeric(12,2) NULL,
    nKol7 int NULL,
    nNal7 numeric(12,2) NULL,
    nTarif7 numeric(12,2) NULL,
    nKol8 int NULL,
    nNal8 numeric(12,2) NULL,
    nTarif8 numeric(12,2) NULL,
    nZatr numeric(12,2) NULL,
    nNalAll numeric(12,2) NULL
);

CREATE TABLE avia_3 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    lesn char(10) NULL,
    cBase varchar(500) NULL,
    cTipPodr varchar(500) NULL,
    nObslPl numeric(12,2) NULL,
    nNazemKol int NULL,
    nNazemHour numeric(12,2) NULL,
    nVodnKol int NULL,
    nVodnHour numeric(12,2) NULL,
    nDostRab numeric(12,2) NULL,
    nVoznKol int NULL,
    nVoznPl numeric(12,2) NULL,
    nVoznPokr numeric(12,2) NULL,
    nObnKol int NULL,
    nLikvKol int NULL,
    nLikvPl numeric(12,2) NULL,
    nLikvSamKol int NULL,
    nLikvSamPl numeric(12,2) NULL,
    nLikvVneKol int NULL,
    nLikvVnePl numeric(12,2) NULL,
    nLect numeric(12,2) NULL,
    nAnsh numeric(12,2) NULL,
    nLayBy numeric(12,2) NULL,
    nPostrDor numeric(12,2) NULL,
    nRemDor numeric(12,2) NULL,
    nMinUstr numeric(12,2) NULL,
    nMinUhod numeric(12,2) NULL,
    nVodoem numeric(12,2) NULL,
    nNarush numeric(12,2) NULL,
    nVinovnik numeric(12,2) NULL,
    nKomPhs numeric(12,2) NULL,
    nPeoplePhs numeric(12,2) NULL,
    nTrakt numeric(12,2) NULL,
    nAgregat numeric(12,2) NULL,
    nPM numeric(12,2) NULL,
    nVezdehod numeric(12,2) NULL,
    nAvtobus numeric(12,2) NULL,
    nLegkov numeric(12,2) NULL,
    nMotobike numeric(12,2) NULL,
    nBenzovoz numeric(12,2) NULL,
    nTrailer numeric(12,2) NULL,
    nKater int NULL,
    nGruzov numeric(12,2) NULL,
    nMotopompy numeric(12,2) NULL,
    nBenzopily numeric(12,2) NULL,
    nZagApparat numeric(12,2) NULL,
    nVozduhoduv numeric(12,2) NULL,
    nRantzOgnetush numeric(12,2) NULL,
    nHimikat numeric(12,2) NULL,
    nRadiostation numeric(12,2) NULL,
    nBossPlan numeric(12,2) NULL,
    nBossFact numeric(12,2) NULL,
    nZamPlan numeric(12,2) NULL,
    nZamFact numeric(12,2) NULL,
    nMehanicPlan numeric(12,2) NULL,
    nMehanicFact numeric(12,2) NULL,
    nZavSkladPlan numeric(12,2) NULL,
    nZavSkladFact numeric(12,2) NULL,
    nVoditelPlan numeric(12,2) NULL,
    nVoditelFact numeric(12,2) NULL,
    nShoferPlan numeric(12,2) NULL,
    nShoferFact numeric(12,2) NULL,
    nBrigadirPlan numeric(12,2) NULL,
    nBrigadirFact numeric(12,2) NULL,
    nRabochiePlan numeric(12,2) NULL,
    nRabochieFact numeric(12,2) NULL,
    nRadiomanPlan numeric(12,2) NULL,
    nRadiomanFact numeric(12,2) NULL,
    nSlesarPlan numeric(12,2) NULL,
    nSlesarFact numeric(12,2) NULL,
    nKapitanPlan numeric(12,2) NULL,
    nKapitanFact numeric(12,2) NULL,
    nMatrosPlan numeric(12,2) NULL,
    nMatrosFact numeric(12,2) NULL,
    nStorogPlan numeric(12,2) NULL,
    nStorogFact numeric(12,2) NULL,
    nProchPlan numeric(12,2) NULL,
    nProchFact numeric(12,2) NULL
);

CREATE TABLE avia_4 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    alo char(10) NULL,
    pri_kpri char(10) NULL,
    nVoznKol int NULL,
    nVoznKolAss int NULL,
    nVoznPl numeric(12,2) NULL,
    nVoznPlAss numeric(12,2) NULL,
    nVoznPokr numeric(12,2) NULL,
    nVoznPokrAss numeric(12,2) NULL,
    nObnAv numeric(12,2) NULL,
    nObnAvAss numeric(12,2) NULL,
    nPotushKol int NULL,
    nPotushKolAss int NULL,
    nPotushPl numeric(12,2) NULL,
    nPotushPlAss numeric(12,2) NULL,
    nPotushPokr numeric(12,2) NULL,
    nPotushPokrAss numeric(12,2) NULL,
    nPdpsKol int NULL,
    nPdpsKolAss int NULL,
    nPdpsPl numeric(12,2) NULL,
    nPdpsPlAss numeric(12,2) NULL,
    nPoluch numeric(12,2) NULL,
    nPoluchAss numeric(12,2) NULL,
    nZatr numeric(12,2) NULL,
    nZatrAss numeric(12,2) NULL
);

CREATE TABLE avia_5 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    alo char(10) NULL,
    pri_kpri char(10) NULL
);

CREATE TABLE avia_5_2016 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    terId char(10) NULL,
    prinadId char(10) NULL,
    aloId char(10) NULL,
    prichId char(10) NULL,
    quantity int NULL,
    square numeric(12,2) NULL
);

CREATE TABLE avia_6 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    nMes int NULL,
    ter char(10) NULL,
    alo char(10) NULL,
    nDaysKPO1 numeric(12,2) NULL,
    nFiresKPO1 numeric(12,2) NULL,
    nDaysKPO2 numeric(12,2) NULL,
    nFiresKPO2 numeric(12,2) NULL,
    nDaysKPO3 numeric(12,2) NULL,
    nFiresKPO3 numeric(12,2) NULL,
    nDaysKPO4 numeric(12,2) NULL,
    nFiresKPO4 numeric(12,2) NULL,
    nDaysKPO5 numeric(12,2) NULL,
    nFiresKPO5 numeric(12,2) NULL,
    nObnAvia numeric(12,2) NULL
);

CREATE TABLE avia_7 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    pri_kpri char(10) NULL,
    ter char(10) NULL,
    alo char(10) NULL,
    nKolTill1 int NULL,
    nKolTill1Ass int NULL,
    nKolFrom1 int NULL,
    nKolFrom1Ass int NULL,
    nKolFrom5 int NULL,
    nKolFrom5Ass int NULL,
    nKolFrom10 int NULL,
    nKolFrom10Ass int NULL,
    nKolFrom25 int NULL,
    nKolFrom25Ass int NULL,
    nKolFrom50 int NULL,
    nKolFrom50Ass int NULL,
    nKolFrom200 int NULL,
    nKolFrom200Ass int NULL,
    nKolFrom1000 int NULL,
    nKolFrom1000Ass int NULL,
    nKolOver10000 int NULL,
    nKolOver10000Ass int NULL,
    nKolThis int NULL,
    nKolThisAss int NULL,
    nPlThis numeric(12,2) NULL,
    nPlThisAss numeric(12,2) NULL,
    nKolNext int NULL,
    nKolNextAss int NULL,
    nPlNext numeric(12,2) NULL,
    nPlNextAss numeric(12,2) NULL,
    nKolAfter2 int NULL,
    nKolAfter2Ass int NULL,
    nPlAfter2 numeric(12,2) NULL,
    nPlAfter2Ass numeric(12,2) NULL,
    nKolAfter3 int NULL,
    nKolAfter3Ass int NULL,
    nPlAfter3 numeric(12,2) NULL,
    nPlAfter3Ass numeric(12,2) NULL,
    nKolAfter6 int NULL,
    nKolAfter6Ass int NULL,
    nPlAfter6 numeric(12,2) NULL,
    nPlAfter6Ass numeric(12,2) NULL,
    nKolOver10 int NULL,
    nKolOver10Ass int NULL,
    nPlOver10 numeric(12,2) NULL,
    nPlOver10Ass numeric(12,2) NULL
);

CREATE TABLE avia_8 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    pri_kpri char(10) NULL,
    ter char(10) NULL,
    alo char(10) NULL,
    nPps numeric(12,2) NULL,
    nDps numeric(12,2) NULL,
    nPrAll numeric(12,2) NULL,
    nPrAllAss numeric(12,2) NULL,
    nPrProizv numeric(12,2) NULL,
    nPrProizvAss numeric(12,2) NULL,
    nSpAll numeric(12,2) NULL,
    nSpAllAss numeric(12,2) NULL,
    nSpProizv numeric(12,2) NULL,
    nSpProizvAss numeric(12,2) NULL,
    nPpkVs numeric(12,2) NULL,
    nPpkVsAss numeric(12,2) NULL,
    nPpkTr numeric(12,2) NULL,
    nPpkTrAss numeric(12,2) NULL,
    nOhrVs numeric(12,2) NULL,
    nOhrVsAss numeric(12,2) NULL,
    nOhrTr numeric(12,2) NULL,
    nOhrTrAss numeric(12,2) NULL,
    nPrivlTr numeric(12,2) NULL,
    nPrivlTrAss numeric(12,2) NULL,
    nPrivlVs numeric(12,2) NULL,
    nPrivlVsAss numeric(12,2) NULL,
    nGruzVs numeric(12,2) NULL,
    nGruzVsAss numeric(12,2) NULL,
    nGruzTr numeric(12,2) NULL,
    nGruzTrAss numeric(12,2) NULL,
    nMvysTo1 numeric(12,2) NULL,
    nMvysTo1Ass numeric(12,2) NULL,
    nNaspTo1 numeric(12,2) NULL,
    nNaspTo1Ass numeric(12,2) NULL,
    nMvysFrom1 numeric(12,2) NULL,
    nMvysFrom1Ass numeric(12,2) NULL,
    nNaspFrom1 numeric(12,2) NULL,
    nNaspFrom1Ass numeric(12,2) NULL,
    nMvysFrom5 numeric(12,2) NULL,
    nMvysFrom5Ass numeric(12,2) NULL,
    nNaspFrom5 numeric(12,2) NULL,
    nNaspFrom5Ass numeric(12,2) NULL,
    nKolThis int NULL,
    nKolThisAss int NULL,
    nPlThis numeric(12,2) NULL,
    nPlThisAss numeric(12,2) NULL,
    nKolNext int NULL,
    nKolNextAss int NULL,
    nPlNext numeric(12,2) NULL,
    nPlNextAss numeric(12,2) NULL,
    nKolThird int NULL,
    nKolThirdAss int NULL,
    nPlThird numeric(12,2) NULL,
    nPlThirdAss numeric(12,2) NULL,
    nRab1 numeric(12,2) NULL,
    nRab1Ass numeric(12,2) NULL,
    nRab3 numeric(12,2) NULL,
    nRab3Ass numeric(12,2) NULL,
    nRab7 numeric(12,2) NULL,
    nRab7Ass numeric(12,2) NULL,
    nRab12 numeric(12,2) NULL,
    nRab12Ass numeric(12,2) NULL,
    nRab30 numeric(12,2) NULL,
    nRab30Ass numeric(12,2) NULL
);

CREATE TABLE AviationWork (
    id char(10) NOT NULL PRIMARY KEY,
    terId char(10) NULL,
    airlinesName varchar(500) NULL,
    markaId char(10) NULL,
    numberOfAircraft numeric(12,2) NULL,
    flightHourCost numeric(12,2) NULL,
    numberFlightHoursInContract numeric(12,2) NULL,
    numberFlightHoursFact numeric(12,2) NULL,
    amountPaymentForActualFlights numeric(12,2) NULL,
    year int NULL
);

CREATE TABLE CharterFlight (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    FlightDate datetime NULL,
    Route varchar(500) NULL,
    TeamInfo varchar(500) NULL,
    ChartererName varchar(500) NULL,
    CompanyName varchar(500) NULL,
    MarkaId char(10) NULL,
    FlightTimeHours numeric(12,2) NULL,
    Cost numeric(12,2) NULL
);

CREATE TABLE Circumstances (
    id char(10) NOT NULL PRIMARY KEY,
    Name varchar(500) NULL,
    Code varchar(10) NULL
);

CREATE TABLE education (
    id char(10) NOT NULL PRIMARY KEY,
    cName varchar(500) NULL
);

CREATE TABLE KeyYearIndicators (
    id char(10) NOT NULL PRIMARY KEY,
    TerId char(10) NULL,
    Year int NULL,
    nObslPl numeric(12,2) NULL,
    nVoznKol int NULL,
    nVoznKolAss int NULL,
    nVoznPl numeric(12,2) NULL,
    nVoznPokr numeric(12,2) NULL,
    TotalFiresAreaByOneMillionHectare numeric(12,2) NULL,
    nObnKol int NULL,
    nObnPercent numeric(12,2) NULL,
    nObn5GaKol int NULL,
    nObn5GaPercent numeric(12,2) NULL,
    nLikvKol int NULL,
    nLikvPercent numeric(12,2) NULL,
    nLikvWithPdpsKol int NULL,
    nLikvWithPdpsPercent numeric(12,2) NULL,
    nLikvSelfPdpsKol int NULL,
    nLikvSelfPdpsPercent numeric(12,2) NULL,
    FlightHourTotal numeric(12,2) NULL,
    FlightHourMonitoring numeric(12,2) NULL,
    FlightHourFireFighting numeric(12,2) NULL,
    JumpCount int NULL,
    JumpForFightingCount int NULL,
    DescentCount int NULL,
    DescentForFightingCount int NULL,
    nRasKr numeric(12,2) NULL,
    nFactKr numeric(12,2) NULL,
    likvSameDayFiresCount int NULL,
    likvSameDayFiresPercent numeric(12,2) NULL,
    likvNextDayFiresCount int NULL,
    likvNextDayFiresPercent numeric(12,2) NULL,
    PpsFactCount int NULL,
    PdpsFactCount int NULL,
    PdpsStandardCount int NULL,
    PdpsCountFactByStandardPercent int NULL,
    FiresCountBeforePatrolStart int NULL,
    UsingAircraftGroup1 numeric(12,2) NULL,
    UsingAircraftGroup2 numeric(12,2) NULL,
    UsingAircraftGroup3 numeric(12,2) NULL,
    UsingAircraftGroup4 numeric(12,2) NULL,
    UsingAircraftGroup5 numeric(12,2) NULL,
    UsingAircraftGroup6 numeric(12,2) NULL,
    UsingAircraftGroup7 numeric(12,2) NULL,
    UsingAircraftGroup8 numeric(12,2) NULL,
    FlightHourCostAircraftGroup1 numeric(12,2) NULL,
    FlightHourCostAircraftGroup2 numeric(12,2) NULL,
    FlightHourCostAircraftGroup3 numeric(12,2) NULL,
    FlightHourCostAircraftGroup4 numeric(12,2) NULL,
    FlightHourCostAircraftGroup5 numeric(12,2) NULL,
    FlightHourCostAircraftGroup6 numeric(12,2) NULL,
    FlightHourCostAircraftGroup7 numeric(12,2) NULL,
    FlightHourCostAircraftGroup8 numeric(12,2) NULL
);

CREATE TABLE MarkaAdmission (
    id char(10) NOT NULL PRIMARY KEY,
    Avia14Id char(10) NULL,
    MarkaId char(10) NULL
);

CREATE TABLE table_1 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    nKat char(10) NULL,
    nThisPlan numeric(12,2) NULL,
    nThis numeric(12,2) NULL,
    nLastPlan numeric(12,2) NULL,
    nLast numeric(12,2) NULL
);

CREATE TABLE table_10 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    nVs char(10) NULL,
    nNalet numeric(12,2) NULL,
    nObslKol int NULL,
    nObslPl numeric(12,2) NULL,
    nSliv numeric(12,2) NULL,
    nVoda numeric(12,2) NULL,
    nRastv numeric(12,2) NULL,
    nKrom numeric(12,2) NULL,
    nOpor numeric(12,2) NULL
);

CREATE TABLE table_11_12_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    ParachutePropId char(10) NULL,
    PrimaryRefusalCount int NULL,
    PrimaryRefusalInfo varchar(500) NULL,
    SecondaryUseCount int NULL,
    SecondaryRefusalCount int NULL,
    SecondaryRefusalInfo varchar(500) NULL
);

CREATE TABLE table_11_12_2012_Other (
    id char(10) NOT NULL PRIMARY KEY,
    Table11Id char(10) NULL,
    MarkaId char(10) NULL,
    JumpCount int NULL,
    WorkingJumpCount int NULL
);

CREATE TABLE table_11_2013 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    BploName varchar(500) NULL,
    BploCount int NULL,
    OrgName varchar(500) NULL,
    ExploitationYear int NULL,
    TotalFlightTime numeric(12,2) NULL,
    DetectionFlightTime numeric(12,2) NULL,
    DetectedFiresCount int NULL,
    ObservedFiresCount int NULL,
    CumulativeFlightTime numeric(12,2) NULL,
    FailureCount int NULL,
    EmergencyCount int NULL,
    ReadyBploCount int NULL,
    NonReadyBploCount int NULL
);

CREATE TABLE table_13_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    ParachutePropId char(10) NULL,
    Count1994 int NULL,
    Count1995 int NULL,
    Count1996 int NULL,
    Count1997 int NULL,
    Count1998 int NULL,
    Count1999 int NULL,
    Count2000 int NULL,
    Count2001 int NULL,
    Count2002 int NULL,
    Count2003 int NULL,
    Count2004 int NULL,
    Count2005 int NULL,
    Count2006 int NULL,
    Count2007 int NULL,
    Count2008 int NULL,
    Count2009 int NULL,
    Count2010 int NULL,
    Count2011 int NULL,
    Count2012 int NULL,
    Count2013 int NULL,
    Count2014 int NULL,
    RefurbishmentInfo varchar(500) NULL
);

CREATE TABLE table_14_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    Ter char(10) NULL,
    Aviales varchar(500) NULL,
    OuterTer char(10) NULL,
    Type varchar(500) NULL,
    Pdps numeric(12,2) NULL,
    LpsWorkerCount int NULL,
    OrgName varchar(500) NULL,
    StartMissionDate datetime NULL,
    FinishMissionDate datetime NULL,
    MissionTime numeric(12,2) NULL,
    DestroyedFire numeric(12,2) NULL,
    DestroyedFiresLps numeric(12,2) NULL,
    Jump numeric(12,2) NULL,
    Descent numeric(12,2) NULL,
    FirefightingTime numeric(12,2) NULL,
    AvailabilityComment char(10) NULL,
    WorkComment char(10) NULL
);

CREATE TABLE table_15_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    Ter char(10) NULL,
    Alo char(10) NULL,
    OuterAlo char(10) NULL,
    Pdps numeric(12,2) NULL,
    LpsWorkerCount int NULL,
    StartMissionDate datetime NULL,
    FinishMissionDate datetime NULL,
    MissionTime numeric(12,2) NULL,
    DestroyedFire numeric(12,2) NULL,
    DestroyedFiresLps numeric(12,2) NULL,
    Jump numeric(12,2) NULL,
    Descent numeric(12,2) NULL,
    FirefightingTime numeric(12,2) NULL
);

CREATE TABLE table_2 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    nKat char(10) NULL,
    nVsego numeric(12,2) NULL,
    nSrObr numeric(12,2) NULL,
    nSpecObr numeric(12,2) NULL,
    nVysh numeric(12,2) NULL,
    nClass1 int NULL,
    nClass2 int NULL,
    nClass3 int NULL,
    nVgr1 numeric(12,2) NULL,
    nVgr2 numeric(12,2) NULL,
    nVgr3 numeric(12,2) NULL,
    nVgr4 numeric(12,2) NULL,
    SalaryLastYear numeric(12,2) NULL,
    SalaryCurrentYear numeric(12,2) NULL
);

CREATE TABLE table_21_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    SupportType int NULL,
    PortableCount1 int NULL,
    PortableCount2 int NULL,
    MoveableCount1 int NULL,
    MoveableCount2 int NULL,
    StationaryCount1 int NULL,
    StationaryCount2 int NULL
);

CREATE TABLE table_21_2013 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    SolutionType varchar(500) NULL,
    UseCount int NULL,
    RestCount int NULL
);

CREATE TABLE table_22_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    Range varchar(500) NULL,
    CountTeleAotoRds int NULL,
    CountMobAotoRds int NULL,
    CountRadioAotoRds int NULL,
    CountRadioAotoVs int NULL,
    CountRadioFireToAo int NULL,
    CountSatFireToAo int NULL,
    CountRadioFireToVs int NULL,
    CountRadioMobToAo int NULL,
    CountTeleLvoToRds int NULL,
    CountMobLvoToRds int NULL,
    CountRadioLvoToRds int NULL,
    CountRadioLvoToVs int NULL,
    CountRadioFireToLvo int NULL,
    CountSatFireToRdsLvo int NULL,
    CountMobFireToRdsLvo int NULL,
    CountLeaseholderWithRadio int NULL
);

CREATE TABLE table_23_2013 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    ExtinguishTool varchar(500) NULL,
    SuggestDate datetime NULL,
    DevelopDate datetime NULL,
    IntroduceDate datetime NULL,
    ThrustDate datetime NULL,
    BeginUseDate datetime NULL
);

CREATE TABLE table_24_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    TotalPhsCount int NULL,
    Phs1Count int NULL,
    Phs1TechnicsCount int NULL,
    Phs2Count int NULL,
    Phs2TechnicsCount int NULL,
    Phs3Count int NULL,
    Phs3TechnicsCount int NULL,
    PhsOthCount int NULL,
    PhsOthTechnicsCount int NULL,
    Phs1TechnicsLoss numeric(12,2) NULL,
    Phs2TechnicsLoss numeric(12,2) NULL,
    Phs3TechnicsLoss numeric(12,2) NULL
);

CREATE TABLE table_25_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    CircumstancesId char(10) NULL,
    FIO varchar(500) NULL,
    BirthdayYear int NULL,
    DolgId char(10) NULL,
    WorkDuration varchar(500) NULL,
    WorkDurationThisCompany varchar(500) NULL,
    ChildrenInfo varchar(500) NULL,
    WorkHourTiming varchar(500) NULL,
    AccidentLocation varchar(500) NULL,
    AccidentResult varchar(500) NULL
);

CREATE TABLE table_26_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    OrgName varchar(500) NULL,
    Location varchar(500) NULL,
    WorkHourTiming varchar(500) NULL,
    MarkaId char(10) NULL,
    DescenderType varchar(500) NULL,
    MeteoConditions varchar(500) NULL,
    TrooperFIO varchar(500) NULL,
    Birthday datetime NULL,
    DolgId char(10) NULL,
    WorkDuration varchar(500) NULL,
    WorkDurationThisCompany varchar(500) NULL,
    DescendingCounts int NULL,
    DescendingPurpose varchar(500) NULL,
    VsSpeedAndHeight varchar(500) NULL,
    Circumstances varchar(500) NULL,
    DamageDescription varchar(500) NULL,
    Finding varchar(500) NULL,
    Guilties varchar(500) NULL,
    Defects varchar(500) NULL,
    FightMeasures varchar(500) NULL,
    Remedies varchar(500) NULL,
    ChildrenInfo varchar(500) NULL,
    Notes varchar(500) NULL
);

CREATE TABLE table_27_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    OrgName varchar(500) NULL,
    Location varchar(500) NULL,
    AccidentTime datetime NULL,
    WorkHourTiming varchar(500) NULL,
    FIO varchar(500) NULL,
    Birthday datetime NULL,
    DolgId char(10) NULL,
    WorkDuration varchar(500) NULL,
    InjuryInfo varchar(500) NULL,
    Circumstances varchar(500) NULL,
    Finding varchar(500) NULL,
    Guilties varchar(500) NULL,
    Defects varchar(500) NULL,
    FightMeasures varchar(500) NULL,
    Remedies varchar(500) NULL,
    ChildrenInfo varchar(500) NULL,
    Notes varchar(500) NULL
);

CREATE TABLE table_28_1 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    terId char(10) NULL,
    AllFireCount int NULL,
    AllFireCountAvg5Year int NULL,
    AllFireAreaAvg numeric(12,2) NULL,
    AllFireAreaAvgAvg5Year numeric(12,2) NULL,
    CrownFireCount int NULL,
    CrownFireCountAvg5Year int NULL,
    CrownFireAreaAvg numeric(12,2) NULL,
    CrownFireAreaAvgAvg5Year numeric(12,2) NULL,
    UndergroundFireCount int NULL,
    UndergroundFireCountAvg5Year int NULL,
    UndergroundFireAreaAvg numeric(12,2) NULL,
    UndergroundFireAreaAvgAvg5Year numeric(12,2) NULL,
    BigFireCount int NULL,
    BigFireCountAvg5Year int NULL,
    BigFireAreaAvg numeric(12,2) NULL,
    BigFireAreaAvgAvg5Year numeric(12,2) NULL,
    OneFireAreaAvg numeric(12,2) NULL,
    OneFireAreaAvgAvg5Year numeric(12,2) NULL,
    OneFireAreaCoverAvg numeric(12,2) NULL,
    OneFireAreaCoverAvgAvg5Year numeric(12,2) NULL,
    PercDetectByLar numeric(12,2) NULL,
    PercDetectByLarAvg5Year numeric(12,2) NULL,
    PercDetectByGroundPatrool numeric(12,2) NULL,
    PercDetectByGroundPatroolAvg5Year numeric(12,2) NULL,
    PercDetectBySpace numeric(12,2) NULL,
    PercDetectBySpaceAvg5Year numeric(12,2) NULL,
    PercDetectByVideo numeric(12,2) NULL,
    PercDetectByVideoAvg5Year numeric(12,2) NULL,
    PercDetectByObservPoint numeric(12,2) NULL,
    PercDetectByObservPointAvg5Year numeric(12,2) NULL,
    PercDetectByOtherMethods numeric(12,2) NULL,
    PercDetectByOtherMethodsAvg5Year numeric(12,2) NULL,
    LiquidatedWithPdps numeric(12,2) NULL,
    LiquidatedWithPdpsAvg5Year numeric(12,2) NULL,
    LiquidatedWithPdpsArea numeric(12,2) NULL,
    LiquidatedWithPdpsAreaAvg5Year numeric(12,2) NULL,
    LiquidatedWithLps numeric(12,2) NULL,
    LiquidatedWithLpsAvg5Year numeric(12,2) NULL,
    LiquidatedWithLpsArea numeric(12,2) NULL,
    LiquidatedWithLpsAreaAvg5Year numeric(12,2) NULL,
    LiquidatedSelfPdps numeric(12,2) NULL,
    LiquidatedSelfPdpsAvg5Year numeric(12,2) NULL,
    LiquidatedSelfPdpsArea numeric(12,2) NULL,
    LiquidatedSelfPdpsAreaAvg5Year numeric(12,2) NULL,
    LiquidatedSelfLps numeric(12,2) NULL,
    LiquidatedSelfLpsAvg5Year numeric(12,2) NULL,
    LiquidatedSelfLpsArea numeric(12,2) NULL,
    LiquidatedSelfLpsAreaAvg5Year numeric(12,2) NULL,
    WorkedPdps numeric(12,2) NULL,
    WorkedPdpsAvg5Year numeric(12,2) NULL,
    WorkedLps numeric(12,2) NULL,
    WorkedLpsAvg5Year numeric(12,2) NULL,
    FiresForEachPdps numeric(12,2) NULL,
    FiresForEachPdpsAvg5Year numeric(12,2) NULL,
    FiresForEachLps numeric(12,2) NULL,
    FiresForEachLpsAvg5Year numeric(12,2) NULL
);

CREATE TABLE table_3 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    nDolgSpec numeric(12,2) NULL,
    nKadrPlan numeric(12,2) NULL,
    nKadrFact numeric(12,2) NULL,
    nKadrPotr numeric(12,2) NULL,
    nKvalPlan numeric(12,2) NULL,
    nKvalFact numeric(12,2) NULL,
    nKvalPotr numeric(12,2) NULL,
    nDopPlan numeric(12,2) NULL,
    nDopFact numeric(12,2) NULL,
    nDopPotr numeric(12,2) NULL
);

CREATE TABLE table_4 (
    nYear int NULL,
    ter char(10) NULL,
    nProdOtch numeric(12,2) NULL,
    nProdSr numeric(12,2) NULL,
    nNaprOtch numeric(12,2) NULL,
    nNaprSr numeric(12,2) NULL,
    nPlOtch numeric(12,2) NULL,
    nPlSr numeric(12,2) NULL,
    nPokrOtch numeric(12,2) NULL,
    nPokrSr numeric(12,2) NULL,
    PercDetectByLar numeric(12,2) NULL,
    PercDetectByLarAvg5Year numeric(12,2) NULL,
    PercDetectByGroundPatrool numeric(12,2) NULL,
    PercDetectByGroundPatroolAvg5Year numeric(12,2) NULL,
    PercDetectBySpace numeric(12,2) NULL,
    PercDetectBySpaceAvg5Year numeric(12,2) NULL,
    PercDetectByVideo numeric(12,2) NULL,
    PercDetectByVideoAvg5Year numeric(12,2) NULL,
    PercDetectByObservPoint numeric(12,2) NULL,
    PercDetectByObservPointAvg5Year numeric(12,2) NULL,
    PercDetectByOther numeric(12,2) NULL,
    PercDetectByOtherAvg5Year numeric(12,2) NULL,
    nKolOtchVs int NULL,
    nKolSrVs int NULL,
    nPlOtchVs numeric(12,2) NULL,
    nPlSrVs numeric(12,2) NULL,
    nVerhOtch numeric(12,2) NULL,
    nVerhSr numeric(12,2) NULL,
    nVerhPlOtch numeric(12,2) NULL,
    nVerhPlSr numeric(12,2) NULL,
    nTorfOtch numeric(12,2) NULL,
    nTorfSr numeric(12,2) NULL,
    nTorfPlOtch numeric(12,2) NULL,
    nTorfPlSr numeric(12,2) NULL,
    nBigOtch numeric(12,2) NULL,
    nBigSr numeric(12,2) NULL,
    nBigPlOtch numeric(12,2) NULL,
    nBigPlSr numeric(12,2) NULL,
    id char(10) NOT NULL PRIMARY KEY
);

CREATE TABLE table_5 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    alo char(10) NULL,
    nOsmPl numeric(12,2) NULL,
    nRasKr numeric(12,2) NULL,
    nNaznKr numeric(12,2) NULL,
    nFactKr numeric(12,2) NULL
);

CREATE TABLE table_6 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    nKolTek int NULL,
    nKolSr int NULL,
    LpsWorker numeric(12,2) NULL,
    LpsWorkerAvg numeric(12,2) NULL,
    nPrTek numeric(12,2) NULL,
    nPrSr numeric(12,2) NULL,
    nSpTek numeric(12,2) NULL,
    nSpSr numeric(12,2) NULL,
    nFTek numeric(12,2) NULL,
    nFSr numeric(12,2) NULL,
    nPlTek numeric(12,2) NULL,
    nPlSr numeric(12,2) NULL,
    nFTekLps numeric(12,2) NULL,
    nFSrLps numeric(12,2) NULL,
    nPlTekLps numeric(12,2) NULL,
    nPlSrLps numeric(12,2) NULL,
    nFTekSam numeric(12,2) NULL,
    nFSrSam numeric(12,2) NULL,
    nPlTekSam numeric(12,2) NULL,
    nPlSrSam numeric(12,2) NULL,
    FirePHSTek numeric(12,2) NULL,
    FirePHSSr numeric(12,2) NULL,
    PlPHSTek numeric(12,2) NULL,
    PlPHSSr numeric(12,2) NULL,
    nOtrTek numeric(12,2) NULL,
    nOtrSr numeric(12,2) NULL,
    nOtrTekLps numeric(12,2) NULL,
    nOtrSrLps numeric(12,2) NULL,
    nFTekOne numeric(12,2) NULL,
    nFSrOne numeric(12,2) NULL,
    nFTekOneLps numeric(12,2) NULL,
    nFSrOneLps numeric(12,2) NULL,
    nFTekNaz numeric(12,2) NULL,
    nFSrNaz numeric(12,2) NULL,
    nDostTek numeric(12,2) NULL,
    nDostSr numeric(12,2) NULL
);

CREATE TABLE table_7 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    PrinadId char(10) NULL,
    cVed varchar(500) NULL,
    nPl numeric(12,2) NULL,
    nZatr numeric(12,2) NULL,
    nPoluch numeric(12,2) NULL
);

CREATE TABLE table_7_2012 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    MarkaId char(10) NULL,
    VsTotalCount int NULL,
    VsOkayToAprilCount int NULL,
    VsUsedCount int NULL,
    HoursTotal numeric(12,2) NULL,
    HoursPatrol numeric(12,2) NULL,
    HoursFireFight numeric(12,2) NULL,
    HoursOther numeric(12,2) NULL,
    VsOkayToOctoberCount int NULL
);

CREATE TABLE table_8 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    nMot numeric(12,2) NULL,
    nMEmk numeric(12,2) NULL,
    nVodosliv numeric(12,2) NULL,
    nTr numeric(12,2) NULL,
    nBuld numeric(12,2) NULL,
    nPm numeric(12,2) NULL,
    nSostav numeric(12,2) NULL,
    nVhod numeric(12,2) NULL,
    nVduv numeric(12,2) NULL,
    nMotor numeric(12,2) NULL,
    nApp numeric(12,2) NULL,
    nOther numeric(12,2) NULL,
    nSam numeric(12,2) NULL,
    nOsadki numeric(12,2) NULL
);

CREATE TABLE table_9 (
    id char(10) NOT NULL PRIMARY KEY,
    nYear int NULL,
    ter char(10) NULL,
    cKpoPr varchar(500) NULL,
    cKpoRazr varchar(500) NULL,
    cKpoPrim varchar(500) NULL,
    cOperPr varchar(500) NULL,
    cOperRazr varchar(500) NULL,
    cOperPrim varchar(500) NULL,
    cArhPr varchar(500) NULL,
    cArhRazr varchar(500) NULL,
    cArhPrim varchar(500) NULL,
    cProizvPr varchar(500) NULL,
    cProizvRazr varchar(500) NULL,
    cProizvPrim varchar(500) NULL,
    cNalPr varchar(500) NULL,
    cNalRazr varchar(500) NULL,
    cNalPrim varchar(500) NULL,
    cLNalPr varchar(500) NULL,
    cLNalRazr varchar(500) NULL,
    cLNalPrim varchar(500) NULL,
    cGisPr varchar(500) NULL,
    cGisRazr varchar(500) NULL,
    cGisPrim varchar(500) NULL,
    cTushPr varchar(500) NULL,
    cTushRazr varchar(500) NULL,
    cTushPrim varchar(500) NULL,
    cBuhgPr varchar(500) NULL,
    cBuhgRazr varchar(500) NULL,
    cBuhgPrim varchar(500) NULL,
    cProchNazn varchar(500) NULL,
    cProchPr varchar(500) NULL,
    cProchPrim varchar(500) NULL,
    cProchRazr varchar(500) NULL,
    VideoconferencingPr numeric(12,2) NULL,
    VideoconferencingPrim numeric(12,2) NULL,
    VideoconferencingRazr numeric(12,2) NULL,
    DocFlowPr numeric(12,2) NULL,
    DocFlowPrim numeric(12,2) NULL,
    DocFlowRazr numeric(12,2) NULL,
    ProtectionCommunicationChannelsPr numeric(12,2) NULL,
    ProtectionCommunicationChannelsRazr numeric(12,2) NULL,
    ProtectionCommunicationChannelsPrim numeric(12,2) NULL
);

CREATE TABLE table_9_2013 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    AloId char(10) NULL,
    DateBeginPatrol numeric(12,2) NULL,
    CountFiresBeforePatrol int NULL,
    CountFiresMoreFiveGectare int NULL,
    SquareMoreFiveGectare numeric(12,2) NULL,
    CountBigFires int NULL,
    SquareBigFires numeric(12,2) NULL
);

CREATE TABLE table_9_2018 (
    id char(10) NOT NULL PRIMARY KEY,
    Year int NULL,
    TerId char(10) NULL,
    Name varchar(500) NULL,
    TypePlate int NULL,
    TypeVs varchar(500) NULL,
    Planed int NULL
);

CREATE TABLE TipVs (
    id char(10) NOT NULL PRIMARY KEY,
    cName varchar(500) NULL,
    ReportName varchar(500) NULL,
    nOrder int NULL
);

-- Updates applied to the program (VersionManager, UpdateMakerForm).
CREATE TABLE Updates (
    cVersion varchar(50) NOT NULL,
    dDate datetime NULL,
    lCritical bit NOT NULL DEFAULT 0
);

-- What SQL Server kept in the tables' extended properties: Dumper2 reads it, stubs/Smo reads and
-- writes it. TableType: D data, L local reference table, G reference table downloaded from the IAS
-- server, S system table; Caption; DumpType (F, C, N).
CREATE TABLE _ExtendedProperties (
    TableName varchar(128) NOT NULL,
    Name varchar(128) NOT NULL,
    Value varchar(500) NULL,
    PRIMARY KEY (TableName, Name)
);

INSERT INTO _ExtendedProperties (TableName, Name, Value)
SELECT name, 'TableType', CASE
    WHEN name LIKE '\_%' ESCAPE '\' OR name = 'Updates' THEN 'S'
    WHEN name IN ('Okrug', 'Ter', 'ALO', 'Lesnichestva', 'KatDolg', 'KatDolgTable1', 'KatDolgTable2', 'Dolg',
        'ParachuteProp', 'Prinad', 'Prich', 'Zona', 'Org', 'District', 'Marka') THEN 'G'
    WHEN name IN ('Appraisal', 'Circumstances', 'education', 'TipVs') THEN 'L'
    ELSE 'D' END
FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%';

-- The tables' captions (XMLS/Tables.xml): Dumper2 names the journal's data types (_MessageType) by them.
INSERT INTO _ExtendedProperties (TableName, Name, Value) VALUES
    ('Appraisal', 'Caption', 'Оценки'),
    ('avia_1', 'Caption', 'Форма 1-авиа: Общие сведения о площади лесов в субъектах РФ'),
    ('avia_13', 'Caption', 'Форма 13-авиа: Сведения о работе подразделений'),
    ('avia_13_tech', 'Caption', 'Форма 13-авиа: Техника подразделения'),
    ('avia_14', 'Caption', 'Форма 14-авиа: Список летного состава'),
    ('avia_15', 'Caption', 'Форма 15-авиа: Работа в зоне контроля'),
    ('avia_2_1', 'Caption', 'Форма 2-1-авиа: Сведения о работе пилотируемых ВС по охране лесов'),
    ('avia_2_2', 'Caption', 'Форма 2-2-авиа: Сведения о работе пилотируемых ВС по охране лесов'),
    ('avia_3', 'Caption', 'Форма 3-авиа: Сведения о работе авиаподразделений'),
    ('avia_4', 'Caption', 'Форма 4-авиа: Сведения о возникших пожарах, обнаруженных и потушенных с применением авиации и самостоятельно силами ПДПС'),
    ('avia_5', 'Caption', 'Форма 5-авиа'),
    ('avia_5_2016', 'Caption', 'Форма 5-авиа: Распределение пожаров по причинам возникновения'),
    ('avia_6', 'Caption', 'Форма 6-авиа: Сведения о классах пожарной опасности'),
    ('avia_7', 'Caption', 'Форма 7-авиа: Сведения о распределении лесных и тундровых пожаров, обнаруженных пилотируемой авиацией, по площади ликвидации и времени, затраченному на их тушение'),
    ('avia_8', 'Caption', 'Форма 8-авиа: Сведения о работе парашютной и десантно-пожарной службы по тушению лесных пожаров'),
    ('AviationWork', 'Caption', 'Авиационные работы'),
    ('CharterFlight', 'Caption', 'Чартерные рейсы'),
    ('Circumstances', 'Caption', 'Обстоятельства'),
    ('education', 'Caption', 'Образование'),
    ('KeyYearIndicators', 'Caption', 'Основные показатели года'),
    ('MarkaAdmission', 'Caption', 'Допуск к маркам ВС'),
    ('table_1', 'Caption', 'Таблица 1: Структура личного состава'),
    ('table_10', 'Caption', 'Таблица 24: Тушение лесных пожаров с воздуха самолетами-танкерами, вертолетами с ВСУ'),
    ('table_11_12_2012', 'Caption', 'Таблица 11: Сведения об отказах парашютов'),
    ('table_11_12_2012_Other', 'Caption', 'Таблица 11: Прыжки по маркам ВС'),
    ('table_11_2013', 'Caption', 'Таблица 11 (2013): Применение беспилотных летательных аппаратов'),
    ('table_13_2012', 'Caption', 'Таблица 13: Сведения о парашютах'),
    ('table_14_2012', 'Caption', 'Таблица 14: Информация о взаимопомощи организаций'),
    ('table_15_2012', 'Caption', 'Таблица 15: Информация о пожарах, вызванных маневрированием сил и средств ведомственной авиации'),
    ('table_2', 'Caption', 'Таблица 3: Сведения о работниках учреждения'),
    ('table_21_2012', 'Caption', 'Таблица 21: Обслуживание средств связи'),
    ('table_21_2013', 'Caption', 'Таблица 21 (2013): Программные решения'),
    ('table_22_2012', 'Caption', 'Таблица 22: Средства связи'),
    ('table_23_2013', 'Caption', 'Таблица 23 (2013): Новые средства тушения'),
    ('table_24_2012', 'Caption', 'Таблица 24: Пожарно-химические станции'),
    ('table_25_2012', 'Caption', 'Таблица 25: Сведения о погибших и пострадавших при тушении лесных пожаров'),
    ('table_26_2012', 'Caption', 'Таблица 26: Сведения о парашютных (десантных) происшествиях и инцидентах'),
    ('table_27_2012', 'Caption', 'Таблица 27: Сведения о воздушно-десантировании в работы на лесных пожарах'),
    ('table_28_1', 'Caption', 'Таблица 28.1: Работа ПДПС и ЛПС в наземной зоне'),
    ('table_3', 'Caption', 'Таблица 2: Подготовка и повышение квалификации кадров'),
    ('table_4', 'Caption', 'Таблица 4: Показатели пожароопасного сезона'),
    ('table_5', 'Caption', 'Таблица 9: Выполнение периодичности (кратностей) авиапатрулирования'),
    ('table_6', 'Caption', 'Таблица 11: Работа ПДПС и ЛПС в зоне лесоавиационных работ (без зоны контроля)'),
    ('table_7', 'Caption', 'Таблица 19: Договоры на охрану лесов других ведомств'),
    ('table_7_2012', 'Caption', 'Таблица 7: Сведения о работе авиационных патрульных групп по охране лесов от пожаров'),
    ('table_8', 'Caption', 'Таблица 20: Количественные показатели применения пожарно-технических средств'),
    ('table_9', 'Caption', 'Таблица 22: Использование информационных технологий'),
    ('table_9_2013', 'Caption', 'Таблица 9 (2013): Сведения о начале авиапатрулирования'),
    ('table_9_2018', 'Caption', 'Таблица 9 (2018): Сведения о планируемых ВС'),
    ('TipVs', 'Caption', 'Типы ВС');

-- Seed: the administrator account (login admin, password admin; pwd is GlobSet.encode("admin")),
-- the system values, the journal's dictionaries and the reference rows no download brings.
INSERT INTO _users (id, login, fio, status, pwd, is_active) VALUES
    ('0000000001', 'admin', 'Администратор', 0, '33354741122871651676713774147412831195', 'true');

INSERT INTO _SystemValues (Name, Value) VALUES
    ('CommonDBVersion', '2.9'),
    ('ProjectName', 'ObleNix'),
    ('allowguest', 'false');

INSERT INTO _JournalOperation (id, cName) VALUES
    (1, 'Добавление записи'),
    (2, 'Изменение записи'),
    (3, 'Удаление записи'),
    (4, 'Открытие сессии'),
    (5, 'Закрытие сессии'),
    (20, 'Выполнение экспорта');

INSERT INTO _JournalTemplate (id, cTemplate) VALUES
    ('Data.Session.Start', 'Работа с данными {cMessageType}'),
    ('Data.Session.Stop', 'Работа с данными {cMessageType} завершена');

-- Отчеты, видимые пользователям (администратор читает XMLS/reporting.xml).
INSERT INTO _XML_Reports (id_user, xml) VALUES ('system', readfile('XMLS/reporting.xml'));

-- Принадлежность АРМа (окно InitA_frm): авиабаза (код ХХ0000) и ее авиаотделение.
INSERT INTO ALO (id, cod, name, sokr, act, alo_bzo, alo_sokr, alo_name) VALUES
    ('0000000001', '010000', 'Авиабаза № 1', 'АБ № 1', 1, '010000', 'АБ № 1', 'Авиабаза № 1'),
    ('0000000002', '010100', 'Авиаотделение № 1 авиабазы № 1', 'АО № 1', 1, '010100', 'АО № 1', 'Авиаотделение № 1 авиабазы № 1');

-- Субъект прошлого года: окно настроек (MACommonSets) начинает выбор года с наименьшего года в Ter;
-- субъекты других лет загружаются оттуда с сервера ИАС.
INSERT INTO Ter (id, id_alo, year, cod, act, name) VALUES
    ('0000000001', '0000000001', CAST(strftime('%Y', 'now') AS integer) - 1, '01', 1, 'Субъект № 1');

INSERT INTO TipVs (id, cName, ReportName, nOrder) VALUES
    ('0000000001', 'Самолеты', 'Самолеты', 1),
    ('0000000002', 'Вертолеты', 'Вертолеты', 2);

INSERT INTO education (id, cName) VALUES
    ('0000000001', 'Высшее'),
    ('0000000002', 'Среднее специальное'),
    ('0000000003', 'Среднее');

INSERT INTO Appraisal (id, Name, Code) VALUES
    ('0000000001', 'Хорошо', '1'),
    ('0000000002', 'Удовлетворительно', '2'),
    ('0000000003', 'Неудовлетворительно', '3');

COMMIT;
