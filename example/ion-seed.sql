-- Rows the monitoring databases hold before the example job (example/JOB_ion.xml) runs.
-- ION_Data: the empty namespace the PSE extract task gives its devices, a source type and the
-- quantities the job maps to (the tasks add the time zone and, where they create sources, the sources).
USE ION_Data
INSERT INTO Namespace (ID, Name, Description) VALUES (1, N'', N'');
INSERT INTO SourceType (ID, Name) VALUES (1, N'Meter');
INSERT INTO Quantity (ID, Name) VALUES (1, N'kW'), (2, N'kWh');
-- ION_Network: the tasks that create sources (StruxureWare Power Monitoring, Power Monitoring Expert and
-- its pair-group variant) look up the pairs' time zone here by its display name; Mono names UTC so.
USE ION_Network
INSERT INTO SRC_TimeZone (TimeZoneID, DisplayName) VALUES (1, N'(UTC+00:00) UTC');
-- ApplicationModules: the quantity names of the provider's topics, which the admin tool's Recommend
-- Pairs and Load Sources propose as end names.
USE ApplicationModules
INSERT INTO DataSourceTopic (DataSourceId, TopicId, DataSourceRepresentation, UnitId, Description, Active)
VALUES (1, 10, N'kW', 1, N'Active power', 1), (1, 11, N'kWh', 2, N'Active energy', 1);
