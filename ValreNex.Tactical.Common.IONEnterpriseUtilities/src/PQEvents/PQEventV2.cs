namespace JaldeMex.Tactical.Common.PQEvents
{
    /// <summary>
    /// Conversions between an event's raw magnitude and its magnitude as a percentage of nominal.
    /// </summary>
    public static class PQEventV2
    {
        /// <summary>
        /// The magnitude as a percentage of the nominal value: 108 V at 120 V nominal gives 90.
        /// False without a magnitude, or for a raw magnitude without a non-zero nominal value.
        /// </summary>
        public static bool GetMagnitudeValueAsPercentOfNominal(IPQEvent pqEvent, out double magnitudeAsPercentOfNominal)
        {
            magnitudeAsPercentOfNominal = 0;
            if (pqEvent == null || !pqEvent.MagnitudeValue.HasValue)
            {
                return false;
            }

            if (pqEvent.IsMagnitudeAPercentOfNominalValue)
            {
                magnitudeAsPercentOfNominal = pqEvent.MagnitudeValue.Value;
                return true;
            }

            if (!HasNominalValue(pqEvent))
            {
                return false;
            }

            magnitudeAsPercentOfNominal = pqEvent.MagnitudeValue.Value / pqEvent.NominalValue * 100.0;
            return true;
        }

        /// <summary>
        /// The magnitude as a raw value: 90 % of 120 V nominal gives 108. False without a
        /// magnitude, or for a percentage without a non-zero nominal value.
        /// </summary>
        public static bool GetMagnitudeValueAsRawValue(IPQEvent pqEvent, out double magnitudeAsRawValue)
        {
            magnitudeAsRawValue = 0;
            if (pqEvent == null || !pqEvent.MagnitudeValue.HasValue)
            {
                return false;
            }

            if (!pqEvent.IsMagnitudeAPercentOfNominalValue)
            {
                magnitudeAsRawValue = pqEvent.MagnitudeValue.Value;
                return true;
            }

            if (!HasNominalValue(pqEvent))
            {
                return false;
            }

            magnitudeAsRawValue = pqEvent.MagnitudeValue.Value * pqEvent.NominalValue / 100.0;
            return true;
        }

        private static bool HasNominalValue(IPQEvent pqEvent)
        {
            return pqEvent.NominalValueHasBeenSet && pqEvent.NominalValue != 0;
        }
    }
}
