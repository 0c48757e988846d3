-- Rows the monitoring databases hold before the example job (example/JOB_ion.xml) runs: the empty
-- namespace the PSE extract task gives its devices, a source type and the quantities
-- the job maps to.
USE ION_Data
INSERT INTO Namespace (ID, Name, Description) VALUES (1, N'', N'');
INSERT INTO SourceType (ID, Name) VALUES (1, N'Meter');
INSERT INTO Quantity (ID, Name) VALUES (1, N'kW'), (2, N'kWh');
