// Stand-in for the SimpleJSON parser: JSON.Parse and read-only nodes, handed on to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return JSONNode.From(document.RootElement.Clone());
            }
        }
    }

    public class JSONNode
    {
        protected readonly JsonElement _element;

        internal JSONNode(JsonElement element)
        {
            _element = element;
        }

        public JSONArray AsArray => this as JSONArray;

        public int AsInt
        {
            get
            {
                double number;
                if (_element.ValueKind == JsonValueKind.Number)
                {
                    return (int)_element.GetDouble();
                }
                return _element.ValueKind == JsonValueKind.String && double.TryParse(_element.GetString(),
                    System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number)
                    ? (int)number
                    : 0;
            }
        }

        public virtual int Count => 0;

        // A missing entry reads as an empty node (AsInt 0), as SimpleJSON's lazy nodes do.
        public virtual JSONNode this[int index] => new JSONNode(default);

        internal static JSONNode From(JsonElement element)
        {
            // An object becomes a plain node here, so its Count is 0 and its entries cannot be
            // read, unlike SimpleJSON, which gives a JSONObject holding its members.
            return element.ValueKind == JsonValueKind.Array ? new JSONArray(element) : new JSONNode(element);
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element)
        {
        }

        public override int Count => _element.GetArrayLength();

        public override JSONNode this[int index] =>
            index >= 0 && index < Count ? From(_element[index]) : new JSONNode(default);
    }
}
