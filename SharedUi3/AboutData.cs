/*
 * Holds one label and its value as a pair, for display in a list of rows.
 */
namespace Alvovio.Diag.Ui.Net3
{
    public class AboutData
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public AboutData(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
