/*
 * Declares enums for the aggregation type of a measurement, the columns of a source metadata
 * table, and device types. Only MeasurementAggregationType sets explicit values; the others number
 * from zero in declaration order.
 */
namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
    public enum MeasurementAggregationType
    {
        notspecified = 0,
        average = 1,
        sum = 2,
    }

    /// <summary>
    /// Represents the DataTable Columns
    /// </summary>
    public enum SourceMetadata
    {
        SourceID,
        SourceName,
        SourceNamespace,
        SourceType
    }

    /// <summary>
    /// Invalid is member zero, so an unassigned IONE_DeviceTypes value reads as Invalid.
    /// </summary>
    public enum IONE_DeviceTypes
    {
        Invalid,
        CM3000,
        CM4000,
        PM700,
        PM800,
        BCPM,
	    MICROLOGIC_A,
	    MICROLOGIC_P,
	    MICROLOGIC_H,
	    COMPACTNSX_A,
	    COMPACTNSX_E,
        FOP,
        Capacitor,
        Load,
        Instrument_Transformer,
        Switch,
        Other_Device,
        IED,
        Meter_Other,
        Meter_Basic,
        Meter_Power_Quality,
    }
}
