/*
 * Carries the outcome of creating a measurement: a quantity id, a measurement id, and any
 * exception raised.
 */
using System;

namespace ValreNex.Tactical.Common.IONEnterpriseUtilities
{
    public class CreateMeasurementResults<TQID, TMID>
    {
        public TQID QuantityId { get; set; }

        public TMID MeasurementId { get; set; }

        public Exception ExceptionDetails { get; set; }

    }
}
