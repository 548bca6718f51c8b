namespace ShewhartControlCards
{
    /// <summary>
    /// A key and value row of the card passport or of the conclusion table.
    /// </summary>
    public class PassportCart
    {
        public string PassportKey { get; set; }
        public string PassportValue { get; set; }
    }
}
