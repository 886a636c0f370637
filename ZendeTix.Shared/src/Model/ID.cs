/*
 * Wraps a single integer id so it can be passed as an object.
 */
namespace ZendeTix.Shared.Model 
{ 
    public class ID 
    { 
        public int id { get; set; } 
    } 
}
