-- SOLMEREX: the SQL Server tables the app reads (Download Data, Sync Forms) and writes (Sync Data).
-- FormGenForm.FormOperatorCodes and FormGenForm.FormAllowAllOperators are not here: Sync Forms adds them.
-- Columns the app converts to numbers or booleans are NOT NULL with a default.

CREATE TABLE Config (
    fldConfigKey NVARCHAR(100) NOT NULL PRIMARY KEY,
    fldConfigValue NVARCHAR(MAX) NULL,
    ConfigDescription NVARCHAR(MAX) NULL
);

CREATE TABLE Batch (
    fldBatchID BIGINT NOT NULL PRIMARY KEY,
    fldBatchNo NVARCHAR(50) NULL,
    fldBatchDate DATETIME NOT NULL
);

CREATE TABLE PRODUCT (
    fldProductCode NVARCHAR(50) NOT NULL PRIMARY KEY,
    fldProductDescription NVARCHAR(255) NULL,
    fldProductActive BIT NOT NULL DEFAULT 1
);

CREATE TABLE Operator (
    fldOperatorCode INT NOT NULL PRIMARY KEY,
    fldOperatorName NVARCHAR(100) NULL,
    fldOperatorPassword NVARCHAR(100) NULL,
    fldOperatorActive BIT NOT NULL DEFAULT 1
);

CREATE TABLE PalletLocation (
    fldPalletLocationID BIGINT NOT NULL PRIMARY KEY,
    fldPalletLocationDescription NVARCHAR(255) NULL,
    fldPalletLocationActive BIT NOT NULL DEFAULT 1
);

CREATE TABLE Supplier (
    fldSupplierCode NVARCHAR(50) NOT NULL PRIMARY KEY,
    fldSupplierName NVARCHAR(255) NULL,
    fldSupplierActive BIT NOT NULL DEFAULT 1
);

CREATE TABLE FormGenForm (
    FormID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    FormName NVARCHAR(100) NOT NULL,
    Title NVARCHAR(255) NULL,
    TabTitle NVARCHAR(100) NULL,
    TabIcon NVARCHAR(100) NULL,
    TabIconUnicode INT NOT NULL DEFAULT 0,
    FormOrder INT NOT NULL DEFAULT 0,
    Enabled BIT NOT NULL DEFAULT 1
);

CREATE TABLE FormGenField (
    FieldID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    FormID UNIQUEIDENTIFIER NOT NULL,
    FieldName NVARCHAR(100) NOT NULL,
    FieldType NVARCHAR(50) NULL,
    Label NVARCHAR(255) NULL,
    RadioButtonLabels NVARCHAR(MAX) NULL,
    ComponentType INT NOT NULL DEFAULT 0,
    VariableLength INT NOT NULL DEFAULT 0,
    [Order] INT NOT NULL DEFAULT 0,
    Required BIT NOT NULL DEFAULT 0,
    IsVariableLength BIT NOT NULL DEFAULT 0,
    DateFormat NVARCHAR(50) NULL,
    DateTimeFormat NVARCHAR(50) NULL,
    TimeFormat NVARCHAR(50) NULL,
    Enabled BIT NOT NULL DEFAULT 1,
    FontAttribute INT NOT NULL DEFAULT 0,
    LabelFontSize INT NOT NULL DEFAULT 0,
    ComponentFontSize INT NOT NULL DEFAULT 0,
    LabelMarginLeft FLOAT NOT NULL DEFAULT 0,
    LabelMarginRight FLOAT NOT NULL DEFAULT 0,
    LabelMarginTop FLOAT NOT NULL DEFAULT 0,
    ComponentMarginLeft FLOAT NOT NULL DEFAULT 0,
    ComponentMarginRight FLOAT NOT NULL DEFAULT 0,
    ComponentMarginTop FLOAT NOT NULL DEFAULT 0,
    ComponentMarginBottom FLOAT NOT NULL DEFAULT 0,
    PlaceHolder NVARCHAR(255) NULL,
    ListSelectMode INT NOT NULL DEFAULT 0,
    SignatureHeight INT NOT NULL DEFAULT 0,
    FilePickerHeight INT NOT NULL DEFAULT 0,
    PDFViewerHeight INT NOT NULL DEFAULT 0,
    Header NVARCHAR(255) NULL,
    HeaderFont INT NOT NULL DEFAULT 0,
    HeaderFontSize INT NOT NULL DEFAULT 0,
    ItemFont INT NOT NULL DEFAULT 0,
    ItemFontSize INT NOT NULL DEFAULT 0,
    ListType INT NOT NULL DEFAULT 0,
    Visible BIT NOT NULL DEFAULT 1,
    AutoCompleteListTableName NVARCHAR(100) NULL,
    AutoCompleteListTableField NVARCHAR(100) NULL,
    AutoCompleteListTableDisplayField NVARCHAR(100) NULL,
    IsDataCombine BIT NULL,
    DataCombine NVARCHAR(MAX) NULL,
    DataCombineResult NVARCHAR(255) NULL,
    DataCombineType INT NULL,
    IsDefault BIT NULL,
    DataGrouping BIT NULL,
    DataGroupingFormat NVARCHAR(100) NULL,
    DataGroupingASC BIT NULL,
    StepValue FLOAT NULL
);

CREATE TABLE FormGenResultHeader (
    ResultHeaderID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    FormID UNIQUEIDENTIFIER NOT NULL,
    OperatorCode INT NOT NULL,
    CreatedDate DATETIME NOT NULL
);

CREATE TABLE FormGenResult (
    ResultID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    ResultsHeaderID UNIQUEIDENTIFIER NOT NULL,
    FormID UNIQUEIDENTIFIER NOT NULL,
    FieldID UNIQUEIDENTIFIER NOT NULL,
    Result NVARCHAR(MAX) NULL
);

CREATE TABLE FormGenResultFiles (
    ResultFileID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    ResultID UNIQUEIDENTIFIER NOT NULL,
    ResultsHeaderID UNIQUEIDENTIFIER NOT NULL,
    FormID UNIQUEIDENTIFIER NOT NULL,
    ResultFileName NVARCHAR(255) NULL,
    ResultFileData VARBINARY(MAX) NULL
);
