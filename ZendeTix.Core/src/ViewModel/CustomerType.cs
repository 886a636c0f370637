namespace ZendeTix.Core.ViewModel
{
    /// <summary>
    /// Values follow declaration order: Farmer 0, Expert 1, Shop 2.
    /// </summary>
    public enum CustomerType { Farmer, Expert, Shop }
}
