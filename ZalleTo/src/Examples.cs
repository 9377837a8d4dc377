/*
 * Holds example trees in which ExampleNode links a value, display text, English text and category
 * to child nodes; the two response types start with empty node lists, so callers can add to them
 * without a null check.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZalleTo
{
    public class getAllExamplesResponseData
    {
        public List<ExampleNode> nodes { get; set; }

        public getAllExamplesResponseData()
        {
            nodes = new List<ExampleNode>();
        }
    }

    public class expandExampleNodeResponseData : ResponseData
    {
        public List<string[]> nodes { get; set; }

        public expandExampleNodeResponseData()
        {
            nodes = new List<string[]>();
        }
    }

    public class ExampleNode
    {
        public string value { get; set; }
        public string text { get; set; }
        public string english { get; set; }
        public string category { get; set; }
        public List<ExampleNode> children { get; set; }

        /// <summary>
        /// children is not set here and stays null until it is assigned or Clear runs.
        /// </summary>
        public ExampleNode(string _value, string _text, string _english, string _category)
        {
            this.value = _value;
            this.text = _text;
            this.english = _english;
            this.category = _category;
        }

        /// <summary>
        /// english is left untouched, while the other strings become empty and children becomes a
        /// new empty list.
        /// </summary>
        public void Clear()
        {
            value = string.Empty;
            text = string.Empty;
            category = string.Empty;
            children = new List<ExampleNode>();
        }
    }
}
