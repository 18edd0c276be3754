/*
 * Static JSON entry point forwarding text to JSONNode.Parse, plus compact or indented text modes.
 */
namespace SimpleJSON
{
    public enum JSONTextMode
    {
        Compact,
        Indent
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
