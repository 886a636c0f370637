/*
 * Pairs a region name with its number, both kept as strings.
 */
namespace ZendeTix.Shared.Model
{
    public class RegionModel
    {
        public string name { get; set; }
        public string number { get; set; }
    }
}
