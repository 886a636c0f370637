namespace ZendeTix.Core.Foundation
{
    /// <summary>
    /// Adds nothing to the MvvmHelpers base, so it only gives the type a name in this namespace.
    /// </summary>
    public class ObservableRangeCollection<T> : MvvmHelpers.ObservableRangeCollection<T>
    {
    }
}
