/*
 * Plain data holders: a value with a selection flag, and a weekday number with two display names.
 */
namespace ZendeTix.Shared.ViewModel
{
    public class SelectableData<T>
    {
        public T Data { get; set; }

        public bool Selected { get; set; }
    }

    public class Week
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public string Name1 { get; set; }
    }
}
