namespace ShewhartControlCards
{
    /// <summary>
    /// Card types in the order of the card-type tabs; the values 0 to 7 are compared with TypeCartId.
    /// </summary>
    public enum CardType
    {
        Shewhart,
        IndividualRayleighLorenz,
        Clean3Sigma,
        Q,
        MedianRange,
        MedianR,
        Measurement,
        XAverageXStdDev
    }
}
