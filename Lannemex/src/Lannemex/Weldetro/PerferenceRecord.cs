/*
 * One settings entry: the key, stored as the document Id, and its value.
 */
namespace Lannemex.Weldetro
{
    class PerferenceRecord
    {
        public string Id { get; set; }

        public object Value { get; set; }
    }
}
