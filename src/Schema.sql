-- The tables that the lookups' SQL text reads, with the columns that it names.
-- Run it in the database in use; the views of the application database stand here as tables.
CREATE TABLE UXInsuMast (InsuID INT, InsuName VARCHAR(100), InsuShorName VARCHAR(20), InsuWebSiteURL VARCHAR(200));
CREATE TABLE UXProdMast (ProdID INT, InsuID INT, ProdName VARCHAR(100), ProdShorName VARCHAR(20), ProdTypeCode VARCHAR(10), UnitLink BIT);
CREATE TABLE UXProdGrouNameMapp (ProdId INT, ProdGrouId INT);
CREATE TABLE UXPolicy (PoliKey INT, ProdID INT, InsuId INT);
CREATE TABLE vwInsuProdRide (ProdID INT, RideID INT, RideName VARCHAR(100), RideShorName VARCHAR(20), RideDeta VARCHAR(200));
CREATE TABLE vwULIPFundStatusGet (PoliKey INT);
CREATE TABLE UXPremDepo (PremDepoKey INT, PoliKey INT, TranType VARCHAR(10), DateOfPaym DATETIME);
CREATE TABLE UXCommReceivable (ReceivableID INT, PremDepoKey INT, DueDate DATETIME, Premium DECIMAL(18,2), PoliYear INT, CommReceivable DECIMAL(18,2), IsReco BIT, Remarks VARCHAR(200));
CREATE TABLE UXCommBillMast (CommBillID INT);
CREATE TABLE UXCommReceived (ReceivedID INT, ReceivableID INT, CommBillID INT, CommRecoID INT, CommReceived DECIMAL(18,2), RecoCaus INT, RecoAmou DECIMAL(18,2));
CREATE TABLE UXCommTolerance (InsuId INT, CommToleAmou DECIMAL(18,2), IsPlusTole BIT, IsMinuTole BIT);
CREATE TABLE SXProdCashFlowMast (CashFlowRuleId INT, ProdId INT, CashFlowRuleName VARCHAR(100));
