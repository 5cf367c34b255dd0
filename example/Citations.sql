DROP TABLE IF EXISTS Citation;
CREATE TABLE Citation (Id int, Text varchar(1000));
INSERT INTO Citation (Id, Text) VALUES
(1, 'Watson JD, Crick FHC; 1953; Molecular structure of nucleic acids; Nature; ; 171; 4356; 737-738'),
(2, 'Knuth DE; 1974; Structured programming with go to statements; ; Current Trends in Programming Methodology; 1; ; 140-194'),
(3, 'Codd EF; 1970; A relational model of data for large shared data banks; Communications of the ACM; ; 13; 6; 377-387');
DROP TABLE IF EXISTS ParsedCitation;
CREATE TABLE ParsedCitation (SrcKey int, PubTime varchar(20), Journal varchar(255), BookTitle varchar(255),
    Title varchar(255), Author varchar(255), Volume varchar(100), Issue varchar(100), Pages varchar(100));
